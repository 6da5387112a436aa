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
    }
}
