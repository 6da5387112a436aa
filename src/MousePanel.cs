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
    }
}
