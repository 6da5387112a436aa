/*
 * Runs the mercenaries step of the geoscape. Activation plays a fanfare sound, and each frame the
 * mode updates and draws a fanfare banner. StartOrders opens a MercsScreen whose closing calls
 * back ExitMode, which in turn raises the done handler given to the constructor.
 */
namespace TalnoNo {
    using System;
    using SFML.Graphics;

    internal class MercsMode : GeoControlMode {
        //
        // These probably ought to be in GEOSCAPE or something.
        //
        private GeoScape ownerGeoscape;

        private event EventHandler<EventArgs> onDone;

        public MercsMode(GeoScape geoscape, EventHandler<EventArgs> doneEvent) {
            this.fanfareFontSize = 3.4f;
            this.ownerGeoscape = geoscape;
            this.onDone = doneEvent;
        }

        public override void Activate(int playerIndex, GenericArgs e) {
            Assets.screenManager.audiomanager.PlaySound("fanfare");

            base.Activate(playerIndex, e);
        }

        public override void StartOrders() {
            Assets.screenManager.AddScreen(
                new MercsScreen(this.ownerGeoscape, this.ExitMode));
        }

        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world) {
            // Only the fanfare reacts to input here; the cursor and world arguments are not used.
            this.UpdateFanfare(elapsedTime, inputManager);
        }

        /// <summary>
        /// Hook for detecting when the MercsScreen closes.
        /// </summary>
        private void ExitMode(object sender, EventArgs e) {
            // Without a handler the exit is only logged to the console, so the caller is never
            // told the mode finished.
            if (this.onDone == null) {
                Assets.screenManager.console.AddMessage("mercs mode: missing exit event handler");
                return;
            }

            this.onDone(this, new EventArgs());
        }

        public override void Draw(float elapsedTime) {
            //
            // Under MercsScreen.Draw()
            //
            this.DrawFanfare("MERCENARIES",
                "Hearts & minds. Blood & thunder.", Constants.MERCSCOLOR);
        }
    }
}
