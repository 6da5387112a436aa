// Provisional: declared for the campaign files; the city issue fills it.
using System;

namespace TalnoNo
{
    /// <summary>
    /// A squad of snipers on a rooftop.
    /// </summary>
    [Serializable]
    public class SniperMode : ControlMode
    {
        public SniperMode()
        {
            name = Resources.sniperName;
            associatedGoodie = new GdSnipers();
        }
    }
}
