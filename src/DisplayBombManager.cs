/*
 * Keeps a fixed pool of 64 display bombs that are created once and then reused. AddDisplayBomb
 * claims the lowest-index bomb that is not active, and Update and Draw3D are passed on to every
 * bomb in the pool each frame.
 */
namespace TalnoNo
{
    internal class DisplayBombManager {
        private const int MAXBOMBS = 64;

        private DisplayBomb[] displayBombs;

        public DisplayBombManager() {
            this.displayBombs = new DisplayBomb[DisplayBombManager.MAXBOMBS];
            for (int i = 0; i < this.displayBombs.Length; i++) {
                this.displayBombs[i] = new DisplayBomb();
            }
        }

        public void Reset() {
            for (int i = 0; i < this.displayBombs.Length; i++) {
                this.displayBombs[i].Reset();
            }
        }

        public void AddDisplayBomb(int targetTileX, int targetTileY, float initialDelayTime)
        {
            // When all 64 bombs are busy the request is dropped, and the caller gets no signal
            // that nothing will be shown.
            int bombIndex = this.FindFreeIndex;
            if (bombIndex < 0) {
                // No free bombs.
                return;
            }

            this.displayBombs[bombIndex].Activate(targetTileX, targetTileY, initialDelayTime);
        }

        /// <summary>
        /// Returns -1 if no free bombs, otherwise, the index of a free one.
        /// </summary>
        private int FindFreeIndex {
            get {
                for (int i = 0; i < this.displayBombs.Length; i++) {
                    // Ready bombs count as active here, so a bomb still waiting out its delay is
                    // never claimed twice.
                    if (! this.displayBombs[i].IsActive) {
                        return i;
                    }
                }

                return -1;
            }
        }

        public void Update(float elapsedTime)
        {
            for (int i = 0; i < this.displayBombs.Length; i++) {
                this.displayBombs[i].Update(elapsedTime);
            }
        }

        public void Draw3D()
        {
            for (int i = 0; i < this.displayBombs.Length; i++) {
                this.displayBombs[i].Draw3D();
            }
        }


    }
}
