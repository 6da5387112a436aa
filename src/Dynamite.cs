/*
 * Handles one dynamite charge on the map. PlaceMine arms it at a position, Update cycles its flash
 * phase, and Draw and DrawHoverPulse render it while it is armed. Detonate or Deactivate disarm
 * it. Detonate passes the position, Helpers.Get3x3Footprint and DYNAMITE_DMG to world.Detonate and
 * returns the kills, with optional particles and sound.
 */
namespace TalnoNo {
    using SFML.Graphics;

    internal class Dynamite {
        private int posX, posY;
        /// <summary>
        /// Length of one flash cycle, passed to Helpers.Transition as the duration.
        /// </summary>
        private const float FLASHTIME = 0.7f;

        /// <summary>
        /// isActive and isPlaced are set and cleared together by PlaceMine, Detonate and
        /// Deactivate.
        /// </summary>
        private bool isActive;
        private float angle;

        private float flashTransition;

        private bool isPlaced;

        public int PosX {
            get { return this.posX; }
        }

        public int PosY {
            get {return this.posY;}
        }

        public bool isactive {
            get {return this.isActive;}
        }

        public bool IsPlaced {
            get { return this.isPlaced; }
        }

        public Dynamite() {
            // The tilt is picked once per charge and then kept, so several charges do not all draw
            // at the same angle.
            angle = Helpers.RandFloat(-1.5f, 1.5f);
        }

        public void Update(float elapsedTime) {
            // Resetting to 0 on reaching 1 makes the flash repeat every cycle instead of stopping.
            flashTransition = Helpers.Transition(elapsedTime, flashTransition, FLASHTIME);
            if (flashTransition >= 1.0f) {
                flashTransition = 0;
            }
        }

        /// <summary>
        /// Put the dynamite onto the map. x & y in game coordinates, NOT tilemap.
        /// </summary>
        public void PlaceMine(int x, int y) {
            // A random starting phase keeps charges placed together from flashing in step.
            flashTransition = Helpers.RandFloat();
            isActive = true;
            posX = x;
            posY = y;
            isPlaced = true;
        }

        /// <summary>
        /// Return the kills, for the bomb log
        /// </summary>
        public int Detonate(World world, bool doBombEffects) {
            // Unplaced dynamite does no damage; a blown charge is no longer placed.
            if (! isPlaced) {
                return 0;
            }
            // The flags are cleared before the damage is done, so a second Detonate call returns 0
            // and does nothing.
            isActive = false;
            isPlaced = false;

            //
            // Do the damage & particles. Return the kills for the display
            //
            // Damage is always computed; doBombEffects only controls particles and sound, so
            // replays can skip effects.
            int kills = world.Detonate(posX, posY, Helpers.Get3x3Footprint, Constants.DYNAMITE_DMG);

            if (doBombEffects) {
                // Effects use posX and posY times TILESIZE, as drawing does, while world.Detonate
                // receives them unscaled.
                Assets.screenManager.particlemanager.DoBombExplosion(
                    posX * Constants.TILESIZE,
                    posY * Constants.TILESIZE);

                Assets.screenManager.audiomanager.PlaySound("explosion",
                    Helpers.RandFloat(1.4f, 1.7f));
            }

            return kills;
        }

        /// <summary>
        /// For redrawing game from log
        /// </summary>
        public void Deactivate() {
            isActive = false;
            isPlaced = false;
        }

        public void Draw() {
            if (!isActive) {
                return;
            }

            Assets.screenManager.drawmanager.DrawPoly(
                posX * Constants.TILESIZE,
                posY * Constants.TILESIZE,
                1,
                0,
                0,
                48, 48,
                angle,
                Sprites.Dynamite.bomb,
                Cardinal.north,
                Color.White);

            // The flash ring eases from 0 to 256 pixels while its colour moves from white toward
            // fully transparent red. It is drawn at z 2, above the body at z 1.
            int flashSize = (int)Helpers.Lerp(0, 256, Helpers.smoothstep(flashTransition));
            Color flashColor = Helpers.Lerp(Color.White, new Color(255, 0, 0, 0), flashTransition);

            Assets.screenManager.drawmanager.DrawPoly(
                posX * Constants.TILESIZE,
                posY * Constants.TILESIZE,
                2,
                0,
                0,
                flashSize,
                flashSize,
                angle,
                Sprites.particles.lightdonut64,
                Cardinal.north,
                flashColor);
        }

        public void DrawHoverPulse() {
            if (!isActive) {
                return;
            }

            // The ring is three tiles wide plus a pulsing extra from Helpers.Pulse(4, 16), and its
            // rotation follows -2 times worldTimer.
            int pulseSize = (int)(Constants.TILESIZE * 3 + Helpers.Pulse(4, 16));
            Assets.screenManager.drawmanager.DrawPoly(
                posX * Constants.TILESIZE,
                posY * Constants.TILESIZE,
                2,
                0,
                0,
                pulseSize,
                pulseSize,
                Constants.worldTimer * -2,      //Spin it
                Sprites.menu.hoverCircle32,
                Cardinal.north,
                new Color(255, 220, 0));
        }
    }
}
