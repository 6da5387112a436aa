/*
 * Builds a title menu of three buttons stacked downward from the screen centre, starts the title
 * music when initialized, and sends each click to quitting, to campaign setup, or to loading the
 * newest save into a GeoScape. Draw puts the game title above the buttons, scaled by the screen's
 * transition.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The title and its menu.
    /// </summary>
    public class TitleScreen : MenuScreen
    {
        const int BUTTONWIDTH = 300;
        const int BUTTONHEIGHT = 44;
        const int BUTTONGAP = 56;

        public TitleScreen()
        {
            Vector2 center = Helpers.GetScreenCenter();
            // Buttons step down from the centre by BUTTONGAP: new campaign at centre.Y, continue
            // at +56, quit at +112. On a 1080-high screen (centre 540) quit lands at 652.
            MenuButton quit = new MenuButton((int)center.X, (int)center.Y + 2 * BUTTONGAP, BUTTONWIDTH, BUTTONHEIGHT, OnClickQuit);
            quit.name = "QUIT";
            MenuButton newCampaign = new MenuButton((int)center.X, (int)center.Y, BUTTONWIDTH, BUTTONHEIGHT, OnClickNewCampaign);
            newCampaign.name = "NEW CAMPAIGN";
            MenuButton continueCampaign = new MenuButton((int)center.X, (int)center.Y + BUTTONGAP, BUTTONWIDTH, BUTTONHEIGHT, OnClickContinue);
            continueCampaign.name = "CONTINUE";
            // Continue starts inactive when there is no save name. Its handler still checks
            // whether the load succeeded.
            continueCampaign.active = StorageManager.GetLatestSaveName() != null;
            // The array lists the buttons top to bottom, not in the order they were built.
            SetButtons(new MenuButton[] { newCampaign, continueCampaign, quit });
        }

        public override void Initialize()
        {
            base.Initialize();
            ScreenManager.audiomanager.PlayMusic(MusicTypes.title);
        }

        void OnClickQuit(object sender, EventArgs e)
        {
            ScreenManager.OnClosed(this, e);
        }

        void OnClickNewCampaign(object sender, EventArgs e)
        {
            // This screen exits before campaign setup is pushed on top.
            ExitScreen();
            ScreenManager.AddScreen(new CampaignSetup());
        }

        /// <summary>
        /// Resumes the most recently saved campaign.
        /// </summary>
        void OnClickContinue(object sender, EventArgs e)
        {
            // The save name is read again at click time rather than kept from the constructor.
            CampaignData data = StorageManager.LoadCampaignData(StorageManager.GetLatestSaveName());
            if (data == null)
            {
                // On a failed read only a popup is added, so the title stays open beneath it.
                ScreenManager.AddScreen(new Popup("FILE ERROR", "The saved campaign could not be read."));
                return;
            }
            // Every screen, this one included, is removed before the map screen is added.
            ScreenManager.KillAllScreens();
            ScreenManager.AddScreen(new GeoScape(data, data.player.MaxVictoryPoints, data.player.GameModifiers));
        }

        public override void Draw(float elapsedTime)
        {
            Vector2 center = Helpers.GetScreenCenter();
            float titleScale = Helpers.PopLerp(0, 2.1f, 1.8f, Transition);
            // The title sits 200 pixels above the centre, over the button stack.
            ScreenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid063, Resources.gameTitle, new Vector2(center.X, center.Y - 200), Constants.UICOLOR, Color.Black, 0, TextAlign.CenterCenter, titleScale);
            DrawButtons(elapsedTime, new Vector2(0, 0));
        }
    }
}
