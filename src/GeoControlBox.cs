/*
 * Runs the geoscape turn as a fixed cycle of five control modes, with at most one active at a
 * time. Every mode is built with GotoNextMode as its completion handler, so a finishing mode hands
 * control to the next index, and the last one wraps round to the first. Drawing and input are
 * passed on only to the active mode. Until ActivateMode gets a non-negative index, activeMode
 * stays -1 and the three draw methods return at once.
 */
using System;
using SFML.Window;
using TalnoNo.States;

namespace TalnoNo
{
    internal class GeoControlBox
    {
        /// <summary>
        /// Indices into the cycle: Start is the month's card; Inactive is the zeppelin's orders,
        /// where a loaded campaign waits on the player with no month's events.
        /// </summary>
        public enum GeoMode
        {
            Start = 0,
            Inactive = 3,
        }

        /// <summary>
        /// Array order is the cycle order, and the GeoMode values index into it: 0 is CardMode and
        /// 3 is ZeppelinMode.
        /// </summary>
        ControlMode[] controlModes;

        /// <summary>
        /// -1 means no mode has been activated yet.
        /// </summary>
        int activeMode = -1;

        public GeoControlBox(Player player, GeoScape geoscape)
        {
            controlModes = new ControlMode[] { new CardMode(geoscape, new EventHandler<GenericArgs>(GotoNextMode)),
                                               new ZombieMode(geoscape, new EventHandler<GenericArgs>(GotoNextMode)),
                                                new LLamaMode(geoscape, new EventHandler<GenericArgs>(GotoNextMode)),
                                                new ZeppelinMode(player, geoscape, new EventHandler<GenericArgs>(GotoNextMode)),
												new TerritoryScoring(geoscape, new EventHandler<GenericArgs>(GotoNextMode))};
        }

        public void PositionMenuItems()
        {
            for (int i = 0; i < controlModes.Length; ++i)
                controlModes[i].PositionMenuItems();
        }

        public void ActivateMode(int modeIndex, GenericArgs e)
        {
            // A negative index is ignored, but there is no check against the upper end. The index
            // must be below controlModes.Length, which is 5.
            if (modeIndex < 0)
                return;
            activeMode = modeIndex;
            // The -1 first argument is passed to every mode activated through this box.
            controlModes[modeIndex].Activate(-1, e);
        }

        public void GotoPreviousMode(object sender, GenericArgs e)
        {

            int newMode = activeMode - 1;
            // Stepping back from index 0 does nothing. Unlike GotoNextMode, it does not wrap.
            if (newMode < 0)
                return;

            ActivateMode(newMode, e);
        }

        public void GotoNextMode(object sender, GenericArgs e)
        {
            int newMode = activeMode + 1;
            // Wraps after the last entry. From TerritoryScoring at index 4, newMode would be 5,
            // which is reset to 0, the CardMode.
            if (newMode > controlModes.Length - 1)
                newMode = 0;

            ActivateMode(newMode, e);
        }

        public void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY)
        {
            // Indexes with activeMode directly, without the guard the draw methods use, so a mode
            // must be activated before input is updated.
            controlModes[activeMode].UpdateBaseInput(elapsedTime, true, inputManager, cursorX,cursorY, null, 0);
        }

        public void Draw2D(float elapsedTime)
        {
            if (activeMode < 0)
                return;
            controlModes[activeMode].Draw(elapsedTime);
        }

        /// <summary>
        /// Draws the selected control mode's following lines.
        /// </summary>
        public void DrawLines()
        {
            if (activeMode < 0)
                return;
            controlModes[activeMode].DrawLines();
        }

        public void Draw3D()
        {
            if (activeMode < 0)
                return;
            controlModes[activeMode].Draw3D();
        }
    }
}
