using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The DONE button at the right of the bar: a click raises OnSelect; its tip gives the
    /// mission's objective.
    /// </summary>
    public class DoneButton : ControlMode
    {
        public event EventHandler<EventArgs> OnSelect;

        public DoneButton()
        {
            name = "DONE";
            buttonColor = Constants.UICOLOR;
            missionFilters = MissionType.rescue | MissionType.scorchedEarth;
        }

        public void SetMissionTip(string[] lines)
        {
            hovertip = lines;
        }

        /// <summary>
        /// Clicking the button starts the mission; it is never held as a selection.
        /// </summary>
        public override bool UpdateBaseInput(float elapsedTime, bool held, InputManager inputManager, int cursorX, int cursorY, World world, int selectPress)
        {
            base.UpdateBaseInput(elapsedTime, false, inputManager, cursorX, cursorY, world, selectPress);
            if (IsHovering && selectPress >= 0 && OnSelect != null)
                OnSelect(this, new EventArgs());
            return false;
        }

        public override void DrawBarButton(float offset, int index)
        {
            DrawManager dm = Assets.screenManager.drawmanager;
            Color c = IsHovering ? Color.White : buttonColor;
            dm.Draw(Sprites.menu.modebutton, new Vector2(PositionX, PositionY + offset), c, 0f, 1f);
            dm.DrawString(Assets.Fonts.accid027, name, new Vector2(PositionX, PositionY + offset), Color.Black, 0f, TextAlign.CenterCenter, 0.6f);
            if (IsHovering && hovertip != null)
                dm.DrawTooltip(hovertip, buttonColor, 1f);
        }
    }
}
