/*
 * Animates a decorative missile that waits out a delay, then falls in a straight line from a
 * random high point east of a target tile down to that tile, spinning and trailing smoke. Activate
 * sets the path and the delay. Update steps the state from ready to active and back to dormant.
 * Draw3D draws the bomb only while it is active.
 */
namespace TalnoNo
{
    using SFML.Graphics;

    internal class DisplayBomb {
        private enum DisplayBombState {
            dormant,    // Not doing anything
            ready,       // In dormant state, but waiting for wait state
            active      // Actually falling and exploding
        }

        float angle;
        float transition;

        float startX, startY, startZ;
        float endX, endY, endZ;
        float posX, posY, posZ;

        float particleTimer;
        float delayTime;

        DisplayBombState displayBombState;

        public bool IsActive {
            get {
                // A bomb still counting down its delay counts as active, so the pool will not hand
                // it out a second time.
                return (this.displayBombState != DisplayBombState.dormant);
            }
        }

        public DisplayBomb() {
        }

        /// <summary>
        /// Return to a clear state
        /// </summary>
        public void Reset() {
            this.displayBombState = DisplayBombState.dormant;
        }

        public void Activate(float targetX, float targetY, float initialDelay) {
            this.displayBombState = DisplayBombState.ready;
            this.delayTime = initialDelay;

            this.transition = 0;

            // (tile x, tile y, 0) is the target. Tile coords, not meters
            this.endX = targetX * Constants.TILESIZE;
            this.endY = targetY * Constants.TILESIZE;
            this.endZ = 0;
            // Example: target (10, 5) starts at x 26 + RandInt(0, 16) tiles and y 5 + RandInt(-16,
            // 16) tiles, both times TILESIZE, at height 3000 above the target's height of 0.
            this.startX = (targetX + 16 + Helpers.RandInt(0, 16)) * Constants.TILESIZE;
            this.startY = (targetY + Helpers.RandInt(-16, 16)) * Constants.TILESIZE;
            this.startZ = 3000;
            this.angle = 0;
        }

        public void Update(float elapsedTime)
        {
            if (this.displayBombState == DisplayBombState.dormant) {
                return;
            } else if (this.displayBombState == DisplayBombState.ready) {
                this.delayTime -= elapsedTime;
                // When the delay runs out the bomb only switches state; it first moves on the next
                // Update.
                if (this.delayTime <= 0) {
                    this.displayBombState = DisplayBombState.active;
                }

                return;
            }

            // Progress runs toward 1 at a rate set by GAME_DISPLAYBOMB_FALLTIME, and all three
            // lerps share it, so the bomb moves in a straight line.
            this.transition = Helpers.Clamp(this.transition + Helpers.GetDelta(elapsedTime,
                Constants.GAME_DISPLAYBOMB_FALLTIME));

            this.posX = Helpers.Lerp(this.startX, this.endX, this.transition);
            this.posY = Helpers.Lerp(this.startY, this.endY, this.transition);
            this.posZ = Helpers.Lerp(this.startZ, this.endZ, this.transition);

            this.angle += 4f * elapsedTime;

            // Draw smoke at normal intervals, not framerate dependent
            this.particleTimer =
                Helpers.Clamp(this.particleTimer + Helpers.GetDelta(elapsedTime, 0.010f));
            // Each time the accumulator fills, one puff is emitted at the current position and the
            // count starts over.
            if (this.particleTimer >= 1.0f) {
                this.particleTimer = 0;
                Assets.screenManager.particlemanager.DoMissileSmoke(this.posX, this.posY, this.posZ);
            }

            // The bomb goes dormant on the frame it lands, so Draw3D never draws it at the target
            // point.
            if (this.transition >= 1.0f) {
                this.displayBombState = DisplayBombState.dormant;
            }
        }

        public void Draw3D()
        {
            // Ready bombs are skipped, so a delayed bomb stays invisible until it starts to fall.
            if (this.displayBombState != DisplayBombState.active) {
                return;
            }

            Assets.screenManager.drawmanager.DrawPoly(this.posX, this.posY, this.posZ, 0, 0, 72, 72, this.angle,
                Sprites.bomb.missile, Cardinal.north, Color.White);
        }
    }
}
