using System;

namespace TalnoNo
{
    /// <summary>
    /// Player 1's panel: the mouse bindings stored in the options' p1_ fields.
    /// </summary>
    public class MousePanel : ControlPanel
    {
        protected override string Title
        {
            get { return "PLAYER 1: MOUSE"; }
        }

        protected override int GetBinding(int row)
        {
            OptionsData o = Constants.optionsData;
            switch (row)
            {
                case 0: return o.p1_action;
                case 1: return o.p1_deselect;
                case 2: return o.p1_prev;
                case 3: return o.p1_next;
                default: return o.p1_select;
            }
        }

        protected override void SetBinding(int row, int code)
        {
            OptionsData o = Constants.optionsData;
            switch (row)
            {
                case 0: o.p1_action = code; break;
                case 1: o.p1_deselect = code; break;
                case 2: o.p1_prev = code; break;
                case 3: o.p1_next = code; break;
                default: o.p1_select = code; break;
            }
        }
    }
}
