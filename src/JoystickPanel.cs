using System;

namespace TalnoNo
{
    /// <summary>
    /// The panel of a player after the first. The options keep one second set of bindings, the
    /// p2_ fields, and InputManager reads it for every player after the first, so players 2 and 3
    /// show and change the same set.
    /// </summary>
    public class JoystickPanel : ControlPanel
    {
        protected override string Title
        {
            get { return string.Format("PLAYER {0}", player + 1); }
        }

        protected override int GetBinding(int row)
        {
            OptionsData o = Constants.optionsData;
            switch (row)
            {
                case 0: return o.p2_action;
                case 1: return o.p2_deselect;
                case 2: return o.p2_prev;
                case 3: return o.p2_next;
                default: return o.p2_select;
            }
        }

        protected override void SetBinding(int row, int code)
        {
            OptionsData o = Constants.optionsData;
            switch (row)
            {
                case 0: o.p2_action = code; break;
                case 1: o.p2_deselect = code; break;
                case 2: o.p2_prev = code; break;
                case 3: o.p2_next = code; break;
                default: o.p2_select = code; break;
            }
        }
    }
}
