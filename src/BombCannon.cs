using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The artillery's gun on its rooftop. It swings toward the target of a shell in flight
    /// whenever a shell is fired or lands.
    /// </summary>
    class BombCannon
    {
        const float TURNTIME = 0.6f;
        const int BARRELLENGTH = 96;

        float positionX;
        float positionY;
        float height;
        float angle;
        float angleOrigin;
        float angleTarget;
        float turnTransition = 1f;
        bool updateAim;
        bool isPlaced;

        public bool IsPlaced
        {
            get { return isPlaced; }
        }

        /// <summary>
        /// Puts the gun on a roof; the position is in world pixels.
        /// </summary>
        public void Place(float x, float y, float z)
        {
            positionX = x;
            positionY = y;
            height = z;
            isPlaced = true;
        }

        public void Remove()
        {
            isPlaced = false;
        }

        /// <summary>
        /// Asks the gun to aim again at the next update.
        /// </summary>
        public void ShouldUpdateAimData()
        {
            updateAim = true;
        }

        public void Update(float elapsedTime, BombManager bombManager)
        {
            if (updateAim)
            {
                updateAim = false;
                Bomb[] bombs = bombManager.allbombs;
                for (int i = 0; i < bombs.Length; i++)
                {
                    if (bombs[i].isReady)
                        continue;
                    angleOrigin = angle;
                    angleTarget = Helpers.GetVectorAngle(new Vector2(positionX, positionY), new Vector2(bombs[i].TargetX * Constants.TILESIZE, bombs[i].TargetY * Constants.TILESIZE));
                    turnTransition = 0f;
                    break;
                }
            }
            if (turnTransition < 1f)
            {
                turnTransition = Helpers.Clamp(turnTransition + Helpers.GetDelta(elapsedTime, TURNTIME));
                angle = Helpers.TurnToFaceAngle(angleOrigin, angleTarget, Helpers.smoothstep(turnTransition));
            }
        }

        public void Draw3D()
        {
            if (!isPlaced)
                return;
            Assets.screenManager.drawmanager.DrawPoly(positionX, positionY, height, 0f, 0f, 40, 40, 0f, Sprites.blank, Cardinal.north, new Color(60, 60, 50));
            Assets.screenManager.drawmanager.DrawPoly(positionX, positionY, height + 1, -BARRELLENGTH / 2f, 0f, BARRELLENGTH, 12, angle, Sprites.bomb.cannon, Cardinal.north, Constants.BOMBCOLOR);
        }
    }
}
