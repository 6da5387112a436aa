/*
 * Holds one reusable particle that, once activated, moves from an origin to a target point while
 * blending colour and size from start to end values and spinning at a set speed. Update advances a
 * life fraction from elapsed time and the lifetime and drives every lerp from it. The particle
 * turns inactive when the fraction reaches 1, and Draw skips inactive particles.
 */
using SFML.Graphics;

namespace TalnoNo
{
	/// <summary>
	/// Particle class
	/// 
	/// This now has two functions. The first is to animate the alpha value of the particle based on
	/// a life max passed in.
	/// 
	/// The second purpose is to hold data and draw a simples rotating sprite.
	/// </summary>
	class Particle
	{
		SpriteData image;
        private float lifeMax;
        private float lifeTransition;
        private Color color;
        private Color startColor;
        private Color endColor;
        private int startSize;
        private int endSize;
        private int size;
        private float rotation;
		private float rotateSpeed;
		private float positionX;
		private float positionY;
		private float positionZ;
		private float originPositionX;
		private float originPositionY;
		private float originPositionZ;
		private float targetPositionX;
		private float targetPositionY;
		private float targetPositionZ;
        private bool isActive;

		public bool isactive
		{
			get { return isActive; }
		}

        public Particle()
        {
        }

		public void Activate(SpriteData img, float lifetime,
        Color startcolor, Color endcolor, int startsize, int endsize, float rot,
        float rotatespeed, float startX, float startY, float startZ, float endX, float endY, float endZ)
        {
            // Activation overwrites every field, so an inactive particle can be reused without
            // calling Reset.
            isActive = true;
            lifeTransition = 0.0f;
			image = img;
            lifeMax = lifetime;
            startColor = startcolor;
            endColor = endcolor;
            color = startcolor;
            startSize = startsize;
            endSize = endsize;
            size = startsize;
            rotation = rot;
            rotateSpeed = rotatespeed;
            positionX = startX;
            positionY = startY;
            positionZ = startZ;
            originPositionX = startX;
            originPositionY = startY;
            originPositionZ = startZ;
            targetPositionX = endX;
            targetPositionY = endY;
            targetPositionZ = endZ;
        }

        public void Reset()
        {
            isActive = false;
        }

		public void Update(float elapsedTime)
        {
            if (!isActive) return;
            // The life fraction grows by Helpers.GetDelta of the elapsed time against lifeMax and
            // passes through Helpers.Clamp.
            lifeTransition = Helpers.Clamp(lifeTransition + Helpers.GetDelta(elapsedTime, lifeMax));
			color = Helpers.Lerp(startColor, endColor, lifeTransition);
			size = (int)Helpers.Lerp(startSize, endSize, lifeTransition);
			// Rotation does not depend on the life fraction and keeps growing with elapsed time.
			rotation += rotateSpeed * elapsedTime;
			positionX = Helpers.Lerp(originPositionX, targetPositionX, lifeTransition);
			positionY = Helpers.Lerp(originPositionY, targetPositionY, lifeTransition);
			positionZ = Helpers.Lerp(originPositionZ, targetPositionZ, lifeTransition);

            // The final lerped values are computed before deactivation, but Draw will not show
            // them.
            if (lifeTransition >= 1.0f)
            {
                isActive = false;
            }
        }

        public void Draw()
        {
            if (!isActive) return;
			Assets.screenManager.drawmanager.DrawPoly(positionX, positionY, positionZ, 0.0f, 0.0f, size, size, rotation, image, Cardinal.north, color);
        }
    }
}
