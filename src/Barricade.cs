/*
 * Keeps one barricade's tile position and active flag, and keeps the World's occupancy mark for
 * that tile in step: placing marks the new tile true, and deactivating marks it false. Drawing and
 * smoke are skipped while inactive, and both turn tile coordinates into pixels by multiplying by
 * Constants.TILESIZE.
 */
using SFML.Graphics;
using TalnoNo;

namespace TalnoNo
{
    class Barricade
    {
        private int posX;
        public int PosX
        {
            get
            {
                return posX;
            }
        }
        private int posY;
        public int PosY
        {
            get
            {
                return posY;
            }
        }

        private bool isActive;
        public bool isactive
        {
            get
            {
                return isActive;
            }
        }

        public void Deactivate(World world)
        {
            this.isActive = false;
            // Clears the mark even if the barricade was already inactive.
            world.MarkPosition(this.posX, this.posY, false);
        }

        public void PlaySmoke()
        {
            if (!isactive) return;

            // With a TILESIZE of 32, tile (3, 2) would put the smoke ring at pixel (96, 64).
            Assets.screenManager.particlemanager.DoSmokeRing(posX * Constants.TILESIZE, posY * Constants.TILESIZE, 5);
        }

        public void PlaceBarricade(int x, int y, World world)
        {
            // Moving a placed barricade frees the tile it stood on.
            if (this.isActive)
                world.MarkPosition(this.posX, this.posY, false);
            this.isActive = true;
            this.posX = x;
            this.posY = y;
            world.MarkPosition(this.posX, this.posY, true);
        }
        
        public void Draw()
        {
            if (!isActive) return;

            int x = posX * Constants.TILESIZE;
            int y = posY * Constants.TILESIZE;
            Assets.screenManager.drawmanager.DrawPoly(x, y, 4, 0, 0, Constants.TILESIZE, Constants.TILESIZE, 0, Sprites.Barricade.item, Cardinal.north, Color.White);
        }
    }
}
