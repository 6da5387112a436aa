/*
 * Shows the end-of-mission report as a paper sheet over a darkened screen. The constructor stores
 * the rescued-civilian count and the callback, and places a single signature button. Initialize
 * picks a random operation name. SetMission must be called with the finished city to fill in the
 * date and the wrapped body; until then both stay empty strings. Draw lays out the header,
 * subject, date and body from the sheet's top-left corner while the sheet pops in vertically.
 * Clicking the button exits the screen, and Exited then passes the rescued count to the callback.
 */
using System;
using SFML;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    class AfteractionReport : MenuScreen
    {
        /// <summary>
        /// Size of the signature button. The window constants size the paper sheet, and their
        /// halves (400 and 275) reappear as literals in Draw's text layout.
        /// </summary>
        const int SIGWIDTH = 250;
        const int SIGHEIGHT = 70;
        const int WINDOWWIDTH = 800;
        const int WINDOWHEIGHT = 550;

        /// <summary>
        /// Raised once from Exited. It may be null, in which case nothing is notified.
        /// </summary>
        event EventHandler<GenericArgs> doneEvent;

        /// <summary>
        /// Handed back through GenericArgs.int01 when the screen exits. It comes from the
        /// constructor, not from the city passed to SetMission.
        /// </summary>
        int civiliansRescued;

        string operationName;

        string reportDate = string.Empty;

        string reportText = string.Empty;

        public AfteractionReport(EventHandler<GenericArgs> DoneEvent, int civsRescued)
        {
            civiliansRescued = civsRescued;

            doneEvent = DoneEvent;

            //Positions
            Vector2 center = Helpers.GetScreenCenter();
            // Places the button right of and below the screen center, inside the sheet's
            // lower-right area, since the sheet reaches 400 right and 275 down from center.
            Vector2 topLeft = center + new Vector2(200, (180));


            //Menu buttons
            MenuButton[] buttons = new MenuButton[1];
            buttons[0] = new MenuButton((int)topLeft.X, (int)topLeft.Y, SIGWIDTH, SIGHEIGHT, OnClick);

            SetButtons(buttons);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Done after base.Initialize rather than in the constructor, so that ScreenManager and
            // its name generator are reachable.
            operationName = ScreenManager.namegenerator.GenerateOperationName();
        }

        /// <summary>
        /// The report's date (the world map's month) and its body: where the mission was, how it
        /// ended, its rescues, infections, kills, time and medal.
        /// </summary>
        public void SetMission(CityScape city, Medal medal)
        {
            GeoScape geoscape = city.OwnerGeoscape;
            // The geoscape year is an offset from the campaign start, so START_YEAR is added to
            // it; the month index goes through GetMonthName.
            reportDate = String.Format("{0} {1}", Helpers.GetMonthName(geoscape.DateMonth), geoscape.DateYear + Constants.START_YEAR);
            string territory = geoscape.Territories[city.TerritoryIndex].Name;
            string outcome;
            // Each of the three listed victory states gets its own sentence. Any other state falls
            // through to the failure line.
            switch (city.victorystate)
            {
                case CityScape.VictoryState.allZombiesGone:
                    outcome = String.Format("Every Zed in {0} was destroyed before nightfall. The territory is back in our hands.", territory);
                    break;
                case CityScape.VictoryState.scorchedEarthVictory:
                    outcome = String.Format("The assault on {0} destroyed every Zed before nightfall. The territory is captured.", territory);
                    break;
                case CityScape.VictoryState.scorchedEarthSuccess:
                    outcome = String.Format("The evacuation of {0} met its goal before nightfall.", territory);
                    break;
                default:
                    outcome = String.Format("The mission in {0} failed.", territory);
                    break;
            }
            // Counts only zombie persons in the city's world that are dead. Living zombies and
            // dead civilians are not included.
            int zedDestroyed = 0;
            for (int i = 0; i < city.gameworld.persons.Count; i++)
            {
                if (city.gameworld.persons[i].personType == PersonType.zombie && city.gameworld.persons[i].IsDead)
                    zedDestroyed++;
            }
            // LevelTimer is in seconds. For 125.4 seconds, TotalMinutes is about 2.09, which casts
            // to 2, and Seconds is 5, so the line reads 2:05. Minutes are not capped at 59 because
            // TotalMinutes is used.
            TimeSpan time = TimeSpan.FromSeconds(city.LevelTimer);
            string body = outcome + "\n\n" +
                String.Format("Civilians evacuated: {0} of {1} (goal {2}).\n", city.PeopleRescued, city.MaxPopulation, city.RescueThreshold);
            // The scientist line is left out entirely for cities that had no scientists to rescue.
            if (city.MaxScientists > 0)
                body += String.Format("Scientists evacuated: {0} of {1}.\n", city.ScientistsRescued, city.MaxScientists);
            body += String.Format("Civilians infected by Zed: {0}.\n", city.gameworld.InfectionCounter) +
                String.Format("Zed destroyed: {0}.\n", zedDestroyed) +
                String.Format("Mission time: {0}:{1:00}.\n", (int)time.TotalMinutes, time.Seconds) +
                String.Format("Medal awarded: {0}.", medal == Medal.NoMedal ? "none" : medal.ToString());
            // Wrapped once here so Draw does not rewrap every frame. The width of 700 leaves 50
            // pixels on each side of the 800-wide sheet, and the font and 0.5 scale match the ones
            // Draw uses for the body.
            reportText = Assets.screenManager.drawmanager.StringWrap(body, WINDOWWIDTH - 100, Assets.Fonts.veteran018, .5f);
        }

        private void OnClick(object sender, EventArgs e)
        {
            ExitScreen();
        }

        /// <summary>
        /// Runs after the screen has finished exiting, so the callback fires only once the report
        /// is gone.
        /// </summary>
        public override void Exited()
        {
            //Do the done event
            if (doneEvent != null)
            {
                GenericArgs args = new GenericArgs();
                args.int01 = civiliansRescued;
                doneEvent(this, args);
            }
        }

        public override void Draw(float elapsedTime)
        {
            //Blackout
            Color blackout = new Color(0, 0, 0, 192);
            // The 192-alpha black fades in from its faded colour as Transition goes from 0 to 1.
            blackout = Helpers.Lerp(Helpers.fadeColor(blackout), blackout, Transition);            
            Assets.screenManager.drawmanager.DrawFade(blackout);

            //Paper
            Vector2 center = Helpers.GetScreenCenter();
            
            // Vertical pop-in offset. It is added to the sheet center here and also passed to the
            // button drawing, so the sheet and button move together.
            float popyoff = Helpers.PopLerp(-200, 30, 0, Transition);
            center.Y += popyoff;

            Vector2 topLeft = center + new Vector2(-WINDOWWIDTH/2, (-WINDOWHEIGHT/2));
            Assets.screenManager.drawmanager.DrawPaper(topLeft.X, topLeft.Y, WINDOWWIDTH, WINDOWHEIGHT, Constants.PAPERCOLOR);

            //Logo
            Color textColor = Helpers.fadeColor(Color.Black, Transition);
            Color logoColor = Helpers.fadeColor(Color.White, Transition);
            Assets.screenManager.drawmanager.Draw(Sprites.menu.nuevosCrest, topLeft + new Vector2(70, 60), logoColor, 0, .85f);


            // center.X - 400 and center.Y - 275 are the sheet's left and top edges. The header
            // therefore starts 100 right of the left edge, past the crest, and 45 below the top.
            Vector2 textPos = new Vector2(center.X - 400 + 100, center.Y - 275 + 45);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din015, "NUEVOS AIRES ORBITAL COMMAND", textPos, textColor, 0, TextAlign.leftTop, .5f);
            textPos.Y += 18;
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din015, "Games & Theory Division", textPos, textColor, 0, TextAlign.leftTop, .5f);

            textPos = new Vector2(center.X - 400 + 50, textPos.Y + 50);
            // Records where the subject row begins, so that the date column (500 to the right) and
            // the body (60 below) line up with it.
            Vector2 columnPoints = new Vector2(textPos.X, textPos.Y);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "Subject:", textPos, textColor, 0, TextAlign.leftTop, .5f);
            textPos.X += 80;
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "After Action Report", textPos, textColor, 0, TextAlign.leftTop, .5f);
            textPos.Y += 20;
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "Operation " + operationName, textPos, textColor, 0, TextAlign.leftTop, .5f);

            Vector2 date = new Vector2(columnPoints.X + 500, columnPoints.Y);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "Date:   " + reportDate, date, textColor, 0, TextAlign.leftTop, .5f);


            Vector2 body = new Vector2(columnPoints.X, columnPoints.Y + 60);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, reportText, body, textColor, 0, TextAlign.leftTop, .5f);

            //Signature
            Assets.screenManager.drawmanager.DrawSignatureLine(new Vector2(menubuttons[0].PositionX - 125, menubuttons[0].PositionY - 35 + popyoff), false, 1);


            

            //Finish menu buttons
            DrawButtons(elapsedTime, new Vector2(0, popyoff));
        }
    }
}
