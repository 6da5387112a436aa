/*
 * Plays the supply phase on the strategic map. After a fanfare, one display per zombie-free human
 * territory ticks in, flies toward the top-right corner and credits supplies to player one through
 * OnSupplyAdd. Activate prepares the displays and the camera, StartOrders begins the sequence, and
 * each UpdateInput call steps a small state machine timed by stateTransition. When the final wait
 * ends, or at once when no territory qualifies, ExitSupplyMode recentres the camera and raises the
 * done callback given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;


namespace TalnoNo
{
    class SupplyMode : GeoControlMode
    {
        const float TICKGAP = 0.2f;
        const float MOVEGAP = 0.05f;
        const float TICKWAITTIME = 1f;
        const float DONEWAITTIME = 1.5f;
        const float CASHREGISTERDELAY = 0.5f;
        /// <summary>
        /// Stages run in declaration order; fanfare lasts until StartOrders switches to
        /// supplyTicking.
        /// </summary>
        enum SupplyModeState { fanfare, supplyTicking, supplyTickWait, supplyMoving, supplyDoneWait, supplyDone }
        /// <summary>
        /// Makes the cash register sound play only once per activation.
        /// </summary>
        private bool playedRegister;
        private float registerTransition;
        private SupplyDisplay[] supplyDisplays;
        private SupplyModeState supplyModeState;
        private float stateTransition;
        /// <summary>
        /// Which display the ticking and moving stages handle next; it is reset to 0 between those
        /// stages.
        /// </summary>
        private int supplyIndex;
        GeoScape ownerGeoscape;
        private event EventHandler<EventArgs> onDone;

        private int[] friendTerritoryList;

        public SupplyMode(GeoScape geoscape, EventHandler<EventArgs> doneEvent) 
        {
            ownerGeoscape = geoscape;
            onDone = doneEvent;
        }

        public override void StartOrders()
        {
            // Starts the sequence after the fanfare stage.
            supplyModeState = SupplyModeState.supplyTicking;
            stateTransition = 0f;
            
        }
        /// <summary>
        /// Resets all per-run state so the mode can be activated again. It then builds one
        /// SupplyDisplay per friendly territory at its capital, sized by population / 10 with
        /// integer division (population 45 gives 4), each heading to 100 pixels left of the
        /// screen's right edge and 20 down.
        /// </summary>
        public override void Activate(int playerIndex, GenericArgs e)
        {
            ownerGeoscape.SetHoverDraw(false);
            stateTransition = 0f;
            supplyModeState = SupplyModeState.fanfare;
            Assets.screenManager.audiomanager.PlaySound("fanfare");
            base.Activate(playerIndex, e);
            playedRegister = false;
            registerTransition = 0f;
            supplyIndex = 0;

            friendTerritoryList = GetFriendlyTerritories();

            // With no safe home territory there is nothing to display.
            if (friendTerritoryList != null && friendTerritoryList.Length > 0)
            {
                supplyDisplays = new SupplyDisplay[friendTerritoryList.Length];
                for (int i = 0; i < supplyDisplays.Length; i++)
                {
                    int posX = ownerGeoscape.Territories[friendTerritoryList[i]].CapitalPosition.X;
                    int posY = ownerGeoscape.Territories[friendTerritoryList[i]].CapitalPosition.Y;
                    int size = ownerGeoscape.Territories[friendTerritoryList[i]].Population/10;
                    Vector2 destination = new Vector2(Constants.optionsData.VideoWidth - 100, 20);
                
                    supplyDisplays[i] = new SupplyDisplay(posX, posY, destination, size, Constants.SUPPLYCOLOR, new EventHandler<GenericArgs>(OnSupplyAdd));
                }

                // The camera moves to the centre of the friendly territories over DONEWAITTIME.
                Point focusPoint = Helpers.GetTerritoriesCenter(friendTerritoryList, ownerGeoscape);
                ownerGeoscape.camera1.ChoreoMoveTo(focusPoint.X * Constants.TILESIZE, focusPoint.Y * Constants.TILESIZE, DONEWAITTIME, 1f, false);

            }
            else
            {
                supplyDisplays = null;
            }
            

        }
        /// <summary>
        /// Returns zombie-free human territories ordered by capital X, largest first; example:
        /// capitals at X 5, 12 and 8 give the order 12, 8, 5. Returns an empty array, not null,
        /// when none qualify. Territories with equal X may come out in either order.
        /// </summary>
        private int[] GetFriendlyTerritories()
        {
            List<int> humanTerritories = new List<int>();

            for (int i = 0; i < ownerGeoscape.Territories.Length; i++)
            {
                if (ownerGeoscape.Territories[i].ZombieLevel <= 0 && ownerGeoscape.Territories[i].Owner == Faction.human)
                {
                    humanTerritories.Add(i);
                }
            }
            //sort them from east to west
            int[] friendlyX = new int[humanTerritories.Count];
            for (int i = 0; i < friendlyX.Length; i++)
            {
                friendlyX[i] = ownerGeoscape.Territories[humanTerritories[i]].CapitalPosition.X;
            }
            int[] returnarray = humanTerritories.ToArray();
            // Sorting keys and indices together orders the indices by capital X ascending; Reverse
            // then makes it descending.
            Array.Sort(friendlyX, returnarray);
            Array.Reverse(returnarray);

            return returnarray;
        }

        private void OnSupplyAdd(object sender, GenericArgs e)
        {
            // Callback for each display: the amount comes from int01, and a null argument is
            // ignored.
            if (e == null)
                return;
            int amount = e.int01;
            ownerGeoscape.player1.AddSupplies(amount);
        }
        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // Supplying is stepped before the fanfare on every call, whatever the state.
            UpdateSupplying(elapsedTime);
            UpdateFanfare(elapsedTime, inputManager);
        }


        private void UpdateSupplying(float elapsedTime)
        {
            // The stage checks are separate ifs in sequence, so a stage entered in this call also
            // gets its first step in this call.
            if (supplyModeState == SupplyModeState.supplyTicking || supplyModeState == SupplyModeState.supplyTickWait ||
                supplyModeState == SupplyModeState.supplyMoving || supplyModeState == SupplyModeState.supplyDoneWait)
            {

                // With no displays there is nothing to tick in, so supplying is done at once.
                if (supplyDisplays == null)
                {
                    supplyModeState = SupplyModeState.supplyDone;
                    ExitSupplyMode();
                    return;
                }
                for (int i = 0; i < supplyDisplays.Length; i++)
                {
                    supplyDisplays[i].Update(elapsedTime);
                }

                if (supplyModeState == SupplyModeState.supplyTicking)
                {
                    // Ticking: each time progress fills, the next display appears with a beep
                    // whose pitch rises 0.15 per display (0.45 for the first, 0.6 for the second).
                    stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, TICKGAP));
                    if (stateTransition >= 1)
                    {
                        stateTransition = 0;
                        supplyDisplays[supplyIndex].Activate();
                        supplyIndex++;
                        float pitch = 0.3f + supplyIndex * 0.15f;
                        Assets.screenManager.audiomanager.PlaySound("cashbeep", pitch);
                        // After the last display, supplyIndex equals the array length and the tick
                        // wait begins.
                        if (supplyIndex > (supplyDisplays.Length - 1))
                        {
                            supplyModeState = SupplyModeState.supplyTickWait;
                        }
                    }

                }

                if (supplyModeState == SupplyModeState.supplyTickWait)
                {
                    stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, TICKWAITTIME));
                    if (stateTransition >= 1)
                    {
                        supplyIndex = 0;
                        stateTransition = 0;
                        supplyModeState = SupplyModeState.supplyMoving;
                    }
                }

                if (supplyModeState == SupplyModeState.supplyMoving)
                {
                    // Moving: the displays launch one at a time, with a shorter gap than when they
                    // ticked in, and with the same rising beep.
                    stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, MOVEGAP));
                    if (stateTransition >= 1)
                    {
                        stateTransition = 0;
                        supplyDisplays[supplyIndex].StartMoving();
                        supplyIndex++;
                        float pitch = 0.3f + supplyIndex * 0.15f;
                        Assets.screenManager.audiomanager.PlaySound("cashbeep", pitch);
                        if (supplyIndex > (supplyDisplays.Length - 1))
                        {
                            supplyModeState = SupplyModeState.supplyDoneWait;
                        }
                    }
                }

                if (supplyModeState == SupplyModeState.supplyDoneWait)
                {
                    // The register sound has its own timer and plays once during the final wait;
                    // the mode exits when the DONEWAITTIME progress fills.
                    if (!playedRegister)
                    {
                        registerTransition = Helpers.Clamp(registerTransition + Helpers.GetDelta(elapsedTime, CASHREGISTERDELAY));
                        if (registerTransition >= 1)
                        {
                            playedRegister = true;
                            Assets.screenManager.audiomanager.PlaySound("cashregister");
                        }
                            
                    }

                    stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, DONEWAITTIME));
                    if (stateTransition >= 1)
                    {
                        stateTransition = 0f;
                        supplyModeState = SupplyModeState.supplyDone;
                        ExitSupplyMode();
                    }
                }
            }
        }

        private void ExitSupplyMode()
        {
            
            // Points the camera at the middle of the region grid, then notifies the owner. Both
            // callers set supplyDone first, so UpdateSupplying does not call this again.
            int focusX = ownerGeoscape.Regions.GetLength(0) / 2 * Constants.TILESIZE;
            int focusY = ownerGeoscape.Regions.GetLength(1) / 2 * Constants.TILESIZE;

            ownerGeoscape.camera1.ChoreoMoveTo(focusX, focusY, 0.7f, 1f, false);
            onDone(this, new EventArgs());

 
        }

        public override void Draw(float elapsedTime)
        {
            // The fanfare banner is drawn in every state; displays only when any exist.
            DrawFanfare("SUPPLIES", "Oiling the war machine.", Constants.SUPPLYCOLOR);

            if (supplyDisplays == null)
                return;
            for (int i = 0; i < supplyDisplays.Length; i++)
            {
                supplyDisplays[i].Draw();
            }
        }
    }
}
