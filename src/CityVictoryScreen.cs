/*
 * Shows the end-of-mission summary over the city map and sends the player onward from it. Activate
 * takes the mission outcome and uses it to fill in the title, the medal, the stat lines, one of
 * two button layouts and the mercenary list, then switches the screen on. Each frame, Update fades
 * the screen in or out, and UpdateInput holds buttons and hotkeys back until a short delay has
 * passed. Draw paints everything, sliding panels into place as the fade progresses. On a win, a
 * mercenary click, a right press or CONTINUE first commits mission counts once, then either offers
 * upgrades or plays the VictoryTrack, logs the result and returns to the geoscape; on a loss the
 * player restarts or concedes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    class CityVictoryScreen
    {

        /// <summary>
        /// dormant ignores input and fades out, active fades in, and hidden fades out while the
        /// left mouse is held, going back to active when it is released.
        /// </summary>
        enum CityVictoryState
        {
            dormant, active, hidden
        }

        const int PANELWIDTH = 360;
        const int MERCBUTTONWIDTH = 448;
        const int MERCBUTTONHEIGHT = 96;
        const int MERCBUTTONGAP = 8;
        const float FADEINTIME = 0.3f;
        const float FADEOUTTIME = 0.2f;
        const float CONTINUEDELAY = 2.2f;
        /// <summary>
        /// Becomes true the first time CommitMercUpgrades runs and nothing here sets it back, so
        /// after that the F9 restart stays disabled.
        /// </summary>
        public bool HasClickedUpgrade { get { return hasClickedUpgrade; } }        
        float levelCompletionTime = 0;
        int peopleRescued = 0;
        int scientistsRescued = 0;
        Color maintextColor;
        string mainText;
        string subText;
        int rescueThreshold;
        /// <summary>
        /// Fade progress that Update keeps clamped. Draw skips everything at 0, shows the
        /// scorchedEarthFail photo only at 1, and computes every slide-in offset from it.
        /// </summary>
        float transition = 0;
        float mouseLeftHoldTimer = 0;
        /// <summary>
        /// Starts dormant, so a newly constructed screen shows nothing and takes no input until
        /// Activate runs.
        /// </summary>
        CityVictoryState cityVictoryState = CityVictoryState.dormant;
        CityScape.VictoryState victorystate = CityScape.VictoryState.insufficientRescued;
        CityScape cityScape;
        MenuButton[] menuButtons;
        MercButton[] mercButtons;
        Player ownerPlayer;
        bool hasClickedUpgrade = false;
        Medal medalAwarded = Medal.NoMedal;
        /// <summary>
        /// Runs from 0 to 1 over CONTINUEDELAY seconds. Menu buttons, their hotkeys and the tip box
        /// are only live and drawn once it reaches 1. CreateRestartButton sets it straight to 1.
        /// </summary>
        float continueButtonDelay = 0;
        StatLine[] statLines;
        TipSystem tipSystem;
        /// <summary>
        /// Rewritten by DrawStatsPanel every frame and read by the Draw*Line callbacks, so the
        /// contents of each stat line move together with the sliding panel.
        /// </summary>
        Vector2 panelOffset = new Vector2(0, 0);
        

        public CityVictoryScreen(Player player)
        { 
            ownerPlayer = player;
            tipSystem = new TipSystem();            
        }


        /// <summary>
        /// Any state other than active fades out, so Hide and a long mouse hold both fade the
        /// screen at the FADEOUTTIME rate, while active fades in at the FADEINTIME rate.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (cityVictoryState == CityVictoryState.active)            
            {                
                transition = Helpers.Clamp(transition + Helpers.GetDelta(elapsedTime, FADEINTIME));
            }
            else
            {
                transition = Helpers.Clamp(transition - Helpers.GetDelta(elapsedTime, FADEOUTTIME));
            }                
        }


        /// <summary>
        /// Asks each merc button whether it shows an upgrade. A null or empty list counts as no
        /// upgrade. Its only use here is deciding on the trumpet cue when the delay completes.
        /// </summary>
        bool isUpgradeAvailable()
        {
            if (mercButtons == null || mercButtons.Length == 0)
                return false;
            for (int i = 0; i < mercButtons.Length; i++)
            {
                if (mercButtons[i].IsUpgradeAvailable)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the controlmodes index of the first listed mercenary whose player data still has
        /// upgrade points, or -1. It reads the player's points rather than the button, so points
        /// already spent in the upgrade screen are no longer counted.
        /// </summary>
        int UpgradeIndexAvailable()
        {
            if (mercButtons == null || mercButtons.Length == 0)
                return -1;
            for (int i = 0; i < mercButtons.Length; i++)
            {
                int index = mercButtons[i].AssociatedControlIndex;
                if (ownerPlayer.controlmodes[index].AvailableUpgradePoints > 0)
                {
                    return index;
                }                
            }
            return -1;
        }


        /// <summary>
        /// Per-frame input handling, skipped entirely while dormant. The hidden state still gets
        /// here, which is what lets releasing the mouse bring the screen back.
        /// </summary>
        public void UpdateInput(float elapsedTime, InputManager inputManager)
        {            
            if (cityVictoryState == CityVictoryState.dormant)
                return;
            // This check runs before the delay is advanced below, so on the frame the delay first
            // reaches 1 the menu buttons respond but the tip box only starts on the next frame.
            if (continueButtonDelay >= 1f)
                tipSystem.UpdateInput(elapsedTime, inputManager);
            if (continueButtonDelay < 1f)
            {
                continueButtonDelay = Helpers.Transition(elapsedTime, continueButtonDelay, CONTINUEDELAY);
                // The trumpet plays once, on the frame the delay crosses 1, and only if some
                // mercenary has an upgrade to spend.
                if (continueButtonDelay >= 1f && isUpgradeAvailable())
                    Assets.screenManager.audiomanager.PlaySound("trumpet");
            }

            if (continueButtonDelay >= 1f)
            {
                // Menu buttons ignore input until the delay is done, so an early click cannot
                // press CONTINUE, RESTART or CONCEDE.
                for (int i = 0; i < menuButtons.Length; i++)
                {                    
                    menuButtons[i].UpdateInput(elapsedTime, inputManager);
                }
            }

            // Merc buttons take input from the first active frame, without waiting for the delay.
            if (mercButtons != null)
            {
                for (int i = 0; i < mercButtons.Length; i++)
                {
                    mercButtons[i].UpdateInput(elapsedTime, inputManager);
                }
            }

            if (inputManager.MouseLeftHeld)
            {
                mouseLeftHoldTimer += elapsedTime;
                // The hold must last over 0.25 seconds, so a quick click never hides the screen.
                // At 60 frames per second that means at least 16 frames of holding.
                if (mouseLeftHoldTimer > 0.25f && cityVictoryState == CityVictoryState.active)
                {
                    cityVictoryState = CityVictoryState.hidden;
                }
            }
            else
            {
                // Release only restores active from hidden, so a dormant screen stays dormant.
                if (cityVictoryState == CityVictoryState.hidden)
                    cityVictoryState = CityVictoryState.active;
            }

            // The timer goes back to zero on release so that each hold is timed from its own
            // start.
            if (!inputManager.MouseLeftHeld && mouseLeftHoldTimer > 0)
            {
                mouseLeftHoldTimer = 0;
            }

            if (inputManager.PressRight && continueButtonDelay >= 1f &&
                victorystate != CityScape.VictoryState.insufficientRescued && victorystate != CityScape.VictoryState.scorchedEarthFail)
            {
                // Once the CONTINUE button shows, a right press runs the same path, including the
                // upgrade check. The failure layout has no CONTINUE.
                OnClickContinue(null, null);
            }                

            // F9 is the RESTART button's key: it asks first, and permadeath refuses it. It is
            // gone with the button once upgrades are committed.
            if (inputManager.PressF9 && continueButtonDelay >= 1f && !hasClickedUpgrade)
                OnClickRetry(null, null);

        }


        /// <summary>
        /// Must be called before the screen shows anything. The medal is first set from the rescue
        /// count, and the assault branch below then overrides it by time. Text, buttons, merc
        /// buttons and stat lines are all rebuilt on each call.
        /// </summary>
        public void Activate(int pplRescued, int sciRescued, CityScape.VictoryState victoryState, int threshold, CityScape city)
        {            
            // Resets the cursor of every player slot to the normal one while the summary is up.
            for (int i = 0; i < Constants.MAXPLAYERS; i++)
            {
                Assets.screenManager.ChangeCursor(ScreenManager.MouseCursor.normal, i);   
            }

            levelCompletionTime = city.LevelTimer;
            rescueThreshold = threshold;
            cityScape = city;
            victorystate = victoryState;
            peopleRescued = pplRescued;
            scientistsRescued = sciRescued;
            // Rescue medal example: with a goal of 20, reaching 20 + GOLDMEDALTHRESHOLD gives gold
            // and 20 + SILVERMEDALTHRESHOLD gives silver. Anything lower gives bronze, even a
            // failing count; the failure outcomes simply leave the medal line out of the panel.
            if (peopleRescued >= rescueThreshold + Constants.GOLDMEDALTHRESHOLD)
            {
                medalAwarded = Medal.Gold;
            }
            else if (peopleRescued >= rescueThreshold + Constants.SILVERMEDALTHRESHOLD)
            {
                medalAwarded = Medal.Silver;
            }
            else
            {
                medalAwarded = Medal.Bronze;
            }
            // Each branch sets the title, the subtitle and the button layout. CreateContinueButton
            // and CreateRestartButton also place the tip box and choose the handlers the buttons
            // call.
            if (victoryState == CityScape.VictoryState.scorchedEarthSuccess)
            {
                mainText = "EVACUATION SUCCESS";
                if (peopleRescued <= 0)
                {
                    subText = "Oh the humanity!";
                }
                else
                {
                    subText = "Situation is pristine.";                    
                }
                CreateContinueButton();
            }
            else if (victoryState == CityScape.VictoryState.allZombiesGone)
            {
                mainText = "ALL ZED DESTROYED";
                subText = "Now is the time to plunge into glory.";
                Assets.screenManager.audiomanager.PlaySound("cheering");
                CreateContinueButton();
            }
            else if (victoryState == CityScape.VictoryState.scorchedEarthFail)
            {   
                mainText = "ZED PREVAILS";
                subText = "You need to destroy all Zed before nightfall.";
                CreateRestartButton();
                // The tip box is activated a second time here, with its own rectangle, after
                // CreateRestartButton has already activated it. This applies to this outcome only.
                int width = Constants.optionsData.VideoWidth;
                int height = Constants.optionsData.VideoHeight;
                tipSystem.Activate(width / 2 - 192, height / 2 + 100, 385, 120, Cardinal.south);
            }
            else if (victorystate == CityScape.VictoryState.insufficientRescued)
            {
                // need is the shortfall: a goal of 25 with 22 rescued gives 3 and the plural text.
                // A need of 1 or less takes the singular wording.
                int need = threshold - pplRescued;
                mainText = "ZED PREVAILS";
                if (need > 1)                
                    subText = string.Format("You needed to rescue {0} more civilians", need);
                else
                    subText = string.Format("You needed to rescue just {0} more civilian!", need);
                CreateRestartButton();
            }
            else
            {
                // Every remaining outcome, including scorchedEarthVictory, ends up here, and its
                // medal is rated by completion time instead. At or under ASSAULTGOLDTIME it earns
                // gold, at or under ASSAULTSILVERTIME silver, and bronze otherwise.
                mainText = "ASSAULT SUCCESSFUL";
                subText = "Zed's dead.";
                Assets.screenManager.audiomanager.PlaySound("cheering");
                if (levelCompletionTime <= Constants.ASSAULTGOLDTIME)
                {
                    medalAwarded = Medal.Gold;
                }
                else if (levelCompletionTime <= Constants.ASSAULTSILVERTIME)
                {
                    medalAwarded = Medal.Silver;
                }
                else
                {
                    medalAwarded = Medal.Bronze;
                }                 
                CreateContinueButton();
            }

            // victorystate was copied from victoryState above, so both names hold the same value
            // here. Only these three outcomes list mercenaries. The others get an empty array,
            // which leaves nothing to click, draw or commit, and they get a red title.
            if (victoryState == CityScape.VictoryState.scorchedEarthSuccess ||
                victorystate == CityScape.VictoryState.allZombiesGone ||
                victorystate == CityScape.VictoryState.scorchedEarthVictory)
            {
                maintextColor = Constants.UICOLOR;
                mercButtons = GenerateMercButtons();
            }
            else
            {
                maintextColor = new Color(240, 80, 80);
                mercButtons = new MercButton[0];
            }

            // Stat lines are built last because they read the final medal and outcome.
            GenerateStatLines();
            // Switching to active last lets the next Update begin the fade-in.
            cityVictoryState = CityVictoryState.active;
        }

        private bool MissionSuccessful(CityScape.VictoryState victoryState)
        {
            if (victorystate == CityScape.VictoryState.scorchedEarthSuccess ||
                victoryState == CityScape.VictoryState.allZombiesGone ||                
                victoryState == CityScape.VictoryState.scorchedEarthVictory)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Builds the panel lines from top to bottom, moving linePosition down by a fixed step
        /// before each line. Every StatLine carries one of the Draw*Line callbacks below, which
        /// draws its graphic.
        /// </summary>
        private void GenerateStatLines()
        {
            Point linePosition = new Point((int)Helpers.GetScreenCenter().X - 195, (int)Helpers.GetScreenCenter().Y - 170);
            List<StatLine> stats = new List<StatLine>();            
            
            //TIME SPENT
            TimeSpan t = TimeSpan.FromSeconds(levelCompletionTime);
            // Converts seconds into m:ss text through a DateTime built from the ticks, so 125
            // seconds reads 2:05.
            DateTime dateTime = new DateTime(t.Ticks);
            string timeText = dateTime.ToString("m:ss");
            StatLine level_time = new StatLine(linePosition.X, linePosition.Y,
                "Mission time", new string[] { "Total time spent", "in planning and", "evacuation phases." }, DrawGenericLine, timeText, 0, new Color(224, 224, 224));
            stats.Add(level_time);

            // scorchedEarthVictory gets its own fixed list: VP reward, scientist reward and a
            // time-based medal. It returns before any of the rescue lines are added.
            if (victorystate == CityScape.VictoryState.scorchedEarthVictory)
            {
                linePosition.Y += 100;
                StatLine svp = new StatLine(linePosition.X, linePosition.Y,
                "Victory points", 
                new string[] { "Victory points", "rewarded." }, 
                DrawCivRescueLine, string.Empty, Constants.GAME_ASSAULT_VP_REWARD, Constants.UICOLOR);
                stats.Add(svp);
                linePosition.Y += 50;
                StatLine ssi = new StatLine(linePosition.X, linePosition.Y,
                "Scientists", new string[] { "You scrounged up", string.Format("{0} able scientists.", Constants.GAME_ASSAULTSCIENTISTREWARD) }, 
                DrawSciRescueLine, string.Empty, Constants.GAME_ASSAULTSCIENTISTREWARD, Helpers.Lerp(Constants.RESEARCHCOLOR, Color.White, 0.2f));
                stats.Add(ssi);
                linePosition.Y += 95;
                StatLine smedal = new StatLine(linePosition.X, linePosition.Y,
                "Medal rating", new string[] { string.Format("Gold: Less than {0} sec", Constants.ASSAULTGOLDTIME),
                string.Format("Silver: Less than {0} sec", Constants.ASSAULTSILVERTIME),
                string.Format("Bronze: More than {0} sec", Constants.ASSAULTSILVERTIME) }, DrawMedalLine, string.Empty, (int)medalAwarded, Color.White);
                stats.Add(smedal);
                statLines = stats.ToArray();
                return;
            }
            //THRESHOLD
            linePosition.Y += 50;
            StatLine threshold = new StatLine(linePosition.X, linePosition.Y,
                "Rescue goal", new string[] { "Minimum amount of civilian", "rescues needed to complete", "mission."},
                DrawCivRescueLine, string.Empty, rescueThreshold, Constants.UICOLOR);
            stats.Add(threshold);

            //RESCUED
            float outbreakMod = GetOutbreakModifier();
            // The final score is rescued civilians times the modifier, truncated: 30 rescued at
            // 1.25x gives 37 points. OnClickContinue computes the same product for the
            // VictoryTrack.
            int finalScore = (int)(peopleRescued * outbreakMod);
            linePosition.Y += 50;
            StatLine rescued = new StatLine(linePosition.X, linePosition.Y, 
                "You rescued", new string[] { string.Format("You rescued {0} out of {1}", peopleRescued, cityScape.MaxPopulation),
                    "civilians.", "", "Multiply with this mission's", string.Format("Difficulty Modifier ({0}x)", Math.Round(outbreakMod, 2)),
                    "to get your final score:", string.Format("{0} x {1}x = {2} pts.", peopleRescued, Math.Round(outbreakMod, 2), finalScore)}, DrawCivRescueLine, string.Empty, peopleRescued, Constants.UICOLOR);
            rescued.secondLabel = string.Format("{0}x Difficulty Modifier: {1} pts.", Math.Round(outbreakMod, 2), finalScore);
            stats.Add(rescued);
           

            //SCIENTISTS RESCUED
            linePosition.Y += 75;
            StatLine sciRescued = new StatLine(linePosition.X, linePosition.Y,
                "Scientists rescued", new string[] { "You rescued " + scientistsRescued + " out", "of " + cityScape.MaxScientists + " scientists." },
                DrawSciRescueLine, string.Empty, scientistsRescued, Helpers.Lerp(Constants.RESEARCHCOLOR, Color.White, 0.2f));
            // The scientists line is only listed once the VM_Research milestone is set.
            // linePosition has already moved for it, so when it is skipped the infections line
            // keeps its place and a gap is left.
            if (ownerPlayer.MilestoneFlag(MilestoneTypes.VM_Research))
                stats.Add(sciRescued);


            //INFECTIONS
            int infectionCount = cityScape.gameworld.InfectionCounter;
            linePosition.Y += 50;
            StatLine infections = new StatLine(linePosition.X, linePosition.Y,
                "Zed infections", new string[] { "Civilians infected", "by Zed." }, DrawGenericLine, infectionCount.ToString(), 0, Helpers.Lerp(Constants.ZOMBIECOLOR, Color.White, 0.2f));

            stats.Add(infections);

            //MEDAL
            linePosition.Y += 55;
            StatLine medal = new StatLine(linePosition.X, linePosition.Y,
                "Medal rating", new string[] {string.Format("Gold: {0}+ rescues", (rescueThreshold + Constants.GOLDMEDALTHRESHOLD)),
                string.Format("Silver: {0}+ rescues", (rescueThreshold + Constants.SILVERMEDALTHRESHOLD)),
                string.Format("Bronze: {0}+ rescues", (rescueThreshold))}, DrawMedalLine, string.Empty, (int)medalAwarded, Color.White);
            // The medal line is left out for both failure outcomes, where the bronze set in
            // Activate has no meaning.
            if (victorystate != CityScape.VictoryState.scorchedEarthFail && victorystate != CityScape.VictoryState.insufficientRescued)
                stats.Add(medal);

            statLines = stats.ToArray();
        }


        /// <summary>
        /// The difficulty modifier is the territory's ZombieLevel times GAME_OUTBREAK_POINTMOD. At
        /// level 1 or lower it is capped at 1, so a mild outbreak never raises the score; above
        /// level 1 there is no cap. For example, a product of 1.3 at level 1 becomes 1.
        /// </summary>
        private float GetOutbreakModifier()
        {
            float mod = cityScape.OwnerGeoscape.Territories[cityScape.TerritoryIndex].ZombieLevel * Constants.GAME_OUTBREAK_POINTMOD;
            if (cityScape.OwnerGeoscape.Territories[cityScape.TerritoryIndex].ZombieLevel <= 1)
                mod = Math.Min(1f, mod);            
            return mod;
        }


        /// <summary>
        /// Makes one button per controlmode that is available and whose missionfilters match this
        /// mission type. Buttons stack downward from 230 right of and 180 above screen center, 104
        /// pixels apart (96 high plus an 8 pixel gap). Each keeps its controlmodes index i, so the
        /// indexes can skip numbers.
        /// </summary>
        private MercButton[] GenerateMercButtons()
        {   
            int buttonX = Constants.optionsData.VideoWidth / 2;
            int buttonY = Constants.optionsData.VideoHeight / 2;
            buttonY -= 180;
            buttonX += 230;            
            int count = 0;
            List<MercButton> merclist = new List<MercButton>();
            for (int i = 0; i < ownerPlayer.controlmodes.Length; i++)
            {
                if (ownerPlayer.controlmodes[i].IsAvailable && Helpers.MissionCompare(ownerPlayer.controlmodes[i].missionfilters, cityScape.missiontype))
                {
                    MercButton newButton = new MercButton(buttonX, buttonY + (count * (MERCBUTTONHEIGHT + MERCBUTTONGAP)), 
                        MERCBUTTONWIDTH, MERCBUTTONHEIGHT,
                        OnClickMerc);
                    newButton.SetMercData(i, ownerPlayer.controlmodes, ownerPlayer);
                    merclist.Add(newButton);
                    count += 1;
                }
            }
            return merclist.ToArray();
        }

        /// <summary>
        /// Opens the upgrade screen for the clicked mercenary. The click is ignored while any menu
        /// button is hovered, so a press meant for an overlapping menu button does not also fire
        /// here. Senders that are not a MercButton are ignored too.
        /// </summary>
        private void OnClickMerc(object sender, EventArgs e)
        {
            if (menuButtons != null) //check our other buttons if they're hovering
            {
                foreach (MenuButton b in menuButtons)
                {
                    if (b.IsHovering)
                        return;
                }
            }
            if (sender.GetType() != typeof(MercButton))
                return;
            // Committing before the UpgradeScreen opens means mission counts advance once only,
            // however many merc buttons the player opens.
            CommitMercUpgrades();            
            int modeIndex = ((MercButton)sender).AssociatedControlIndex;
            Assets.screenManager.AddScreen(new UpgradeScreen(ownerPlayer, modeIndex));
        }

        /// <summary>
        /// Runs once: the first call, whether from a merc click, CONTINUE or a right press, does
        /// the work, and any later call returns immediately.
        /// </summary>
        private void CommitMercUpgrades()
        {
            if (hasClickedUpgrade)
                return;
            hasClickedUpgrade = true;
            // Index 1 is RESTART in the continue layout and CONCEDE in the restart layout. Any
            // exception here, such as with menuButtons still null, is swallowed so the commit
            // continues.
            try //fade concede button
            {
                if(menuButtons.Length > 1)
                    menuButtons[1].active = false;
            }
            catch
            {

            }

            if (mercButtons != null)
            {
                for (int i = 0; i < mercButtons.Length; i++)
                {
                    mercButtons[i].AdvanceMissionCount(ownerPlayer.controlmodes);
                    // Every listed mercenary is marked as clicked at the same time, not only the
                    // one that was clicked.
                    mercButtons[i].hasClickedMercButton = true; //when the button has been clicked once, it disables it   
                }
            }
        } 


        /// <summary>
        /// Winning layout: CONTINUE on the right, RESTART on the left, with the tip box above the
        /// left side. The button row is kept at least 25 pixels above the bottom: at 720 high, 360
        /// + 325 = 685 stays, but at 600 high, 625 becomes 575.
        /// </summary>
        void CreateContinueButton()
        {
            int width = Constants.optionsData.VideoWidth;
            int height = Constants.optionsData.VideoHeight;
            tipSystem.Activate(width / 2 - 390, height / 2 + 198, 363, 90, Cardinal.south);            
            int cy = height / 2 + 325;
            cy = Math.Min(Constants.optionsData.VideoHeight - 25, cy);           
            MenuButton ok = new MenuButton(width / 2 + 225, cy, 460, 50, OnClickContinue);
            ok.name = "CONTINUE";
            MenuButton retry = new MenuButton(width / 2 - 306, cy, 170, 50, OnClickRetry);
            retry.name = "RESTART";
            retry.SetTooltip(new string[] { "Think you can do better? Restart", "the mission and find out. [F9]" });            
            menuButtons = new MenuButton[] { ok, retry };
        }


        /// <summary>
        /// Failure layout: the wide button calls OnClickRestart directly with no confirmation,
        /// while F9 goes through OnClickRetry's yes/no popup. Defeat music starts here, and the
        /// delay is set to 1 so the buttons appear at once and the trumpet check never fires.
        /// </summary>
        void CreateRestartButton()
        {
            Assets.screenManager.audiomanager.PlayMusic(MusicTypes.defeat);
            int width = Constants.optionsData.VideoWidth;
            int height = Constants.optionsData.VideoHeight;
            tipSystem.Activate(width / 2, height / 2 - 100, 385, 120, Cardinal.east);
            int cy = height / 2 + 300;
            cy = Math.Min(cy, Constants.optionsData.VideoHeight - 25);
            MenuButton retry = new MenuButton(width / 2 + 90, cy, 600, 50, OnClickRestart);
            retry.name = "CLICK HERE TO TRY AGAIN";
            retry.SetTooltip(new string[] { "Restart the mission [F9]" });            
            MenuButton concede = new MenuButton(width / 2 - 310, cy, 160, 50, OnClickConcede);
            concede.name = "CONCEDE";
            concede.SetTooltip(new string[] { "Abandon this city and", "proceed to next month." });
        
            menuButtons = new MenuButton[] {retry, concede};
            continueButtonDelay = 1f;
        }

        /// <summary>
        /// Under permadeath this shows an explanation popup and stops. Otherwise it shows a yes/no
        /// confirmation whose accept handler is OnClickRestart, which checks permadeath again.
        /// </summary>
        private void OnClickRetry(object sender, EventArgs e)
        {
            if (Helpers.GameFlag(CampaignModifier.permadeath, ownerPlayer.GameModifiers))
            {
                Assets.screenManager.audiomanager.PlaySound("chime");
                Popup perma = new Popup(Resources.permatitle, Resources.permatext);
                Assets.screenManager.AddScreen(perma);
                return;
            }
            Assets.screenManager.audiomanager.PlaySound("klaxonshort");
            YesNoPopup restartPopup = new YesNoPopup("RESTART MISSION", "Warning! This will restart the current mission. Are you sure you want to do this?", null, OnClickRestart);
            Assets.screenManager.AddScreen(restartPopup);
        }



        /// <summary>
        /// Runs when the upgrades popup closes and opens the upgrade screen on the first mode with
        /// points. If none is found, or the index is out of range, it falls back to index 0.
        /// </summary>
        private void OnDoneUpgradePopup(object sender, EventArgs e)
        {
            int modeIndex = UpgradeIndexAvailable();
            if (modeIndex < 0 || modeIndex > ownerPlayer.controlmodes.Length - 1)
                modeIndex = 0;
            Assets.screenManager.AddScreen(new UpgradeScreen(ownerPlayer, modeIndex));
        }

        /// <summary>
        /// Continue path. While any listed mercenary still has points, this shows the upgrade popup
        /// and stops, so the player has to continue again after spending them. Only when no points
        /// remain does it play the VictoryTrack and log a win.
        /// </summary>
        private void OnClickContinue(object sender, EventArgs e)
        {
            CommitMercUpgrades();
            if (UpgradeIndexAvailable() >= 0)
            {
                Assets.screenManager.audiomanager.PlaySound("trumpet");
                Popup upgradePopup = new Popup("UPGRADES AVAILABLE!", "Select upgrades for your mercenaries.");
                upgradePopup.doneEvent += OnDoneUpgradePopup;
                Assets.screenManager.AddScreen(upgradePopup);
                return;
            }
                
            int infectionCount = cityScape.gameworld.InfectionCounter;
            Vector2[] vicpositions;
            int[] vicvalues;
            int[] vicSentiments;
  
            // VictoryTrack gets matching arrays of screen positions, values and sentiments, one
            // entry per number shown. An assault passes the VP reward alone; every other outcome
            // passes the score, with sentiment 0, and the infection count, with sentiment 1.
            if (victorystate == CityScape.VictoryState.scorchedEarthVictory)
            {
                vicpositions = new Vector2[] { Helpers.GetScreenCenter() + new Vector2(-70, -78)};
                vicvalues = new int[] { Constants.GAME_ASSAULT_VP_REWARD };
                vicSentiments = new int[] { 0 };
            }
            else
            {
                vicpositions = new Vector2[] { Helpers.GetScreenCenter() + new Vector2(-70, -78), 
                    Helpers.GetScreenCenter() + new Vector2(-70, 47)};
                vicvalues = new int[] { (int)(peopleRescued * GetOutbreakModifier()), infectionCount };
                vicSentiments = new int[] { 0, 1};
            }
            

            Assets.screenManager.AddScreen(new VictoryTrack(OnVictoryTrackDone, ownerPlayer, vicpositions, vicvalues,vicSentiments));            
            // The win is logged as soon as the VictoryTrack screen is added, not when it finishes.
            cityScape.DoLog(true, levelCompletionTime, medalAwarded);
        }

        /// <summary>
        /// allZombiesGone and scorchedEarthVictory show the territory-captured popup first and
        /// return to the geoscape when it closes; scorchedEarthSuccess returns straight away.
        /// </summary>
        private void OnVictoryTrackDone(object sender, EventArgs e)
        {
            if (victorystate == CityScape.VictoryState.allZombiesGone ||
                victorystate == CityScape.VictoryState.scorchedEarthVictory)
            {
                Assets.screenManager.audiomanager.PlaySound("cheering");

                string vicText = string.Format("Because you destroyed all Zed before nightfall, you've CAPTURED this territory.\n\nCaptured territories give you {0} victory points every month.", Constants.HUMAN_TERRITORYSCORE);
                ImagePopup terriVictory = new ImagePopup("TERRITORY CAPTURED!", vicText);
                terriVictory.doneEvent += OnVictoryReturnToGeoscape;
                terriVictory.SetImage(Sprites.flagvictory);                
                Assets.screenManager.AddScreen(terriVictory);
                return;
            }
            OnVictoryReturnToGeoscape(null, null);            
        }

        private void OnVictoryReturnToGeoscape(object sender, EventArgs e)
        {
            cityScape.OnClickAfteractionReport();
        }


        /// <summary>
        /// Makes the screen dormant first, then logs the mission as a loss and leaves for the
        /// geoscape.
        /// </summary>
        private void OnClickConcede(object sender, EventArgs e)
        {            
            cityVictoryState = CityVictoryState.dormant;
            cityScape.DoLog(false, levelCompletionTime, medalAwarded);
            cityScape.ReturnToGeoscape();
        }

        private void OnClickRestart(object sender, EventArgs e)
        {
            if (Helpers.GameFlag(CampaignModifier.permadeath, ownerPlayer.GameModifiers))
            {
                Assets.screenManager.audiomanager.PlaySound("chime");
                Popup perma = new Popup(Resources.permatitle, Resources.permatext);
                Assets.screenManager.AddScreen(perma);
                return;
            }
            Assets.screenManager.audiomanager.PlaySound("clickselect");
            cityScape.RestartMap();
        }

        /// <summary>
        /// Going dormant stops input at once, and Update then fades the screen out.
        /// </summary>
        public void Hide()
        {
            cityVictoryState = CityVictoryState.dormant;
        }

        /// <summary>
        /// Draw order: the darkening fade, the title, then either the failure photo layout or the
        /// merc buttons, tip and bottom buttons, with the stats panel drawn last on top.
        /// </summary>
        public void Draw()
        {
            if (transition <= 0f)
                return;
            
            Color screenfade = Helpers.fadeColor(new Color(0, 0, 0, 224), transition);
            Assets.screenManager.drawmanager.DrawFade(screenfade);
            Vector2 textPos = Helpers.GetScreenCenter() + new Vector2(0, -320);            
            DrawTitle(textPos);
            textPos.Y += 50;
            textPos.X -= 70;

            // Only scorchedEarthFail uses the photo layout. insufficientRescued falls through to
            // the normal layout, with an empty merc list and the stats panel.
            if (victorystate == CityScape.VictoryState.scorchedEarthFail)
            {
                if (transition >= 1)
                {
                    int width = Constants.optionsData.VideoWidth;
                    int height = Constants.optionsData.VideoHeight;
                    Assets.screenManager.drawmanager.DrawPhoto(new Vector2(width / 2 - 280, height / 2 - 215), Sprites.Photos.zed);
                }
                            
                if (continueButtonDelay >= 1f)
                    tipSystem.Draw(transition);
                DrawBottomButtons();                
                return;
            }


            if (mercButtons != null && mercButtons.Length > 0) //characters
            {
                // Takes the first button's PositionX minus half its Width. The slide starts from
                // the distance between that x and the screen's right edge and ends at 0, so all
                // the buttons move together.
                int totalWidth = mercButtons[0].PositionX - mercButtons[0].Width / 2;                
                float xOffset = Helpers.PopLerp(Constants.optionsData.VideoWidth - totalWidth, -30, 0, transition);
                for (int i = 0; i < mercButtons.Length; i++)
                {
                    mercButtons[i].DrawMerc(new Vector2(xOffset, 0), ownerPlayer.controlmodes);
                }
            }
            
            if (continueButtonDelay >= 1f)
                tipSystem.Draw(transition);

            //panel
            DrawBottomButtons();
            DrawStatsPanel(textPos);                                    
        }


        /// <summary>
        /// All buttons are drawn in one pass and all tooltips in a second, so no tooltip is covered
        /// by a button drawn after it.
        /// </summary>
        private void DrawBottomButtons()
        {
            //continue, restart, concede buttons
            if (continueButtonDelay >= 1f)
            {                
                Vector2 offset = new Vector2(0, 0);
                offset.Y += Helpers.PopLerp(100, -30, 0f, transition);
                for (int i = 0; i < menuButtons.Length; i++)
                {
                    menuButtons[i].Draw(offset, 1f);
                }
                for (int i = 0; i < menuButtons.Length; i++)
                {
                    menuButtons[i].DrawTooltip();
                }
            }
        }

        private void DrawTitle(Vector2 textPos)
        {
            Color overlayFade = Helpers.fadeColor(Color.Black, transition);
            Color trueshadow = Helpers.fadeColor(new Color(0, 0, 0, 128), transition);
            Color whiteish = Helpers.fadeColor(Color.White, transition);
            Color dmaintextcolor = Helpers.fadeColor(maintextColor, transition);
            textPos.Y += Helpers.PopLerp(-200, 30, 0f, transition);

            Assets.screenManager.drawmanager.Draw(Sprites.menu.glowRectangle, textPos + new Vector2(0, 30), trueshadow, 0, 6f);

            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.fette054, mainText, textPos + new Vector2(3, 3), overlayFade, 0, TextAlign.CenterCenter, 1.8f);
            Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.fette054, mainText, textPos, dmaintextcolor, trueshadow, 0, TextAlign.CenterCenter, 1.8f);
            
            textPos.Y += 50;
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.dustismoi036, subText, textPos + new Vector2(2,2), overlayFade, 0, TextAlign.CenterCenter, 1.2f);
            Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.dustismoi036, subText, textPos, whiteish, trueshadow, 0, TextAlign.CenterCenter, 1.2f);
        }
        
        private void DrawStatsPanel(Vector2 textPos)
        {
            textPos.X -= 320;
            panelOffset = new Vector2(0, 0);
            // A start of -textPos.X - PANELWIDTH places the panel's right edge at x 0, just off
            // the left side of the screen, and the slide ends at 0. panelOffset has to be set here
            // before the stat lines draw, because their callbacks read it.
            panelOffset.X += Helpers.PopLerp(-textPos.X - PANELWIDTH, 40, 0f, transition);
            // A 360 by 415 outline, with the paper drawn inside it inset 10 pixels on each side.
            Assets.screenManager.drawmanager.DrawPaper(textPos.X + panelOffset.X, textPos.Y + 40, PANELWIDTH, 415, Constants.UI_BUTTONIDLEGLOW); //outline            
            Assets.screenManager.drawmanager.DrawPaper(textPos.X + panelOffset.X + 10, textPos.Y + 40 + 10, PANELWIDTH - 20, 415 - 20, Constants.PAPERCOLOR); //paper
            //STAT LINES        
                
            if (statLines != null)
            {
                // Lines first and tooltips in a second pass, so tooltips stay above every line.
                for (int i = 0; i < statLines.Length; i++)
                {
                    statLines[i].Draw(panelOffset);
                }
                for (int i = 0; i < statLines.Length; i++)
                {
                    statLines[i].DrawTooltip();
                }
            }
        }

        //used to display all the stat lines in the left panel
        //but every graphic feature (such as rescue meters and stars)
        //are all drawn using a predefined function 
        private void DrawMedalLine(object sender, GenericArgs e)
        {
            if (e == null)
                return;
            // Each line callback adds panelOffset to the position held in int01 and int02, and
            // draws its graphic 60 pixels to the right of that point.
            Vector2 linePosition = new Vector2(e.int01, e.int02) + panelOffset;                        
            int medal = e.int03;
            Assets.screenManager.drawmanager.DrawMedal((Medal)medal, linePosition + new Vector2(60, 0));
        }

        private void DrawCivRescueLine(object sender, GenericArgs e)
        {
            if (e == null)
                return;
            Vector2 linePosition = new Vector2(e.int01, e.int02) + panelOffset;                        
            int value = e.int03;
            Assets.screenManager.drawmanager.DrawCivilianRescueBox(linePosition + new Vector2(60, 0), value, transition);
        }

        private void DrawSciRescueLine(object sender, GenericArgs e)
        {
            if (e == null)
                return;
            Vector2 linePosition = new Vector2(e.int01, e.int02) + panelOffset;                        
            int value = e.int03;
            Assets.screenManager.drawmanager.DrawScientistRescueBox(linePosition + new Vector2(60, 0), value, transition);
        }


        private void DrawGenericLine(object sender, GenericArgs e)
        {
            if (e == null)
                return;
            Vector2 linePosition = new Vector2(e.int01, e.int02) + panelOffset;    
            string value = e.string01;
            // The colour is rebuilt from int04 to int06, each cast to a byte, so only the low 8
            // bits of each value are used.
            Color col = new Color((byte)e.int04, (byte)e.int05, (byte)e.int06);
            Assets.screenManager.drawmanager.DrawGenericNumberBox(linePosition + new Vector2(60, 0), value, transition, col);
        }
    }
}
