/*
 * Animates and draws a four-person sniper squad on a building roof, and plays a delayed splat
 * sound. SetData fixes the building geometry and places the squad at its centre. MoveOrder records
 * the current position and angle as the start of a move and computes a target on the roof, and
 * Update then interpolates both until the move completes. SplatSound waits through Activate's
 * delay in Update, plays once and goes back to dormant.
 */
using SFML.Graphics;
using SFML.Audio;
using SFML.Window;

namespace TalnoNo
{
    class SniperCharacter
    {
        float posX;
        float posY;
        float posOriginX;
        float posOriginY;
        float posTargetX;
        float posTargetY;

        int bldCenterX;
        int bldCenterY;
        int bldHeight;
        int bldWidth;
        int bldLength;
        float angle;
        float angleOrigin;
        float angleTarget;
        float moveTransition; // 0f to 1f
        float moveTime;

        SniperCharacterState sniperCharacterState;

        enum SniperCharacterState
        {
            normal,
            moving
        }

        public float PosX
        {
            get { return posX; }
        }

        public float PosY
        {
            get { return posY; }
        }

        /// <summary>
        /// The squad starts at the building centre; width and length are in tiles and only bound
        /// later moves.
        /// </summary>
        public void SetData(int centerX, int centerY, int height, int width, int length)
        {
            this.bldCenterX = centerX;
            this.bldCenterY = centerY;
            this.bldHeight = height;
            this.posX = centerX;
            this.posY = centerY;

            this.bldWidth = width;
            this.bldLength = length;
        }

        public void ForceAngle(float value)
        {
            angle = value;
        }

        public void MoveOrder(float newAngle, float movetime)
        {
            sniperCharacterState = SniperCharacterState.moving;
            moveTransition = 0f;
            moveTime = movetime;
            // Origin values are captured so Update interpolates from wherever the squad stands,
            // even in the middle of an earlier move.
            angleOrigin = angle;
            angleTarget = newAngle;
            posOriginX = posX;
            posOriginY = posY;

            // The target lies 128 units from the building centre along the new angle and is then
            // clamped to the roof; with bldWidth 5, integer division gives 2, so X stays within
            // two tiles of the centre.
            Vector2 vec = new Vector2(bldCenterX, bldCenterY) + Helpers.GetAngledVector(128f, newAngle);
            vec.X = Helpers.Clamp(vec.X, bldCenterX - (bldWidth/2)*Constants.TILESIZE, bldCenterX + (bldWidth / 2) * Constants.TILESIZE);
            vec.Y = Helpers.Clamp(vec.Y, bldCenterY - (bldLength / 2) * Constants.TILESIZE, bldCenterY + (bldLength / 2) * Constants.TILESIZE);
            posTargetX = vec.X;
            posTargetY = vec.Y;
        }

        /// <summary>
        /// Jumping to the end lets the next Update finish the move through the normal path, which
        /// sets the final position, angle and state. This only has an effect while the squad is
        /// moving.
        /// </summary>
        public void SnapToFinalPosition()
        {
            moveTransition = 1f;
        }

        public void Update(float elapsedTime)
        {
            if (sniperCharacterState == SniperCharacterState.moving)
            {
                // Progress grows by a step derived from elapsedTime and moveTime, so a longer
                // moveTime gives a slower move.
                moveTransition = Helpers.Clamp(moveTransition + Helpers.GetDelta(elapsedTime, moveTime));
                posX = Helpers.Lerp(posOriginX, posTargetX, moveTransition);
                posY = Helpers.Lerp(posOriginY, posTargetY, moveTransition);
                // The angle goes through Helpers.TurnToFaceAngle instead of a plain lerp between
                // the two values.
                angle = Helpers.TurnToFaceAngle(angleOrigin, angleTarget, moveTransition);

                // Position and angle are written before this check, so the last frame of the move
                // sets them from the final progress.
                if (moveTransition >= 1f)
                {
                    sniperCharacterState = SniperCharacterState.normal;
                }
            }
        }

        public void Draw()
        {
            int gap = 10;

            // Four figures are drawn at Helpers.surrounding offsets scaled by 10 units around the
            // squad position, all at roof height.
            for (int i = 0; i < 4; i++)
            {
                Point p = Helpers.surrounding(i);
                p.X *= gap;
                p.Y *= gap;

                float xpos = posX + p.X;
                float ypos = posY + p.Y;
                
                // person
                Assets.screenManager.drawmanager.DrawPerson(Constants.PERSONWIDTH, xpos, ypos, bldHeight, Constants.PERSONHEIGHT, Constants.SNIPERCOLOR.R, Constants.SNIPERCOLOR.G, Constants.SNIPERCOLOR.B);

                // laser
                float wobble = Helpers.Pulse(0.05f + (i*0.05f), 0.3f+(i*0.1f), i*0.2f);
                Assets.screenManager.drawmanager.DrawPoly(xpos, ypos, bldHeight + 5, -256f, 0f, 512, 4, angle + wobble, Sprites.sniper.laser, Cardinal.north, Constants.SNIPERCOLOR);
            }
        }
    }

    /// <summary>
    /// Plays a splat sound once after a delay without holding up the caller, and can be reused
    /// afterwards.
    /// </summary>
    class SplatSound
    {
        enum SplatSoundState
        {
            dormant,
            active
        }

        SplatSoundState splatSoundState;
        float transition;
        float delayTime;

        public bool isActive
        {
            get { return splatSoundState == SplatSoundState.active; }
        }

        public void Activate(float delay)
        {
            splatSoundState = SplatSoundState.active;
            // delay is the time until the sound plays; Update advances transition toward 1 across
            // it.
            delayTime = delay;
            transition = 0f;
        }

        /// <summary>
        /// Cancels a pending sound without playing it.
        /// </summary>
        public void Reset()
        {
            splatSoundState = SplatSoundState.dormant;
        }

        public void Update(float elapsedTime)
        {
            if (splatSoundState != SplatSoundState.active)
            {
                return;
            }

            transition = Helpers.Clamp(transition + Helpers.GetDelta(elapsedTime, delayTime));
            // The sound plays on the frame the delay runs out, with a random factor between 0.7
            // and 1.3, and the object returns to dormant so Activate can reuse it.
            if (transition >= 1f)
            {
                Assets.screenManager.audiomanager.PlaySound("splat", Helpers.RandFloat(0.7f, 1.3f));
                splatSoundState = SplatSoundState.dormant;
            }
        }
    }
}
