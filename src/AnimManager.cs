/*
 * A fixed pool of blood splatter animations: the manager preallocates its AnimObject slots and
 * reuses whichever one is inactive, so adding a splat never allocates. AddBloodAnim activates a
 * free slot at a 3D position with a colour. Update advances every slot's frame timer, and Draw
 * renders the current frame of each active slot.
 */
using SFML.Graphics;

namespace TalnoNo
{
    public class AnimManager
    {
        AnimObject[] animObjects;
        private const int MAXOBJECTS = 128;

        public AnimManager()
        {
            // The pool holds twice MAXOBJECTS, which is 256 slots. Each AnimObject reads the blood
            // sprites in its constructor, so those sprites must be loaded before the manager is
            // built.
            animObjects = new AnimObject[MAXOBJECTS * 2];
            for (int i = 0; i < animObjects.Length; i++)
            {
                animObjects[i] = new AnimObject();
            }
        }

        public void AddBloodAnim(float x, float y, float z, Color color)
        {
            // Netbook mode skips blood effects entirely. When every slot is busy, the new splat is
            // dropped.
            if (Constants.optionsData.isNetbookMode) { return; }

            int index = FindFreeIndex();
            if(index < 0){ return; }

            animObjects[index].Activate(x, y, z, color);
        }

        private int FindFreeIndex()
        {
            for (int i = 0; i < animObjects.Length; i++)
            {
                if (!animObjects[i].IsActive)
                {
                    return i;
                }
            }

            return -1;
        }

        public void Update(float elapsedTime)
        {
            for (int i = 0; i < animObjects.Length; i++)
            {
                animObjects[i].Update(elapsedTime);
            }
        }

        public void Draw()
        {
            for (int i = 0; i < animObjects.Length; i++)
            {
                animObjects[i].Draw();
            }
        }
    }

    class AnimObject
    {
        /// <summary>
        /// Seven frames, frame00 through frame06; the animation ends once curFrame passes 6.
        /// </summary>
        int totalFrames = 7;
        
        float frameTransition;
        int curFrame;

        Color color;
        
        bool isActive;
        public bool IsActive
        {
            get
            {
                return isActive;
            }
        }

        float posX;
        float posY;
        float posZ;

        float angle;

        SpriteData[] sprites;

        float frameTime;
        int spriteSize;

        public AnimObject()
        {
            sprites = new SpriteData[] { Sprites.blood.frame00, Sprites.blood.frame01, Sprites.blood.frame02, Sprites.blood.frame03, Sprites.blood.frame04, Sprites.blood.frame05, Sprites.blood.frame06 };
        }

        /// <summary>
        /// Each activation randomises the rotation between -6 and 6, the frame duration between
        /// 0.03 and 0.08, and the size between 48 and 80, so repeated splats look different.
        /// </summary>
        public void Activate(float x, float y, float z, Color bloodColor)
        {
            frameTransition = 0f;
            curFrame = 0;
            color = bloodColor;
            isActive = true;
            angle = Helpers.RandFloat(-6f, 6f);

            posX = x;
            posY = y;
            posZ = z;

            frameTime = Helpers.RandFloat(0.03f, 0.08f);

            spriteSize = Helpers.RandInt(48, 80);
        }

        public void Update(float elapsedTime)
        {
            if (!isActive) { return; }

            frameTransition = Helpers.Clamp(frameTransition + Helpers.GetDelta(elapsedTime, frameTime));
            if (frameTransition >= 1f)
            {
                frameTransition = 0f;
                curFrame++;
                // The object deactivates as soon as curFrame reaches 7. Because Draw returns early
                // for inactive objects, it never indexes past the end of the sprite array.
                if (curFrame > totalFrames - 1)
                {
                    isActive = false;
                }
            }
        }

        public void Draw()
        {
            if (!isActive) { return; }

            Assets.screenManager.drawmanager.DrawPoly(posX, posY, posZ, 0f, 0f, spriteSize, spriteSize, angle, sprites[curFrame], Cardinal.north, color);
        }
    }
}
