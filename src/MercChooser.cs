// Provisional: declared for the campaign files; another issue fills it.
using System;

namespace TalnoNo
{
    /// <summary>
    /// Lets the player pick the squads for the next mission (the chooser modifier).
    /// </summary>
    public class MercChooser : Popup
    {
        public MercChooser(Player player)
            : base("MERCENARIES", "Choosing squads is not in this build yet.")
        {
        }
    }
}
