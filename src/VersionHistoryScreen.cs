/*
 * Displays the latest version changelog, fetched as plain text over HTTP, on a paper sheet that
 * slides in from the right. The constructor lays out a button that opens the changelog page in a
 * browser plus a Done button, and plays a sound. Initialize downloads the text, takes its first
 * line as the version number and wraps the remaining lines for display. When the download gives
 * nothing usable, title and texts stay unset and Draw shows a centered pointer to the site
 * instead. Esc and the Done button both leave the screen.
 */
using System;
using System.Linq;
using SFML;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    class VersionHistoryScreen : Screen
    {
        /// <summary>
        /// Both buttons receive input in UpdateInput and are drawn with the slide offset in Draw.
        /// </summary>
        MenuButton[] menuButtons;

        //Constants
        int WINDOWWIDTH = 950;
        int WINDOWHEIGHT = 700;
        /// <summary>
        /// Inset of the title and text from the sheet's top-left corner. MARGINLEFT also narrows
        /// the wrap width to 920.
        /// </summary>
        int MARGINLEFT = 30;
        int MARGINTOP = 20;

        //Info text
        string title;
        /// <summary>
        /// Null until Initialize fills it. Draw checks both it and title for emptiness to choose
        /// which content to show.
        /// </summary>
        string texts;


        public VersionHistoryScreen()
        {                          
            //Positions
            int centerX = (int)Helpers.GetScreenCenter().X;
            int centerY = (int)Helpers.GetScreenCenter().Y;

            int yLine = centerY + WINDOWHEIGHT / 2 - 50;
            // Keeps the button row at least 30 pixels above the bottom of the video area. On a
            // 720-high screen, centerY is 360, so yLine is 360 + 350 - 50 = 660; that is below the
            // 690 limit, so it is kept.
            yLine = Math.Min(yLine, Constants.optionsData.VideoHeight - 30); //Ignore black bars

            //Menu buttons
            MenuButton menuViewButton = new MenuButton(centerX - 85, yLine, 720, 50, OnClickView);
            menuViewButton.name = "VIEW PREVIOUS CHANGELOGS";

            MenuButton menuDismissButton = new MenuButton(centerX + 370, yLine, 150, 50, OnClickExit);
            menuDismissButton.name = "DONE";

            menuButtons = new MenuButton[]{menuViewButton, menuDismissButton};

            Assets.screenManager.audiomanager.PlaySound("whoosh");

        }

        public override void Initialize()
        {
            //Get the data
            string[] rawversion = GetRawData();
            // Null means no network or a failed download. A single line would hold only the
            // version number with no changes. Both cases leave title and texts unset.
            if (rawversion == null || rawversion.Length <= 1) { return; }

            //Version Heading
            title = string.Format("Version {0} changelog", rawversion[0]);

            //Line 1 contains the version number
            for (int index = 1; index < rawversion.Length; index++)
            {
                // texts starts as null, and concatenating null with a string in C# yields the
                // string, so the first line needs no special case.
                texts += rawversion[index] + "\n";
            }

            //Wrap the text
            texts = ScreenManager.drawmanager.StringWrap(texts, WINDOWWIDTH - MARGINLEFT, Assets.Fonts.share018, 0.6f);


            base.Initialize();
        }

        private string[] GetRawData()
        {
            //No Internet, no download
            if (!Helpers.IsNetworkAvailable()) { return null; }

            //Data
            string downloadaddress = "http://www.studio.example/game/version.txt";
            string downloadData = null;

            //Download
            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                downloadData = client.DownloadString(downloadaddress);

                // Splits on either newline form and drops empty entries. Blank lines in the file
                // therefore vanish and never count toward the two-line minimum.
                return downloadData.Split(new string[] { "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch { }

            // Any exception from the download also ends here, so callers only need to handle null.
            return null;         
        }

        private void OnClickExit(object sender, EventArgs e)
        {
            Assets.screenManager.audiomanager.PlaySound("whoosh");
            ExitScreen();
        }

        private void OnClickView(object sender, EventArgs e)
        {
            ScreenManager.audiomanager.PlaySound("chime");

            // When the browser cannot be opened, a popup gives the address to visit by hand
            // instead.
            if (!Helpers.OpenBrowser("http://studio.example/game/help.htm#versions"))
            {
                ScreenManager.AddScreen(new Popup("VIEW CHANGELOGS", "Please visit our site at:\nhttp://studio.example/game/help.htm"));
            }

        }


        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            if (inputManager.PressEsc)
            {
                // Esc goes through the same handler as the Done button, so it also plays the
                // closing sound.
                OnClickExit(null, null);
            }

            //Update menu buttons
            for (int loop = 0; loop < menuButtons.Length; loop++)
            {
                menuButtons[loop].UpdateInput(elapsedTime, inputManager);
            }
        }


        public override void Draw(float elapsedTime)
        {
            //Background
            Color fadeColor = Helpers.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 0, 192), Transition);
            // Background darkness fades from fully transparent to 192 alpha with Transition.
            ScreenManager.drawmanager.DrawFade(fadeColor);


            //Frame Origin (biggened)
            Vector2 origin = Helpers.GetScreenCenter() + new Vector2(WINDOWWIDTH / -2, WINDOWHEIGHT / -2);
            Vector2 offset = new Vector2(0, 0);

            //Offscreen transition
            offset.X = Helpers.PopLerp(Constants.optionsData.VideoWidth - origin.X, -50, 0, Transition);

            //Smooth transition
            if(Transition < 1.0f) { origin += offset; }

            //Paper
            ScreenManager.drawmanager.DrawPaper(origin.X, origin.Y, WINDOWWIDTH, WINDOWHEIGHT, Constants.PAPERCOLOR);

            //Menu buttons
            for (int index = 0; index < menuButtons.Length; index++)
            {
                // Buttons receive the slide offset each frame rather than moving themselves, so
                // they travel with the sheet.
                menuButtons[index].Draw(offset);
                menuButtons[index].DrawTooltip();
            }


            //Show content
            Vector2 textPosition = Helpers.GetScreenCenter() + new Vector2(WINDOWWIDTH / -2, WINDOWHEIGHT / -2) + offset;
            textPosition.X += MARGINLEFT;
            textPosition.Y += MARGINTOP;
            // Keeps the text from starting above 30 pixels when the 700-high sheet is taller than
            // the screen.
            textPosition.Y = Math.Max(textPosition.Y, 30);

            // Both strings must be present. Otherwise the fallback text is centered on the screen,
            // still shifted by the slide offset.
            if (!string.IsNullOrEmpty(texts) && !string.IsNullOrEmpty(title))
            {
                ScreenManager.drawmanager.DrawString(Assets.Fonts.fette036, title, textPosition, new Color(0, 0, 0, 140), 0, TextAlign.leftTop, 1.2f);
                textPosition.Y += 45;
                ScreenManager.drawmanager.DrawString(Assets.Fonts.share018, texts, textPosition, new Color(0, 0, 0, 160), 0, TextAlign.leftTop, 0.6f);
            }
            else
            {
                ScreenManager.drawmanager.DrawString(Assets.Fonts.accid036, "See all version changelogs at:", Helpers.GetScreenCenter() + offset + new Vector2(0, -25), new Color(0, 0, 0, 112), 0, TextAlign.CenterCenter, 1.2f);
                 ScreenManager.drawmanager.DrawString(Assets.Fonts.typolatin027, "http://studio.example/game/help.htm", Helpers.GetScreenCenter() + offset + new Vector2(0,10), new Color(0, 0, 0, 192), 0, TextAlign.CenterCenter, 0.8f);

            }

        }

    }
}
