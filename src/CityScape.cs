/*
 * Runs one city mission from planning to result. The constructor keeps the territory, population
 * and outbreak level and draws a random seed; Initialize and RestartMap both go through
 * BuildMission, which makes the world, people, waves, clock and control bar anew from that seed.
 * DONE checks every unit is placed, saves their placements and, once the bar has lowered, switches
 * to the action state. Update scales time by the player's speed and runs the world until nightfall
 * or the last zed ends the mission in EndMission. The victory screen then leads on through DoLog,
 * the after-action report and ReturnToGeoscape, or back to a restart.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;
using Tao.OpenGl;

namespace TalnoNo
{
    /// <summary>
    /// A city mission. In planning the player places the landing zone and the roster's units;
    /// DONE starts the action: zed pour in by waves, civilians flee and board the helicopter.
    /// Nightfall, or the last zed once spawning is done, ends the mission.
    /// </summary>
    public class CityScape : Screen
    {
        public enum CityScapeState
        {
            planning,
            action
        }

        /// <summary>
        /// At nightfall a scorched-earth mission gets scorchedEarthFail and any other mission gets
        /// scorchedEarthSuccess or insufficientRescued; clearing every zed gives
        /// scorchedEarthVictory or allZombiesGone.
        /// </summary>
        public enum VictoryState
        {
            allCiviliansGone,
            allZombiesGone,
            insufficientRescued,
            scorchedEarthFail,
            /// <summary>
            /// A successful evacuation.
            /// </summary>
            scorchedEarthSuccess,
            scorchedEarthVictory
        }

        /// <summary>
        /// Base edge-scroll speed per second, scaled in UpdateInput by the zoom distance.
        /// </summary>
        const float CAMERASCROLLSPEED = 900f;
        /// <summary>
        /// Width in pixels of the screen border where the mouse starts scrolling.
        /// </summary>
        const int CAMERAEDGE = 8;
        const float TIMESCALESTEP = 0.2f;

        public CityScapeState cityState = CityScapeState.planning;
        public World gameworld;
        public FilterWindow filterwindow;
        public GameMessageManager gamemessagemanager = new GameMessageManager();
        /// <summary>
        /// Set by EndMission and cleared by BuildMission; while set, the world, clock and control
        /// bar stop updating and input goes to the victory screen.
        /// </summary>
        public bool levelIsDone;
        public MissionType missiontype;

        GeoScape ownerGeoscape;
        Player player;
        int territoryIndex;
        int population;
        float outbreakLevel;
        /// <summary>
        /// Chosen once in the constructor and reused by every BuildMission, so a restart gets the
        /// same city layout.
        /// </summary>
        int citySeed;
        int peopleRescued;
        int scientistsRescued;
        int rescueThreshold;
        int maxPopulation;
        int maxScientists;
        /// <summary>
        /// Scaled game seconds spent in the action state, counted in UpdateWorld.
        /// </summary>
        float levelTimer;
        /// <summary>
        /// Used as the z translation of the 3D view and as the scroll factor -cameraDistance / 600.
        /// </summary>
        float cameraDistance;
        Vector2 cameraPosition;
        VictoryState victoryState;

        ControlBox controlbox;
        SpawnManager spawnManager;
        CityTimer cityTimer;
        AnimManager animManager;
        CityVictoryScreen cityVictoryScreen;
        /// <summary>
        /// Set by DoLog and handed to the after-action report.
        /// </summary>
        Medal missionMedal = Medal.NoMedal;

        public GeoScape OwnerGeoscape { get { return ownerGeoscape; } }
        public int PeopleRescued { get { return peopleRescued; } }
        public int ScientistsRescued { get { return scientistsRescued; } }
        public int RescueThreshold { get { return rescueThreshold; } }
        public float LevelTimer { get { return levelTimer; } }
        public int MaxPopulation { get { return maxPopulation; } }
        public int MaxScientists { get { return maxScientists; } }
        public int TerritoryIndex { get { return territoryIndex; } }
        public VictoryState victorystate { get { return victoryState; } }
        public ControlBox controlBox { get { return controlbox; } }
        public SpawnManager spawnmanager { get { return spawnManager; } }
        public CityTimer citytimer { get { return cityTimer; } }

        /// <summary>
        /// The mission in a territory of the given population and outbreak level.
        /// </summary>
        public CityScape(GeoScape geoscape, int territoryIndex, MissionType missionType, int population, float outbreakLevel)
        {
            ownerGeoscape = geoscape;
            player = geoscape.player1;
            this.territoryIndex = territoryIndex;
            this.population = population;
            this.outbreakLevel = outbreakLevel;
            missiontype = missionType;
            // The seed is drawn here rather than in BuildMission so RestartMap rebuilds the same
            // city.
            citySeed = Helpers.random.Next();
            transitionOnTime = 0.5f;
            transitionOffTime = 0.5f;
        }

        public override void Initialize()
        {
            base.Initialize();
            BuildMission(false);
        }

        /// <summary>
        /// Builds the city from its seed, its people, the waves, the clock and the bar; a restart
        /// runs it again and gets the same city, with the units where they stood at DONE.
        /// </summary>
        void BuildMission(bool restart)
        {
            // Each mission plays the next level track.
            Assets.screenManager.audiomanager.PlayLevelMusic();
            Assets.screenManager.audiomanager.LevelMusicIncrement();
            // These resets let a restart begin with the counters of a fresh mission.
            cityState = CityScapeState.planning;
            levelIsDone = false;
            peopleRescued = 0;
            scientistsRescued = 0;
            levelTimer = 0f;

            int width, height;
            CityGenerator.GenerateSize(population, out width, out height);
            gameworld = CityGenerator.GenerateCity(width, height, citySeed, player);
            gameworld.BuildingDestroyedEvent = (s, e) => controlbox.BuildingDestroyed(e.int01);
            animManager = new AnimManager();
            gameworld.blood = animManager;
            // AddPeople must run first because it sets maxPopulation, which caps the rescue goal
            // on the next line.
            AddPeople();

            // The goal never exceeds the population: a rescue amount of 50 in a city of 30 gives a
            // goal of 30.
            rescueThreshold = Math.Min(GetRescueAmount(), maxPopulation);
            spawnManager = new SpawnManager(outbreakLevel, gameworld, player);
            // The card's daytime is multiplied by each modifier that is set, so casual and
            // hardcore together apply both factors.
            float daytime = player.ActiveCard.DaytimeModifier;
            if (Helpers.GameFlag(CampaignModifier.casual, player.GameModifiers))
                daytime *= Constants.DAYTIME_MODIFIER_CASUAL;
            if (Helpers.GameFlag(CampaignModifier.hardcore, player.GameModifiers))
                daytime *= Constants.DAYTIME_MODIFIER_HARDCORE;
            cityTimer = new CityTimer(OnNightfall, daytime);
            gamemessagemanager = new GameMessageManager();
            filterwindow = new FilterWindow(player, null);

            controlbox = new ControlBox(this, ownerGeoscape);
            controlbox.SetModes(player.controlmodes);
            // Planning shows the fortification units; StartAction replaces them with the useable
            // ones.
            controlbox.GenerateButtons(ControlMode.ModeType.Fortification, missiontype, false);
            controlbox.AddDoneButton(OnDone);
            controlbox.SetupHeliEvent(OnLiftoff, OnScientistRescue);
            // A restart puts units back where SaveMercStates left them at DONE; a new mission
            // clears those saved states.
            if (restart)
                controlbox.RestoreMercStates();
            else
                controlbox.ClearMercStates();
            controlbox.Activate();
            cityVictoryScreen = new CityVictoryScreen(player);

            // The camera starts over the middle of the map, (width - 1) * TILESIZE / 2 along x and
            // the same along y.
            cameraPosition = new Vector2((width - 1) * Constants.TILESIZE / 2f, (height - 1) * Constants.TILESIZE / 2f);
            cameraDistance = Constants.CAM_CITYMAXCAMDIST;
            UpdateCameraZoom();
        }

        int GetRescueAmount()
        {
            // The level is rounded up: 2.3 gives case 3 and RESCUEAMOUNT_3, while 0 or anything
            // above 5 gives the default.
            switch ((int)Math.Ceiling(outbreakLevel))
            {
                case 1: return Constants.RESCUEAMOUNT_1;
                case 2: return Constants.RESCUEAMOUNT_2;
                case 3: return Constants.RESCUEAMOUNT_3;
                case 4: return Constants.RESCUEAMOUNT_4;
                case 5: return Constants.RESCUEAMOUNT_5;
                default: return Constants.RESCUEAMOUNT_DEFAULT;
            }
        }

        /// <summary>
        /// Civilians for the population and scientists for the outbreak level, on random roads.
        /// </summary>
        void AddPeople()
        {
            // A negative population is treated as 0.
            maxPopulation = Math.Max(0, population);
            // The level is truncated and held to the array's bounds, so 4.9 reads index 4.
            int level = Helpers.Clamp((int)outbreakLevel, 0, Constants.SCIENTISTAMOUNTS.Length - 1);
            maxScientists = player.MilestoneFlag(MilestoneTypes.VM_Research) ? Constants.SCIENTISTAMOUNTS[level] : 0;
            // With no roads nobody is placed, but maxPopulation and maxScientists keep the values
            // set above.
            if (gameworld.roadTiles.Length == 0)
                return;
            // The first maxPopulation people are civilians and the rest scientists: with 20
            // civilians and 3 scientists, indexes 20 to 22 become scientists.
            for (int i = 0; i < maxPopulation + maxScientists; i++)
            {
                // Roads are drawn at random, so several people may start on the same tile.
                Point road = gameworld.roadTiles[Helpers.RandInt(0, gameworld.roadTiles.Length)];
                Person person = new Person(road.X, road.Y);
                person.SetRandomOffset();
                if (i >= maxPopulation)
                {
                    person.personType = PersonType.scientist;
                    person.skinColor = Color.White;
                }
                gameworld.persons.Add(person);
            }
        }

        /// <summary>
        /// DONE: refused while a unit is unplaced; otherwise the bar lowers and the action starts.
        /// </summary>
        void OnDone(object sender, EventArgs e)
        {
            // Ignores clicks once the action has begun or the mission has ended.
            if (cityState != CityScapeState.planning || levelIsDone)
                return;
            // A null result means every unit is placed; otherwise it holds the names that are not.
            string[] unplaced = controlbox.ReadyForAction();
            if (unplaced != null)
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                ScreenManager.AddScreen(new Popup("NOT READY", "Place these units first:\n" + string.Join("\n", unplaced)));
                return;
            }
            // Saved before the bar lowers so RestartMap can bring these placements back.
            controlbox.SaveMercStates();
            // The action starts only from the callback, after the bar has finished lowering.
            controlbox.LowerControlbox(OnBarLowered, null);
        }

        void OnBarLowered(object sender, EventArgs e)
        {
            StartAction();
        }

        /// <summary>
        /// The action: useable units on the bar, the waves and the clock start.
        /// </summary>
        public void StartAction()
        {
            cityState = CityScapeState.action;
            controlbox.GenerateButtons(ControlMode.ModeType.Useable, missiontype, player.MilestoneFlag(MilestoneTypes.VM_Catbird));
            spawnManager.StartWaves(gameworld);
            cityTimer.Activate();
        }

        void OnLiftoff(object sender, GenericArgs e)
        {
            peopleRescued += e.int01;
        }

        void OnScientistRescue(object sender, GenericArgs e)
        {
            scientistsRescued += e.int01;
        }

        void OnNightfall(object sender, EventArgs e)
        {
            // Nightfall after the mission has already ended changes nothing.
            if (levelIsDone)
                return;
            // Scorched earth fails at nightfall whatever was rescued; other missions compare with
            // the goal, so 12 rescued against a goal of 10 succeeds.
            if (missiontype == MissionType.scorchedEarth)
                EndMission(VictoryState.scorchedEarthFail);
            else
                EndMission(peopleRescued >= rescueThreshold ? VictoryState.scorchedEarthSuccess : VictoryState.insufficientRescued);
        }

        /// <summary>
        /// Checks the other end: no zed left once the waves are done.
        /// </summary>
        public void CheckZombiesGone()
        {
            // The zed check runs only in the action state, after spawning has finished and before
            // the mission has ended.
            if (levelIsDone || cityState != CityScapeState.action || !spawnManager.IsDoneSpawning)
                return;
            if (gameworld.CountLiving(PersonType.zombie) > 0)
                return;
            EndMission(missiontype == MissionType.scorchedEarth ? VictoryState.scorchedEarthVictory : VictoryState.allZombiesGone);
        }

        /// <summary>
        /// Stops the mission and shows its result.
        /// </summary>
        public void EndMission(VictoryState state)
        {
            victoryState = state;
            // Set before the cleanup calls so any end check reached during them finds the mission
            // already over.
            levelIsDone = true;
            controlbox.DoVictoryCleanup();
            cityTimer.Deactivate();
            cityTimer.DoVictoryCleanup();
            spawnManager.Kill();
            cityVictoryScreen.Activate(peopleRescued, scientistsRescued, state, rescueThreshold, this);
        }

        public static string GetResultTitle(VictoryState state)
        {
            if (state == VictoryState.scorchedEarthSuccess)
                return "EVACUATION SUCCESS";
            if (state == VictoryState.allZombiesGone)
                return "ALL ZED DESTROYED";
            if (state == VictoryState.scorchedEarthVictory)
                return "CITY CLEANSED";
            if (state == VictoryState.scorchedEarthFail)
                return "NIGHTFALL: ZED REMAIN";
            return "NOT ENOUGH RESCUED";
        }

        /// <summary>
        /// Logs the mission's end in the campaign's log and its stats in the profile: a success
        /// on CONTINUE, a loss on CONCEDE.
        /// </summary>
        public void DoLog(bool success, float time, Medal medal)
        {
            missionMedal = medal;
            // Seconds become minutes and padded seconds: 135.4 logs as 2:15.
            TimeSpan t = TimeSpan.FromSeconds(time);
            // The result title comes from victoryState, which is set by EndMission.
            player.AddLog(string.Format("{0} {1}: {2}{3} in {4}. Rescued {5}, infected {6}, time {7}:{8:00}{9}.\n",
                Helpers.GetMonthName(ownerGeoscape.DateMonth).ToUpper(), ownerGeoscape.DateYear + Constants.START_YEAR,
                success ? string.Empty : "Conceded: ", GetResultTitle(victoryState), ownerGeoscape.Territories[territoryIndex].Name,
                peopleRescued, gameworld.InfectionCounter, (int)t.TotalMinutes, t.Seconds, success ? ", " + medal + " medal" : string.Empty));

            ProfileData profile = Constants.profileData;
            // Without a profile only the campaign log is written.
            if (profile == null)
                return;
            profile.stat_missions++;
            profile.stat_rescues += peopleRescued;
            profile.stat_scientists += scientistsRescued;
            // Medals are counted only on success, in the slot indexed by the medal's enum value.
            if (success)
                profile.stat_medals[(int)medal]++;
            StorageManager.SaveProfile(profile);
        }

        /// <summary>
        /// CONTINUE's last step: the after-action report, then back to the world map.
        /// </summary>
        public void OnClickAfteractionReport()
        {
            AfteractionReport report = new AfteractionReport(OnAfteractionReportDone, peopleRescued);
            report.SetMission(this, missionMedal);
            Assets.screenManager.AddScreen(report);
        }

        void OnAfteractionReportDone(object sender, GenericArgs e)
        {
            ReturnToGeoscape();
        }

        /// <summary>
        /// Back to the world map with the mission's rescued and its result.
        /// </summary>
        public void ReturnToGeoscape()
        {
            // The geoscape receives the rescued counts and result before this screen exits.
            ownerGeoscape.ReturnToGeoscape(peopleRescued, scientistsRescued, territoryIndex, victoryState);
            ExitScreen();
        }

        /// <summary>
        /// Plays the mission again from the same city, the units placed as they were at DONE.
        /// </summary>
        public void RestartMap()
        {
            // The particle manager belongs to the screen manager, so old particles would outlive
            // the rebuild without this.
            Assets.screenManager.particlemanager.Clear();
            if (cityTimer != null)
                cityTimer.DoVictoryCleanup();
            BuildMission(true);
        }

        void UpdateCameraZoom()
        {
            // Keeps the zoom inside the city camera's allowed range after every wheel step.
            cameraDistance = Helpers.Clamp(cameraDistance, Constants.CAM_CITYMAXCAMDIST, Constants.CAM_CITYMINCAMDIST);
        }

        /// <summary>
        /// Simulates one step with game time already scaled; the gates show from planning on, and
        /// nothing but their fading runs once the mission is done.
        /// </summary>
        public void UpdateWorld(float elapsedTime, float gameTime)
        {
            // The spawn manager updates in every state, including planning and after the end.
            spawnManager.Update(elapsedTime, gameTime, gameworld);
            if (cityState == CityScapeState.action && !levelIsDone)
            {
                levelTimer += gameTime;
                gameworld.Update(gameTime, player.GameModifiers);
                cityTimer.Update(gameTime);
                CheckZombiesGone();
            }
            // Once the mission is done the control bar no longer updates.
            if (!levelIsDone)
                controlbox.Update(elapsedTime, gameTime, gameworld, cityState);
        }

        public override void LostFocus()
        {
            controlbox.OnLostFocus();
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            // The world, the animations and the particles use the scaled time; the victory screen
            // and the game messages use real elapsed time.
            float gameTime = elapsedTime * player.TimeScale;
            UpdateWorld(elapsedTime, gameTime);
            cityVictoryScreen.Update(elapsedTime);
            animManager.Update(gameTime);
            gamemessagemanager.Update(elapsedTime);
            Assets.screenManager.particlemanager.Update(gameTime);
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            // Each wheel notch moves the camera by 100 before the zoom clamp.
            if (inputManager.MouseWheelUp)
                cameraDistance += 100;
            if (inputManager.MouseWheelDown)
                cameraDistance -= 100;
            UpdateCameraZoom();

            Point mouse = inputManager.MousePos;
            Vector2 scroll = new Vector2(0, 0);
            if (mouse.X <= CAMERAEDGE) scroll.X = -1;
            if (mouse.X >= Constants.optionsData.VideoWidth - CAMERAEDGE) scroll.X = 1;
            if (mouse.Y <= CAMERAEDGE) scroll.Y = -1;
            if (mouse.Y >= Constants.optionsData.VideoHeight - CAMERAEDGE) scroll.Y = 1;
            // The scroll step grows with distance: at a cameraDistance of -1200 the factor is 2,
            // giving 1800 units a second.
            Vector2 cam = cameraPosition + scroll * (CAMERASCROLLSPEED * elapsedTime * -cameraDistance / 600f);
            // The camera stays between 0 and the map's width and height in world units.
            cameraPosition = new Vector2(Helpers.Clamp(cam.X, 0, gameworld.Width * Constants.TILESIZE), Helpers.Clamp(cam.Y, 0, gameworld.Height * Constants.TILESIZE));

            // Each key press changes speed by 0.2 within the allowed time-scale range.
            if (inputManager.PressPlus)
                player.TimeScale = Helpers.Clamp(player.TimeScale + TIMESCALESTEP, Constants.TIMESCALE_MIN, Constants.TIMESCALE_MAX);
            if (inputManager.PressMinus)
                player.TimeScale = Helpers.Clamp(player.TimeScale - TIMESCALESTEP, Constants.TIMESCALE_MIN, Constants.TIMESCALE_MAX);

            // Once the mission is done, input goes only to the victory screen.
            if (!levelIsDone)
                controlbox.UpdateInput(elapsedTime, inputManager, gameworld, cityState);
            else
                cityVictoryScreen.UpdateInput(elapsedTime, inputManager);
        }

        public override void Draw(float elapsedTime)
        {
            DrawManager dm = Assets.screenManager.drawmanager;
            Color sky = cityTimer.GetSkyColor();
            dm.DrawFade(Color.Black);
            dm.Start3D();
            Gl.glTranslatef(-cameraPosition.X, -cameraPosition.Y, cameraDistance);
            Gl.glBegin(Gl.GL_QUADS);
            // The floor takes a sixth of each sky channel, so it darkens as the sky does.
            dm.DrawFloor(new Color((byte)(sky.R / 6), (byte)(sky.G / 6), (byte)(sky.B / 6)), 1);
            dm.DrawTable(gameworld.Width, gameworld.Height, Constants.TILESIZE, Sprites.blank, Sprites.blank);
            gameworld.Draw3D();
            animManager.Draw();
            for (int i = 0; i < gameworld.persons.Count; i++)
                gameworld.persons[i].Draw3D(elapsedTime);
            controlbox.Draw3D(cityState);
            Assets.screenManager.particlemanager.Draw();
            // The quad batch is closed before the lines are drawn in a batch of their own.
            Gl.glEnd();
            Gl.glLineWidth(2f);
            Gl.glBegin(Gl.GL_LINES);
            controlbox.DrawLines();
            Gl.glEnd();
            dm.Start2D();

            spawnManager.Draw(gameworld);
            gamemessagemanager.Draw();
            controlbox.Draw(elapsedTime);
            cityTimer.Draw();
            DrawStatus();
            filterwindow.Draw(cityState);
            // The unit cursor is hidden once the mission is over.
            if (!levelIsDone)
                controlbox.DrawMouseCursor(elapsedTime);
            cityVictoryScreen.Draw();
        }

        /// <summary>
        /// Rescued against the goal, zed and civilians left, and the game speed.
        /// </summary>
        void DrawStatus()
        {
            DrawManager dm = Assets.screenManager.drawmanager;
            // The civilian count includes scientists; a scorched-earth mission shows its goal
            // instead of the rescue count.
            string[] lines = new string[]
            {
                missiontype == MissionType.scorchedEarth ? "Destroy all Zed" : string.Format("Rescued {0} / {1}", peopleRescued, rescueThreshold),
                string.Format("Civilians {0}", gameworld.CountLiving(PersonType.civilian) + gameworld.CountLiving(PersonType.scientist)),
                string.Format("Zed {0}", gameworld.CountLiving(PersonType.zombie)),
                string.Format("Speed {0:0.0}x", player.TimeScale),
                cityState == CityScapeState.planning ? "PLANNING" : "ACTION",
            };
            // Lines are stacked 20 pixels apart from the top-left corner.
            for (int i = 0; i < lines.Length; i++)
                dm.DrawStringOutline(Assets.Fonts.din015, lines[i], new Vector2(10, 10 + i * 20), Color.White, Color.Black, 0f, TextAlign.leftTop, 0.6f);
        }
    }
}
