/*
 * Runs the zombie turn on the world map: an optional assault spread, then a series of new
 * outbreaks, each flown from a tray at the screen bottom into a territory. Activate resets
 * timings, spreads from fully infested territories, picks the outbreak count and levels, and calls
 * StartOrders, which ends the turn at once in months without outbreaks. UpdateInput drives a state
 * machine: an outbreak's arrival raises a territory's zombie level, and a territory reaching the
 * maximum sends swarm icons to its neighbors, whose arrivals can chain further. The next outbreak
 * waits until every swarm is dormant; after the last one, a short wait leads to ExitZombieMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFML;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    class ZombieMode : GeoControlMode
    {

        /// <summary>
        /// newOutbreaks: the current icon is flying. newOutbreakSpreading: waiting for swarms to
        /// settle. doneWait: a brief pause before exit. done: set once the turn has ended.
        /// </summary>
        enum ZombieModeState
        {
            newOutbreaks,
            newOutbreakSpreading,
            doneWait,
            done,
        }
        ZombieModeState zombieModeState;

        /// <summary>
        /// Progress of the doneWait pause, from 0 to 1. It is reset to 0 both when the pause starts
        /// and when it ends.
        /// </summary>
        float stateTransition;

        /// <summary>
        /// Durations passed to GetDelta. DoSpeedup shortens all three, and Activate restores these
        /// defaults at the start of each turn.
        /// </summary>
        float DONEWAITTIME = 0.3f;
        float NEWOUTBREAK_ANIMTIME = 0.8f;
        float SWARMMOVETIME = 1.3f;

        GeoScape ownerGeoscape;
        event EventHandler<GenericArgs> onDone;

        //New Outbreak Properties
        int newOutbreakMax;
        /// <summary>
        /// Index of the outbreak currently animating. It selects entries in the tray, transition
        /// and level arrays, which all have newOutbreakMax elements.
        /// </summary>
        int newOutbreakIndex;
        Point[] newOutbreakTrayPositions;
        /// <summary>
        /// Territory chosen for the current outbreak, or -1 when no candidate exists, which ends
        /// the turn.
        /// </summary>
        int newOutbreakTargetTerritory;
        float[] newOutbreakTransition;
        int[] newOutbreakLevels;


        //Swarm Icons
        SwarmIcon[] swarmIcons;        

        //Controls
        bool speedupEnabled = false;

        /// <summary>
        /// Cycles through 1, 2, 0 in SendSwarm to stagger swarm flight times.
        /// </summary>
        int swarmOffset = 0;

        public ZombieMode(GeoScape geoscape, EventHandler<GenericArgs> doneEvent)
        {
            ownerGeoscape = geoscape;
            onDone = doneEvent;

            //Make the swarm icons
            swarmIcons = new SwarmIcon[16];
            // A fixed pool of 16 reusable icons, each reporting its arrival to OnSwarmArrive.
            // SendSwarm does not send a swarm when all 16 are in flight.
            for (int x = 0; x < swarmIcons.Length; x++)
            {
                swarmIcons[x] = new SwarmIcon(OnSwarmArrive);
            }
        }


        /// <summary>
        /// Expects Activate to have set newOutbreakMax and newOutbreakLevels. The per-outbreak
        /// transition and tray arrays are sized from newOutbreakMax here.
        /// </summary>
        public override void StartOrders()
        {
            //No outbreaks
            if (!Constants.OUTBREAKMONTHS[ownerGeoscape.DateMonth])
            {
               // OUTBREAKMONTHS is indexed by month. A false entry skips all outbreaks and ends
               // the turn right after the popup is queued; assault spread has already run by then.
               Assets.screenManager.AddScreen(new Popup("FROSTBITE", "Winter conditions hit Nuevos Aires. No new Zed outbreaks."));
               ExitZombieMode();
               return;
            }

            //Extra data
            newOutbreakTransition = new float[newOutbreakMax];
            newOutbreakTrayPositions = GenerateTrayPositions();

            StartNewOutbreaks();
        }

        private Point[] GenerateTrayPositions()
        {
            //Size of total tray
            Point[] points = new Point[newOutbreakMax];

            //Half of screen
            int x = Constants.optionsData.VideoWidth / 2;
            // Centers a row of 64-pixel slots 70 pixels above the screen bottom. With a 1280-wide
            // screen and 3 outbreaks, x = 640 - 96 + 32 = 576, giving slot centers 576, 640 and
            // 704, symmetric around 640.
            x -= newOutbreakMax * 64 / 2;
            x += 32;
            int y = Constants.optionsData.VideoHeight - 70;

            for(int index = 0; index < newOutbreakMax; index++)
            {
                points[index] = new Point(x,y);
                x += 64;
            }

            return points;
        }

        private bool IsNoQuarter()
        {
            // True when the noQuarter campaign modifier is set or FORCE_NOQUARTER is positive.
            // Either one lifts the population and ownership limits on infection.
            if(!Helpers.GameFlag(CampaignModifier.noQuarter, ownerGeoscape.player1.GameModifiers) && Constants.FORCE_NOQUARTER <= 0) { return false; }

            return true;
        }

        /// <summary>
        /// Returns a random territory below the maximum zombie level, or -1 if none qualifies.
        /// </summary>
        private int GetCandidateTerritory()
        {
            //Collapse all zombie-able territories
            List<int> candidates = new List<int>();
            for (int index = 0; index < ownerGeoscape.Territories.Length;index++)
            {
                //Not already zombie
                if (ownerGeoscape.Territories[index].ZombieLevel >= Constants.GAME_MAXZOMBIELEVEL){continue;}

                //No quarter = EVERYTHING is available
                if (IsNoQuarter())
                {
                    candidates.Add(index);
                }
                //Normal rules - must have either an enemy, or a civilian

                else
                {
                    //Not owned by human
                    if (ownerGeoscape.Territories[index].Owner == Faction.human || ownerGeoscape.Territories[index].Population <= 0) { continue; }

                    // Under normal rules, only territories not owned by humans and with population
                    // above zero reach this point.
                    candidates.Add(index);
                }
            }

            //No candidates
            if (candidates.Count <= 0) { return -1; }

            //Get random one
            int candidateIndex = Helpers.RandInt(0, candidates.Count);
            return candidates[candidateIndex];
        }

        private int[] GetAssaultTerritories()
        {
            List<int> terrs = new List<int>();

            for (int index = 0; index < ownerGeoscape.Territories.Length; index++)
            {
                // Territories already at the maximum level count as assault sources.
                if (ownerGeoscape.Territories[index].ZombieLevel >= Constants.GAME_MAXZOMBIELEVEL)
                {
                    terrs.Add(index);
                }
            }
           
            return terrs.ToArray();
        }

        /// <summary>
        /// Sources are listed before any level changes, so a neighbor pushed to the maximum here
        /// does not spread in the same pass. Each source raises up to GAME_ASSAULTSPREAD of its
        /// eligible neighbors by one level, in neighbor-list order. A neighbor next to several
        /// sources can be raised by more than one of them.
        /// </summary>
        private void DoAssaultSpread()
        {
            //Get assault territories
            int[] assaultTers = GetAssaultTerritories();
            
            //Foreach territory
            for(int index = 0; index < assaultTers.Length;index++)
            {
                //Find neighbors that are actually candidates
                int[] neighborCandidates = GetSpreadNeighbors(assaultTers[index]);

                //Spread up to max
                int spreadMax = Math.Min(Constants.GAME_ASSAULTSPREAD, neighborCandidates.Length);
                for(int spreadIndex = 0;spreadIndex < spreadMax;spreadIndex++)
                {
                    int neighborIndex = neighborCandidates[spreadIndex];
                    // Goes straight to IncreaseZombieLevel rather than through OnSwarmArrive, so
                    // none of that handler's population, scientist or swarm steps run here.
                    ownerGeoscape.Territories[neighborIndex].IncreaseZombieLevel(1);
                }
                

            }

            
        }

        /// <summary>
        /// e.int01 carries the requested number of outbreaks. Timings are reset first so that a
        /// speedup from the previous turn does not carry over.
        /// </summary>
        public override void Activate(int playerIndex, GenericArgs e)
        {
            //Set up delays

            speedupEnabled = false;
            DONEWAITTIME = 0.3f;
            NEWOUTBREAK_ANIMTIME = 0.8f;
            SWARMMOVETIME = 1.3f;

            // Assault spread runs even when this turn has no new outbreaks.
            if (Constants.GAME_ASSAULTSPREAD > 0)
            {
                Assets.screenManager.audiomanager.PlaySound("zombie");
                DoAssaultSpread();
            }

            //Number of new outbreaks to Generate
            int outbreakNum = e.int01;

            //No outbreaks
            if (outbreakNum <= 0)
            {
                // Returns through onDone directly, without StartOrders, ExitZombieMode or the
                // camera move.
                onDone(this, new GenericArgs());
                return;
            }

             //TutorialMode = No outbreaks
            bool hotStart = Helpers.GameFlag(CampaignModifier.hotStart, ownerGeoscape.player1.GameModifiers);
            // In the first month of the first year, without hotStart and before the
            // VM_BigOutbreaks milestone, the turn is limited to a single outbreak.
            if(ownerGeoscape.DateMonth <= 0 && ownerGeoscape.DateYear <= 0 && !hotStart && !ownerGeoscape.player1.MilestoneFlag(MilestoneTypes.VM_BigOutbreaks))
            { outbreakNum = 1; }

            //Set up outbreaks
            newOutbreakMax = outbreakNum;
            // newOutbreakMax must be set before this call, since the level array is sized from it.
            newOutbreakLevels = GenerateOutbreakLevels();
            
            //Start state
            StartOrders();
        }

        /// <summary>
        /// The virulent explosions card and the first-month case return early. After that, each
        /// later override replaces min and max, so CASCADE_OUTBREAKS beats demo mode, which beats
        /// the early-game limit, which beats the monthly table.
        /// </summary>
        private int[] GenerateOutbreakLevels()
        {
            //Virulent explosion card - everything is MAX outbreak
            if(ownerGeoscape.player1.ActiveCard.VirulentExplosions)
            {
                return UniformWave(Constants.GAME_MAXZOMBIELEVEL);
            }


            //January FORCES a 1 value
            if (ownerGeoscape.DateMonth <= 0 && ownerGeoscape.DateYear <= 0 && !ownerGeoscape.player1.MilestoneFlag(MilestoneTypes.VM_BigOutbreaks))
            {
                // Unlike Activate's check, this one ignores hotStart. With hotStart in the first
                // month, the turn can therefore have several outbreaks, but all at level 1.
                return UniformWave(1);
            }
            
            // NEWOUTBREAKLEVELS holds a min and max pair for each month.
            int min = Constants.NEWOUTBREAKLEVELS[ownerGeoscape.DateMonth][0];
            int max = Constants.NEWOUTBREAKLEVELS[ownerGeoscape.DateMonth][1];

            //Enforce small pops for early on
            if (!ownerGeoscape.player1.MilestoneFlag(MilestoneTypes.VM_BigOutbreaks) && !Helpers.GameFlag(CampaignModifier.hotStart, ownerGeoscape.player1.GameModifiers))
            {
                min = 1;
                max = 2;
            }


            //Demo mode guarantee larger things. 
            //Theory: need the bigger numbers to show what Outbreak do later in the game.
            if (Helpers.isDemo)
            {
                min = 2; //yes really, this is intentional
                max = 3;
            }

            //Outbreak Code Red: only need level 1 civilians
            //just to keep things simple.
            if (Constants.CASCADE_OUTBREAKS)
            {
                min = 1;
                max = 4;
            }

            //Generate a random array of outbreak levels within those constraints
            List<int> outbreaklevels = new List<int>();
            for (int x = 0; x < newOutbreakMax; x++)
            {
                outbreaklevels.Add( Helpers.RandInt(min,max));
            }

            //Stack them in order
            outbreaklevels.Sort();
            return outbreaklevels.ToArray();
        }

        private int[] UniformWave(int value)
        {
            //Generate array to match the max
            int[] levels = new int[newOutbreakMax];
            for (int x = 0; x < levels.Length; x++)
            {
                levels[x] = value;
            }

            return levels;
        }

        private void DoSpeedup()
        {
            //Only activate once
            if (speedupEnabled) { return; }

            // Outbreak and wait timers read these fields every frame, so they speed up at once.
            // Swarms already in flight keep the time they were given at launch.
            speedupEnabled = true;
            Assets.screenManager.audiomanager.PlaySound("unpause");
            DONEWAITTIME = 0.1f;
            NEWOUTBREAK_ANIMTIME = 0.1f;
            SWARMMOVETIME = 0.1f;
        }

        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            //Speedup logic
            if (inputManager.PressEsc)
            {
                // Esc only speeds the turn up; it does not skip or cancel it.
                DoSpeedup();
            }

            //New outbreaks
            UpdateNewOutbreaks(elapsedTime);
            
            //Update swarm icons
            for (int x = 0; x < swarmIcons.Length; x++)
            {
                // Arrivals call OnSwarmArrive from inside this loop, so new swarms can be launched
                // while it is still running.
                swarmIcons[x].Update(elapsedTime);
            }

            //Zombie wait
            if (zombieModeState == ZombieModeState.doneWait)
            {
                // Pauses for DONEWAITTIME after the last outbreak settles, then ends the turn,
                // resetting the progress for next time.
                stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, DONEWAITTIME));
                if (stateTransition >= 1)
                {
                    stateTransition = 0;
                    ExitZombieMode();
                }
            }
   
        }


        private void StartNewOutbreaks()
        {
            // Outbreaks are processed strictly one at a time, starting from index 0.
            newOutbreakIndex = 0;
            GetNewOutbreak();
        }

        private void GetNewOutbreak()
        {
            zombieModeState = ZombieModeState.newOutbreaks;

            //Get a free territory
            newOutbreakTargetTerritory = GetCandidateTerritory();
            // Having no eligible territory ends the whole turn, even if outbreaks remain.
            if (newOutbreakTargetTerritory < 0)
            {
                ExitZombieMode();
                return;
            }

            //Play a sound
            float pitch = .9f + newOutbreakIndex * .05f;
            // Pitch rises by 0.05 per outbreak: 0.9 for the first, 1.0 for the third.
            Assets.screenManager.audiomanager.PlaySound("klaxonshort", pitch);
        }

        private void UpdateNewOutbreaks(float elapsedTime)
        {
            //New Outbreak animates
            if (zombieModeState == ZombieModeState.newOutbreaks)
            {
                // Only the current outbreak's entry advances. Later entries stay at 0, so Draw
                // keeps them in the tray.
                newOutbreakTransition[newOutbreakIndex] = Helpers.Clamp(newOutbreakTransition[newOutbreakIndex] + Helpers.GetDelta(elapsedTime, NEWOUTBREAK_ANIMTIME));
                if (newOutbreakTransition[newOutbreakIndex] >= 1)
                {
                    //Get outbreak level for this index
                    int outbreakLevel = newOutbreakLevels[newOutbreakIndex];

                    //Cause instant spread
                    GenericArgs outbreakarrival = new GenericArgs();
                    outbreakarrival.int01 = newOutbreakTargetTerritory;
                    outbreakarrival.int02 = outbreakLevel;
                    // The outbreak lands through the same handler as a swarm, but with its
                    // generated level instead of 1. It can therefore push the territory straight
                    // to the maximum and start a swarm chain.
                    OnSwarmArrive(this, outbreakarrival);
                    

                    // Set after the arrival so this branch runs only once per outbreak.
                    zombieModeState = ZombieModeState.newOutbreakSpreading;
                }
            }

            //New outbreak spreads
            else if (zombieModeState == ZombieModeState.newOutbreakSpreading)
            {
                //Wait until no more swarms are spreading
                if (SwarmIsActive()) { return; }

                //Next new outbreak
                newOutbreakIndex++;
                // Once the last index has passed, the turn moves to the closing pause. Otherwise
                // the next outbreak picks a fresh target.
                if (newOutbreakIndex > newOutbreakMax - 1)
                {
                    GotoZombieWait();
                }
                else
                {
                    GetNewOutbreak();
                }
            }



        }


        private bool SwarmIsActive()
        {
            for (int x = 0; x < swarmIcons.Length; x++)
            {
                // A single active icon is enough to keep the turn waiting.
                if(swarmIcons[x].isDormant == false){return true;}
            }

            return false;
        }

        private int GetPopulation(int outbreakLevel)
        {
            try
            {
                // Clamps the level into the bounds of CITYPOPULATIONS: a level past the end uses
                // the last entry, and a negative one uses the first.
                int levelIndex = outbreakLevel;
                if (levelIndex < 0) { levelIndex = 0; }
                if (levelIndex > Constants.CITYPOPULATIONS.Length - 1) { levelIndex = Constants.CITYPOPULATIONS.Length - 1; }

                return Constants.CITYPOPULATIONS[levelIndex];

            }
            catch { }
            // Reached only if the lookup throws, for example when CITYPOPULATIONS is empty and the
            // clamped index is -1.
            return 100;
        }

        /// <summary>
        /// Handles both swarm arrivals from SwarmIcon, where int02 is 1, and new outbreaks from
        /// UpdateNewOutbreaks, where int02 is the outbreak level.
        /// </summary>
        private void OnSwarmArrive(object sender, GenericArgs e)
        {
            if(e == null){return;}

            //Get data
            int territoryIndex = e.int01;
            int outbreakValue = e.int02;

            //Bulletproofing
            if (territoryIndex > ownerGeoscape.Territories.Length - 1) { return; }
            
            //No outbreak on max swarm
            if (ownerGeoscape.Territories[territoryIndex].ZombieLevel >= Constants.GAME_MAXZOMBIELEVEL) { return; }
            

            //Make increase
            ownerGeoscape.Territories[territoryIndex].IncreaseZombieLevel(outbreakValue);

            //Reset population
            int newZombieLevel = ownerGeoscape.Territories[territoryIndex].ZombieLevel;
            // The territory's population is replaced by the table value for its new zombie level.
            int territoryPopulation = GetPopulation(ownerGeoscape.Territories[territoryIndex].ZombieLevel);
            ownerGeoscape.Territories[territoryIndex].SetPopulation(territoryPopulation);

            //Set scientists in this region
            int valueIndex = Helpers.Clamp(newZombieLevel, 0, Constants.SCIENTISTAMOUNTS.Length - 1);
            // The scientist count likewise comes from a per-level table with its index clamped to
            // the table bounds. It is set to zero below when the VM_Research milestone is missing.
            int scientistAmount = Constants.SCIENTISTAMOUNTS[valueIndex];
            //No scientists if you don't have experimentally growing corp.
            if (!ownerGeoscape.player1.MilestoneFlag(MilestoneTypes.VM_Research)) { scientistAmount = 0; }
            ownerGeoscape.Territories[territoryIndex].SetScientists(scientistAmount);

            //Not enough for this territory to spread
            if (ownerGeoscape.Territories[territoryIndex].ZombieLevel < Constants.GAME_MAXZOMBIELEVEL) { return; }
            //Granted! Spread a ZEDstorm
            Assets.screenManager.audiomanager.PlaySound("zombie");

            //Get candidates for territory
            int[] neighborCandidates = GetSpreadNeighbors(territoryIndex);
            // Every eligible neighbor gets a swarm, and each arrival adds one level. A neighbor
            // already one below the maximum therefore reaches it and spreads in turn.
            for (int x = 0; x < neighborCandidates.Length; x++)
            {
                SendSwarm(territoryIndex, neighborCandidates[x]);
            }




        }

        private void SendSwarm(int startTerritory, int endTerritory)
        {
            //Find a free swarm
            int swarmIndex = GetFreeSwarmIndex();
            // With all 16 icons in flight, this swarm is not sent, and its level increase never
            // happens.
            if (swarmIndex < 0) { return; }

            //Slightly vary the swarm timing
            swarmOffset++;
            // Incrementing before use gives the offsets 1, 2, 0, 1 and so on. With the default 1.3
            // seconds, the flights take 1.5, 1.7, 1.3 and so on.
            if (swarmOffset >= 3) { swarmOffset = 0;}
            float swarmtime = SWARMMOVETIME + swarmOffset * .2f; 

            //Send it
            swarmIcons[swarmIndex].Activate(startTerritory, endTerritory, swarmtime, ownerGeoscape);
        }

        private int GetFreeSwarmIndex()
        {
            for (int x = 0; x < swarmIcons.Length; x++)
            {
                // Returns the lowest-index dormant icon, or -1 if all are busy.
                if (swarmIcons[x].isDormant) { return x; }
            }

            return -1;
        }


        /// <summary>
        /// Neighbors at the maximum level are always excluded. Under normal rules, empty and
        /// human-owned neighbors are excluded as well, while no-quarter keeps them. The
        /// neighbor-list order is preserved, and DoAssaultSpread takes the first entries.
        /// </summary>
        private int[] GetSpreadNeighbors(int territoryIndex)
        {
            int size = ownerGeoscape.Territories[territoryIndex].Neighbors.Length;
            List<int> neighbors = new List<int>();
            for (int index = 0; index < size; index++)
            {
               int neighborIndex = ownerGeoscape.Territories[territoryIndex].Neighbors[index];

                //No quarter = all territories are valid
               if (IsNoQuarter())
               {
                   //Max zombie level is already full, skip
                   if (ownerGeoscape.Territories[neighborIndex].ZombieLevel >= Constants.GAME_MAXZOMBIELEVEL) { continue; }
                   neighbors.Add(neighborIndex);
               }

               else
               {
                   //Don't infect communities without people in them
                   if (ownerGeoscape.Territories[neighborIndex].Population <= 0) { continue; }

                   //Max zombie level is already full, skip
                   if (ownerGeoscape.Territories[neighborIndex].ZombieLevel >= Constants.GAME_MAXZOMBIELEVEL) { continue; }

                   //Human neighbor's cannot be zombienized. Skip it
                   if (ownerGeoscape.Territories[neighborIndex].Owner == Faction.human) { continue; }
                   neighbors.Add(neighborIndex);
               }
            }
            return neighbors.ToArray();
        }


        private void GotoZombieWait()
        {
            // Reached only after the last outbreak's swarms have settled.
            zombieModeState = ZombieModeState.doneWait;
            stateTransition = 0;
        }

        private void ExitZombieMode()
        {
            //Snap back to the center of the map
            int x = ownerGeoscape.Regions.GetLength(0) / 2 * Constants.TILESIZE;
            int y = ownerGeoscape.Regions.GetLength(1) / 2 * Constants.TILESIZE;
            ownerGeoscape.camera1.ChoreoMoveTo(x,y, .3f, 1, false);

            // onDone fires before the state becomes done and before scientist counts are refreshed
            // below.
            onDone(this, new GenericArgs());

            zombieModeState = ZombieModeState.done;


            //Update ALL scientist levels
            if (ownerGeoscape.player1.MilestoneFlag(MilestoneTypes.VM_Research))
            {
                for (int index = 0; index < ownerGeoscape.Territories.Length; index++)
                {
                    int valueIndex = Helpers.Clamp(ownerGeoscape.Territories[index].ZombieLevel, 0, Constants.SCIENTISTAMOUNTS.Length - 1);
                    int scientistAmount = Constants.SCIENTISTAMOUNTS[valueIndex];
                    ownerGeoscape.Territories[index].SetScientists(scientistAmount);
                }
            }

        }

        public override void Draw(float elapsedTime)
        {
            //New outbreaks

            if ((zombieModeState == ZombieModeState.newOutbreaks || zombieModeState == ZombieModeState.newOutbreakSpreading))
            {
                // Only icons still in the tray or in flight are drawn. Finished ones, at
                // transition 1, disappear because their outbreak has landed.
                for (int index = 0; index < newOutbreakTrayPositions.Length; index++)
                {
                    if(newOutbreakTransition[index] >= 1){continue;}
                    // Nothing is drawn while there is no valid target territory.
                    if(newOutbreakTargetTerritory < 0){continue;}

                    //Scale from small to big
                    float textScaleFrom = .6f;
                    float textScaleTo = 1.3f;
                    float iconScaleFrom = 1f;
                    float iconScaleTo = 1.8f;

                    // The text and icon scales shrink from large to small as the icon flies toward
                    // the territory.
                    float textScale = Helpers.Lerp(textScaleTo, textScaleFrom, newOutbreakTransition[index]);
                    float iconScale = Helpers.Lerp(iconScaleTo, iconScaleFrom, newOutbreakTransition[index]);
                    float textOffset = Helpers.Lerp(-6, -3, newOutbreakTransition[index]);



                    //Tray Icon Position
                    Vector2 position;
                    Vector2 trayPos = new Vector2(newOutbreakTrayPositions[index].X, newOutbreakTrayPositions[index].Y);

                    //Transition from icon to position
                    if (newOutbreakTransition[index] > 0)
                    {

                        // Eased progress drives the flight. The sine term is 0 at both ends and
                        // peaks midway, bowing the path 32 pixels up and 96 right at transition
                        // 0.5.
                        float transition = Helpers.smoothstep(newOutbreakTransition[index]);
                        Vector2 icontarget = Helpers.GetCoordsFromWorld(ownerGeoscape.Territories[newOutbreakTargetTerritory].CapitalPosition.X * Constants.TILESIZE, ownerGeoscape.Territories[newOutbreakTargetTerritory].CapitalPosition.Y * Constants.TILESIZE);
                        
                        position = Helpers.Lerp(trayPos, icontarget,transition);

                        //Arc it
                        position.Y -= 32 * (float)(Math.Sin(transition * Math.PI));
                        position.X += 96 * (float)(Math.Sin(transition * Math.PI));
                    }
                   
                    //Tray Icon
                    else
                    {
                        position = new Vector2(trayPos.X, trayPos.Y);
                    }

                    //Glow Disappear
                    Color glowColor = Helpers.Lerp(Color.White, new Color(255, 255, 255, 0), newOutbreakTransition[index]);
                    // Drawn before the outbreak icon so the fading glow sits underneath it.
                    Assets.screenManager.drawmanager.Draw(Sprites.particles.glow16, position, glowColor, 0, 5);

                    Assets.screenManager.drawmanager.Draw(Sprites.geoscape.outbreakIcon, position, new Color(255, 255, 255), 0, iconScale);

                    // The number shown is the outbreak's level, which is how much it will raise
                    // the target territory.
                    string value = newOutbreakLevels[index].ToString();
                    Assets.screenManager.drawmanager.DrawString(Assets.Fonts.accid027, value, position + new Vector2(0, textOffset), Color.White, 0, TextAlign.CenterCenter, textScale);
                }
            }

            //Update swarm icons
            for (int x = 0; x < swarmIcons.Length; x++)
            {
                // Dormant icons return from Draw without drawing anything.
                swarmIcons[x].Draw(ownerGeoscape);
            }

        }
    }
}
