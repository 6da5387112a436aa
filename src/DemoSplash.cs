using System;

namespace TalnoNo
{
    /// <summary>
    /// Tells the player the demo has ended, then returns to the title screen.
    /// </summary>
    public class DemoSplash : Popup
    {
        public DemoSplash(bool campaignLimit)
            : base("END OF DEMO", campaignLimit
                ? "The demo campaign ends here. Thank you for playing!"
                : "This is not part of the demo. Thank you for playing!")
        {
            doneEvent += ReturnToTitle;
        }

        void ReturnToTitle(object sender, EventArgs e)
        {
            Assets.screenManager.KillAllScreens();
            Assets.screenManager.AddScreen(new TitleScreen());
        }
    }
}
