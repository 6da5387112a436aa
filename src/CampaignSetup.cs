/*
 * Lets the player choose a campaign length and switch campaign modifiers on or off, then starts
 * the campaign. Each length button stores its index in lengthChoice and each modifier button flips
 * its entry in modifiers; both handlers then call Refresh, which rewrites every button label so
 * the current choices show. START clears all screens and opens the GeoScape with the victory
 * points of the chosen length and a copy of the flags. BACK returns to the title screen.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The new campaign's setup, opened from the title screen: the length (victory points) and
    /// the campaign modifiers, then the world map.
    /// </summary>
    public class CampaignSetup : MenuScreen
    {
        const int BUTTONWIDTH = 220;
        const int BUTTONHEIGHT = 32;
        const int ROWGAP = 38;

        /// <summary>
        /// Index 0, 1 and 2 match the cases of GetVictoryPoints, so a name's position decides which
        /// victory points it stands for.
        /// </summary>
        static readonly string[] lengthNames = { "SHORT", "DEFAULT", "LONG" };

        /// <summary>
        /// Index 1, the default length, is selected when the screen opens.
        /// </summary>
        int lengthChoice = 1;
        /// <summary>
        /// One flag per modifier name, in the same order, so index i both labels button i and is
        /// the flag GeoScape receives at that position.
        /// </summary>
        bool[] modifiers = new bool[Constants.CAMPAIGNMODIFIERNAMES.Length];
        MenuButton[] lengthButtons;
        MenuButton[] modifierButtons;

        public CampaignSetup()
        {
            Vector2 center = Helpers.GetScreenCenter();
            int top = (int)center.Y - 250;
            lengthButtons = new MenuButton[lengthNames.Length];
            for (int i = 0; i < lengthButtons.Length; i++)
            {
                // The loop variable is copied because a C# for loop shares one variable across
                // iterations; without the copy every handler would see its final value.
                int choice = i;
                // (i - 1) gives -1, 0 and 1, centring the three buttons: with a width of 220 they
                // are 150 apart and 130 wide, so button 0 sits at center.X - 150.
                lengthButtons[i] = new MenuButton((int)center.X + (i - 1) * (BUTTONWIDTH / 2 + 40), top, BUTTONWIDTH / 2 + 20, BUTTONHEIGHT, (s, e) => { lengthChoice = choice; Refresh(); });
            }
            modifierButtons = new MenuButton[modifiers.Length];
            for (int i = 0; i < modifierButtons.Length; i++)
            {
                int index = i;
                // Modifiers fill two columns, 120 either side of the centre, and move down one row
                // of 38 pixels for every second index; index 5, for example, lands in column 1,
                // row 2.
                int column = i % 2;
                int row = i / 2;
                modifierButtons[i] = new MenuButton((int)center.X + (column == 0 ? -BUTTONWIDTH / 2 - 10 : BUTTONWIDTH / 2 + 10), top + 80 + row * ROWGAP, BUTTONWIDTH, BUTTONHEIGHT, (s, e) => { modifiers[index] = !modifiers[index]; Refresh(); });
            }
            // START and BACK sit 30 pixels below the spot a seventh modifier row would take.
            MenuButton start = new MenuButton((int)center.X + 120, top + 80 + 6 * ROWGAP + 30, 200, 44, OnClickStart);
            start.name = "START";
            MenuButton back = new MenuButton((int)center.X - 120, top + 80 + 6 * ROWGAP + 30, 200, 44, OnClickBack);
            back.name = "BACK";
            // Length buttons come first, then the modifiers, then START and BACK at the last two
            // slots.
            MenuButton[] all = new MenuButton[lengthButtons.Length + modifierButtons.Length + 2];
            lengthButtons.CopyTo(all, 0);
            modifierButtons.CopyTo(all, lengthButtons.Length);
            all[all.Length - 2] = start;
            all[all.Length - 1] = back;
            SetButtons(all);
            // Labels are filled here because the constructor sets no names on the length and
            // modifier buttons.
            Refresh();
        }

        /// <summary>
        /// The victory points of the chosen length.
        /// </summary>
        public static int GetVictoryPoints(int lengthChoice)
        {
            // Any value other than 0 or 2 falls to the default victory points.
            switch (lengthChoice)
            {
                case 0: return Constants.VICTORYPOINTS_SHORT;
                case 2: return Constants.VICTORYPOINTS_LONG;
                default: return Constants.DEFAULTVICTORYPOINTS;
            }
        }

        void Refresh()
        {
            // Only the selected length is wrapped in brackets, for example "[DEFAULT]".
            for (int i = 0; i < lengthButtons.Length; i++)
                lengthButtons[i].name = String.Format(i == lengthChoice ? "[{0}]" : "{0}", lengthNames[i]);
            for (int i = 0; i < modifierButtons.Length; i++)
                modifierButtons[i].name = String.Format("{0} {1}", modifiers[i] ? "[X]" : "[  ]", Constants.CAMPAIGNMODIFIERNAMES[i]);
        }

        void OnClickStart(object sender, EventArgs e)
        {
            ScreenManager.KillAllScreens();
            // Clone hands the GeoScape its own array, so it does not share the flags this screen
            // flips.
            ScreenManager.AddScreen(new GeoScape(null, GetVictoryPoints(lengthChoice), (bool[])modifiers.Clone()));
        }

        void OnClickBack(object sender, EventArgs e)
        {
            ExitScreen();
            ScreenManager.AddScreen(new TitleScreen());
        }

        public override void Draw(float elapsedTime)
        {
            Vector2 center = Helpers.GetScreenCenter();
            ScreenManager.drawmanager.DrawFade(Helpers.fadeColor(new Color(0, 0, 0, 200), Transition));
            ScreenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid036, "NEW CAMPAIGN", new Vector2(center.X, center.Y - 320), Constants.UICOLOR, Color.Black, 0, TextAlign.CenterCenter, 1.2f);
            string length = String.Format("Campaign length: {0} victory points", GetVictoryPoints(lengthChoice));
            ScreenManager.drawmanager.DrawString(Assets.Fonts.din018, length, new Vector2(center.X, center.Y - 285), Color.White, 0, TextAlign.CenterCenter, 0.6f);
            ScreenManager.drawmanager.DrawString(Assets.Fonts.din018, "Campaign modifiers", new Vector2(center.X, center.Y - 205), Color.White, 0, TextAlign.CenterCenter, 0.6f);
            DrawButtons(elapsedTime, new Vector2(0, 0));
        }
    }
}
