/*
 * Runs end-of-month territory scoring on the strategic map. Activate pans the camera; once the pan
 * finishes, UpdateInput tallies zombie-free human territories and shows a VictoryTrack screen that
 * sends their points to track 0. When that animation ends, DoneHumanTally reuses the same screen,
 * or creates one if there was none, to send each zombie territory's points to track 1. The
 * screen's completion callback logs the month's scores and raises the done callback. Draw fades a
 * title banner in and out according to modeIsActive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    class TerritoryScoring : GeoControlMode
    {
        const float CAMERAPANTIME = 0.3f;
        const float DONEWAITTIME = 0.2f;
        const float TITLETRANSITIONTIME = 0.2f;
        GeoScape ownerGeoscape;
        private event EventHandler<GenericArgs> onDone;
        private float stateTransition;

        /// <summary>
        /// cameraPan is the only stage UpdateInput acts on; the tallies advance through
        /// VictoryTrack events instead.
        /// </summary>
        enum TerritoryScoringState{cameraPan, humanTally, zombieTally, orders};
        private TerritoryScoringState territoryScoringState;
        /// <summary>
        /// Banner fade amount, from 0 to 1, advanced from Draw.
        /// </summary>
        private float titleTransition;
        /// <summary>
        /// True from Activate until the VictoryTrack completes; decides whether the banner fades in
        /// or out.
        /// </summary>
        private bool modeIsActive;

        public TerritoryScoring(GeoScape geoscape, EventHandler<GenericArgs> doneEvent)
        {
            ownerGeoscape = geoscape;
            onDone = doneEvent;
        }




        public override void Activate(int playerIndex, GenericArgs e)
        {
            // In the demo build, once four missions or month 3 are reached, the demo splash is
            // shown and the mode does not start scoring.
            if (Helpers.isDemo)
            {
                if (ownerGeoscape.player1.MissionCount >= 4 || ownerGeoscape.DateMonth >= 3)
                {
                    Assets.screenManager.AddScreen(new DemoSplash(true));
                    return;
                }
            }

            modeIsActive = true;

            //CAMERA
            int focusX = ownerGeoscape.Regions.GetLength(0) / 2 * Constants.TILESIZE;
            int focusY = ownerGeoscape.Regions.GetLength(1) / 2 * Constants.TILESIZE;
            // Shifts the focus toward smaller Y by ten world units per region row. Example: with
            // 40 rows and tile size t, focusY = 20t - 400.
            focusY -= ownerGeoscape.Regions.GetLength(1) * 10;

            ownerGeoscape.camera1.ChoreoMoveTo(focusX, focusY, CAMERAPANTIME, 1f, true);
            territoryScoringState = TerritoryScoringState.cameraPan;
            ownerGeoscape.SetHoverDraw(false);
        }

        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            if (territoryScoringState == TerritoryScoringState.cameraPan)
            {
                // Waits for the pan time to pass through Helpers.Transition before tallying.
                stateTransition = Helpers.Transition(elapsedTime, stateTransition, CAMERAPANTIME);
                if (stateTransition >= 1)
                {
                    stateTransition = 0f;
                    int[] humanRegions = TallyHumanRegions();
                    // With no friendly territory the human step is skipped, and DoneHumanTally
                    // gets a null sender and builds its own VictoryTrack.
                    if (humanRegions == null || humanRegions.Length <= 0)
                    {
                        DoneHumanTally(null, null);
                        return;
                    }
                    territoryScoringState = TerritoryScoringState.humanTally;
                    DoHumanTrack(humanRegions, 0);
                }
            }
        }

        /// <summary>
        /// Entered either from the human track's animationDoneEvent, with that screen as sender, or
        /// directly with null. Clearing the screen's done event stops this handler from running
        /// again when the zombie animation ends. Zombie icons go to track 1; with no zombie
        /// territory, scoring moves to the orders stage.
        /// </summary>
        private void DoneHumanTally(object sender, GenericArgs e)
        {

            int[] zombieRegions = TallyZombieRegions();
            VictoryTrack originalScreen = null;
            // Builds a new screen, without icons, unless the sender is a VictoryTrack that can be
            // reused.
            if (sender == null || sender.GetType() != typeof(VictoryTrack) || zombieRegions == null)
            {
                VictoryTrack victoryTrackScreen = new VictoryTrack(
                   new EventHandler<GenericArgs>(OnDoneVictoryTrack),
                   ownerGeoscape.player1);

                Assets.screenManager.AddScreen(victoryTrackScreen);
                originalScreen = victoryTrackScreen;
            }
            else
            {
                originalScreen = (VictoryTrack)sender;
            }

            originalScreen.ClearAnimationDoneEvent();

            if (zombieRegions.Length > 0)
            {
                territoryScoringState = TerritoryScoringState.zombieTally;
                DoZombieTrack(zombieRegions, 1, originalScreen);
            }
            else
            {
                DoneZombieTally(null, null);
            }
        }
        private void DoneZombieTally(object sender, GenericArgs e)
        {
            territoryScoringState = TerritoryScoringState.orders;
        }
        /// <summary>
        /// Icons start 24 pixels right and 8 up from each capital's screen position, and each
        /// carries ZombieLevel times the zombie multiplier. Example: level 3 with a multiplier of 2
        /// gives 6.
        /// </summary>
        private void DoZombieTrack(int[] territoryArray, int destination, VictoryTrack victoryTrackScreen)
        {
            Vector2[] startingPositions = new Vector2[territoryArray.Length];
            //convert coordinates into screen
            for (int i = 0; i < startingPositions.Length; i++)
            {
                int index = territoryArray[i];
                startingPositions[i] = Helpers.GetCoordsFromWorld(
                    ownerGeoscape.Territories[index].CapitalPosition.X * Constants.TILESIZE,
                    ownerGeoscape.Territories[index].CapitalPosition.Y * Constants.TILESIZE,
                    false);
                startingPositions[i] += new Vector2(24, -8);
            }
            int[] influences = new int[territoryArray.Length];
            //victory values
            for (int i = 0; i < influences.Length; i++)
            {
                int index = territoryArray[i];
                influences[i] = ownerGeoscape.Territories[index].ZombieLevel * Constants.GAME_ZOMBIETERRITORY_MULTIPLIER;
            }
            int[] destinations = new int[territoryArray.Length];
            for (int i = 0; i < destinations.Length; i++)
            {
                destinations[i] = destination;
            }
            victoryTrackScreen.GenerateVictoryIcons(startingPositions, influences, destinations);
        }

        /// <summary>
        /// Territories with any zombie level, ordered by capital X, smallest first; the result is
        /// an empty array when none qualify.
        /// </summary>
        private int[] TallyZombieRegions()
        {
            List<int> zombieTerritories = new List<int>();

            for (int i = 0; i < ownerGeoscape.Territories.Length; i++)
            {
                if (ownerGeoscape.Territories[i].ZombieLevel > 0)
                {
                    zombieTerritories.Add(i);
                }
            }

            //sort them from west to east
            int[] zedX = new int[zombieTerritories.Count];
            for (int i = 0; i < zedX.Length; i++)
            {
                zedX[i] = ownerGeoscape.Territories[zombieTerritories[i]].CapitalPosition.X;
            }
            int[] returnarray = zombieTerritories.ToArray();
            Array.Sort(zedX, returnarray);

            return returnarray;
        }
        /// <summary>
        /// Zombie-free human territories ordered by capital X, largest first; unlike
        /// TallyZombieRegions, this returns null when none qualify.
        /// </summary>
        private int[] TallyHumanRegions()
        {
            List<int> humanTerritories = new List<int>();

            for (int i = 0; i < ownerGeoscape.Territories.Length; i++)
            {
                if (ownerGeoscape.Territories[i].Owner == Faction.human && ownerGeoscape.Territories[i].ZombieLevel <= 0)
                {
                    humanTerritories.Add(i);
                }
            }

            if (humanTerritories.Count <= 0)
            {
                return null;
            }
            //sort them from east to west
            int[] friendlyX = new int[humanTerritories.Count];
            for (int i = 0; i < friendlyX.Length; i++)
            {
                friendlyX[i] = ownerGeoscape.Territories[humanTerritories[i]].CapitalPosition.X;
            }
            int[] returnarray = humanTerritories.ToArray();
            Array.Sort(friendlyX, returnarray);
            Array.Reverse(returnarray);


            return returnarray;
        }

        /// <summary>
        /// Every human territory is worth HUMAN_TERRITORYSCORE and goes to track 0. The screen's
        /// completion callback is OnDoneVictoryTrack, and DoneHumanTally is attached to its
        /// animation-done event to start the zombie tally.
        /// </summary>
        private void DoHumanTrack(int[] territoryArray, int destination)
        {
            Vector2[] startingPositions = new Vector2[territoryArray.Length];
            //convert coordinates into screen
            for (int i = 0; i < startingPositions.Length; i++)
            {
                int index = territoryArray[i];
                startingPositions[i] = Helpers.GetCoordsFromWorld(
                    ownerGeoscape.Territories[index].CapitalPosition.X * Constants.TILESIZE,
                    ownerGeoscape.Territories[index].CapitalPosition.Y * Constants.TILESIZE,
                    false);
                startingPositions[i] += new Vector2(24, -8);
            }
            int[] influences = new int[territoryArray.Length];
            //victory values
            for (int i = 0; i < influences.Length; i++)
            {
                influences[i] = Constants.HUMAN_TERRITORYSCORE;
            }
            int[] destinations = new int[territoryArray.Length];
            for (int i = 0; i < destinations.Length; i++)
            {
                destinations[i] = destination;
            }

            VictoryTrack victoryTrackScreen = new VictoryTrack(
                new EventHandler<GenericArgs>(OnDoneVictoryTrack),
                ownerGeoscape.player1,
                startingPositions,
                influences,
                destinations);

            victoryTrackScreen.animationDoneEvent += new EventHandler<GenericArgs>(DoneHumanTally);

            Assets.screenManager.AddScreen(victoryTrackScreen);

            
        }

        /// <summary>
        /// Runs when the VictoryTrack screen completes. It logs the month's scientist count and
        /// both sides' victory points as shares of MaxVictoryPoints, then marks the mode inactive
        /// so the banner fades out, and exits.
        /// </summary>
        private void OnDoneVictoryTrack(object sender, GenericArgs e)
        {

        
            int nuevosScore = ownerGeoscape.player1.HumanScore;
            int zedScore = ownerGeoscape.player1.ZombieScore;
            int scicount = ownerGeoscape.player1.Scientists;
            // Percentages are truncated toward zero by the int cast; example: 30 of 120 points
            // gives 25, and 59 of 120 gives 49.
            int nuevosPercent = (int)((float)nuevosScore / ownerGeoscape.player1.MaxVictoryPoints * 100f);
            int zedPercent = (int)((float)zedScore / ownerGeoscape.player1.MaxVictoryPoints * 100f);

            string victoryStats = string.Format(
                "END OF {0}\n" +
                "Scientist tally: {1}\n" +
                "Nuevos Aires victory points: {2} ({3}%)\n" +
                "Zed victory points: {4} ({5}%)\n" +
                "\n", Helpers.GetMonthName(ownerGeoscape.DateMonth).ToUpper(),
                scicount, nuevosScore, nuevosPercent, zedScore, zedPercent);

            ownerGeoscape.player1.AddLog(victoryStats);

            modeIsActive = false;

            ExitMode(null, null);
        }

        private void ExitMode(object sender, GenericArgs e)
        {

            // Hands control back through the done callback passed to the constructor.
            onDone(this, new GenericArgs());
        }

        /// <summary>
        /// As titleTransition rises, a dark translucent glow rectangle, the crest and the title pop
        /// in with PopLerp. Nothing is drawn once titleTransition falls to 0.
        /// </summary>
        public override void Draw(float elapsedTime)
        {
            
            if (modeIsActive)
            {
                titleTransition = Helpers.Transition(elapsedTime, titleTransition, TITLETRANSITIONTIME);
            }
            else
            {
                titleTransition = Helpers.Transition(elapsedTime, titleTransition, -TITLETRANSITIONTIME);
            }

            if (titleTransition <= 0)
                return;
            Color rectangleColor = Helpers.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 0, 96), titleTransition);
            Assets.screenManager.drawmanager.Draw(Sprites.menu.glowRectangle, new Vector2(Helpers.GetScreenCenter().X, 110), rectangleColor, 0, 3.5f);

            float crestScale = Helpers.PopLerp(0, 1.3f, 1.0f, titleTransition);
            Assets.screenManager.drawmanager.Draw(Sprites.menu.nuevosCrest,
                new Vector2(Helpers.GetScreenCenter().X, 60), Color.White, 0, crestScale);


            float titleScale = Helpers.PopLerp(0, 2.1f, 1.8f, titleTransition);
            string titleString = "Territory Scoring";
            // A black copy drawn 3 pixels right and down acts as a drop shadow under the outlined
            // white title.
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.accid063, titleString, new Vector2(Helpers.GetScreenCenter().X + 3, 101), Color.Black, 0f, TextAlign.CenterCenter, titleScale);
            Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid063, titleString, new Vector2(Helpers.GetScreenCenter().X, 98), Color.White, Color.Black, 0f, TextAlign.CenterCenter, titleScale);

        }

    }
}
