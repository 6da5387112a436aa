/*
 * Runs the bottom control bar of a mission screen: it holds the mission's control modes, builds
 * the clickable mode buttons and lets each player pick, cycle or drop one mode at a time. Modes
 * are set up first by SetModes, and then GenerateButtons (and optionally AddDoneButton) builds the
 * displayed buttons. After that, per-frame UpdateInput, Update and the draw methods are driven by
 * the owner. Per-player selection is kept in activeModes as indices into displayModes. A small
 * state machine (dormant, rising, idle, lowering, waitingLowered) slides the bar out and back in
 * and fires the caller's callbacks at the lowered and raised points. Input is only handled while
 * idle.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;
 
namespace TalnoNo
{
    /// <summary>
    /// Owns two mode lists: controlModes receives updates and 3D, line and world drawing, while
    /// displayModes is what appears on the bar and is what player selections index into.
    /// </summary>
    public class ControlBox
    {
       /// <summary>
       /// Bar animation phases; the default value of the field is dormant, in which UpdateInput
       /// does nothing until Activate or LowerControlbox is called.
       /// </summary>
       private enum ControlBoxState
       {
           dormant,
           rising,
           idle,
           lowering,
           waitingLowered,
       }

        /// <summary>
        /// Distance in pixels from the right screen edge at which the done button is placed when
        /// other buttons exist.
        /// </summary>
        const int DONEBUTTONMARGIN = 80;
        const int PLAYERINDEX_MOUSE = 0;
 
        /// <summary>
        /// Current phase of the bar; only idle lets player input reach the modes.
        /// </summary>
        private ControlBoxState controlboxState; 
        /// <summary>
        /// How far the bar is shown, clamped to 0..1; DrawBar turns it into the vertical offset of
        /// the bar and its buttons.
        /// </summary>
        private float barTransition;
        /// <summary>
        /// Progress of the current timed phase, clamped to 0..1 and reset to 0 every time a phase
        /// ends.
        /// </summary>
        private float stateTransition;

        /// <summary>
        /// Phase durations in seconds, used as the time argument to Helpers.GetDelta for each
        /// phase.
        /// </summary>
        const float LOWERTIME = 0.2f;
        const float RAISETIME = 0.3f;
        const float WAITTIME = 0.5f; 
        const int BUTTONGAP = 4; 
       
        public float BarTransition { get { return barTransition; } }
        /// <summary>
        /// Callbacks stored by LowerControlbox; each call replaces the previous pair rather than
        /// adding to it.
        /// </summary>
        private event EventHandler<EventArgs> OnLowered;
        private event EventHandler<EventArgs> OnRaised;

        private CityScape ownerCity;
        public CityScape OwnerCity { get { return ownerCity; } }
        /// <summary>
        /// Every mode set up for this mission; these get Update, Draw3D, DrawLines and Draw calls
        /// whether or not they have a button.
        /// </summary>
        protected ControlMode[] controlModes;      
        /// <summary>
        /// Buttons on the bar in hotkey order; may also hold a CatbirdMode and a DoneButton that
        /// are not in controlModes.
        /// </summary>
        private ControlMode[] displayModes;
        /// <summary>
        /// One entry per player slot: the displayModes index that player holds, or -1 for none.
        /// </summary>
        private int[] activeModes;

        private int[] hoverModes;
        /// <summary>
        /// Last hover result per player, so the cursor shape is only changed when the hovered
        /// button changes.
        /// </summary>
        private int[] lastHover;
 
        private GeoScape ownerGeoscape;
        /// <summary>
        /// True when GenerateButtons appended a CatbirdMode as the last display button; Update and
        /// Draw3D then handle that button separately.
        /// </summary>
        private bool catbirdActive;
 
        /// <summary>
        /// Sizes every per-player array to Constants.MAXPLAYERS; controlModes and displayModes stay
        /// null until SetModes and GenerateButtons run.
        /// </summary>
        public ControlBox(CityScape city, GeoScape geoscape)
        {
            ownerGeoscape = geoscape;
            ownerCity = city;
            lastHover = new int[Constants.MAXPLAYERS];    
            activeModes = new int[Constants.MAXPLAYERS];
            hoverModes = new int[Constants.MAXPLAYERS];
            // Needed because new int arrays start at 0, which would otherwise mean every player
            // holds button 0.
            DeselectAll();
                                              
        }

        public void OnLostFocus()
        {
            for(int i = 0; i < displayModes.Length; i++)
                displayModes[i].OnLostFocus();
        }

        /// <summary>
        /// Gathers the building index reported by each control mode, skipping negative results; two
        /// modes on the same building give that index twice.
        /// </summary>
        public int[] GetOccupiedBuildings()
        {
            List<int> indices = new List<int>();
            for (int i = 0; i < controlModes.Length; i++)
            {
                int index = controlModes[i].GetOccupiedBuilding();
                if (index >= 0)
                    indices.Add(index);
            }
            return indices.ToArray();
        }

        /// <summary>
        /// Flattens the tiles reported by every control mode into one array, skipping modes that
        /// return null.
        /// </summary>
        public Point[] GetOccupiedTilePoints()
        {
            List<Point> points = new List<Point>();
            for (int i = 0; i < controlModes.Length; i++)
            {
                Point[] p = controlModes[i].GetOccupiedTiles();
                if (p != null)
                {
                    for (int j = 0; j < p.Length; j++)
                        points.Add(p[j]);
                }
            }
            return points.ToArray(); 
        }

        /// <summary>
        /// Returns a world-sized grid where true means the tile is not held by any control mode.
        /// pointsToInclude forces listed tiles back to true, so a caller can treat its own tiles as
        /// open.
        /// </summary>
        public bool[,] GetOccupiedTiles(Point[] pointsToInclude)
        {
            bool[,] tiles = new bool[ownerCity.gameworld.Width, ownerCity.gameworld.Height];
 
            Point[] points = GetOccupiedTilePoints();
            // Start with every tile open, then close the occupied ones below.
            for (int X = 0; X < tiles.GetLength(0); X++)
            for (int Y = 0; Y < tiles.GetLength(1); Y++)
                tiles[X, Y] = true;
            
            // Points outside the world bounds are ignored rather than indexed.
            for (int i = 0; i < points.Length; i++)
            {
                int X = points[i].X;
                int Y = points[i].Y;
                if (X >= 0 && Y >= 0 && X <= tiles.GetLength(0) - 1 && Y <= tiles.GetLength(1) - 1)
                    tiles[X, Y] = false;
            }
            if (pointsToInclude != null && pointsToInclude.Length > 0)
            {
                for (int i = 0; i < pointsToInclude.Length; i++)
                {
                    int X = pointsToInclude[i].X;
                    int Y = pointsToInclude[i].Y;
                    if (X >= 0 && Y >= 0 && X <= tiles.GetLength(0) - 1 && Y <= tiles.GetLength(1) - 1)
                        tiles[X, Y] = true;
                }
            }
            return tiles;
        }

        /// <summary>
        /// Linear scan of all occupied tiles; true when any mode holds the tile under the given
        /// cursor cell.
        /// </summary>
        public bool GetOccupiedTiles(int cursorX, int cursorY)
        {
            Point[] points = GetOccupiedTilePoints();
            for (int i = 0; i < points.Length; i++)
                if (points[i].X == cursorX && points[i].Y == cursorY)
                    return true;
            return false;
        }

        /// <summary>
        /// Skips the lowering phase and starts the bar sliding in straight from its current
        /// barTransition.
        /// </summary>
        public void Activate()
        {
            controlboxState = ControlBoxState.rising;
        }

        /// <summary>
        /// Only modes still available run their victory cleanup; every player selection is then
        /// cleared.
        /// </summary>
        public void DoVictoryCleanup()
        {
            for (int i = 0; i < controlModes.Length; i++)
                if (controlModes[i].IsAvailable)
                    controlModes[i].VictoryCleanup();
            DeselectAll();
        }

        public void Kill()
        {
            controlboxState = ControlBoxState.dormant;
        }

        /// <summary>
        /// Forwards the destroyed building to every mode so each can drop anything tied to it.
        /// </summary>
        public void BuildingDestroyed(int buildingIndex)
        {
            for (int i = 0; i < controlModes.Length; i++)
            {
                controlModes[i].BuildingDestroyed(buildingIndex);
            }
        }

        /// <summary>
        /// Starts the hide-and-show cycle: lowering runs for LOWERTIME and then fires lowerEvent.
        /// After WAITTIME in waitingLowered, rising runs for RAISETIME and then fires raiseEvent
        /// before returning to idle.
        /// </summary>
        public void LowerControlbox(EventHandler<EventArgs> lowerEvent, EventHandler<EventArgs> raiseEvent)
        {
            barTransition = 1.0f;
            stateTransition = 0.0f;
            OnLowered = lowerEvent;
            OnRaised = raiseEvent; 
            controlboxState = ControlBoxState.lowering;
        }
 
        /// <summary>
        /// The save, restore and clear calls below are each forwarded to every displayed button,
        /// not to controlModes.
        /// </summary>
        public void SaveMercStates()
        {
            for (int i = 0; i < displayModes.Length; i++)
                displayModes[i].OnSavePositions();
        }

        public void RestoreMercStates()
        {
            for (int i = 0; i < displayModes.Length; i++)
                displayModes[i].OnRestorePositions();
        }

        public void ClearMercStates()
        {
            for (int i = 0; i < displayModes.Length; i++)
                displayModes[i].OnClearSavePositions();
        }

        /// <summary>
        /// Compares by reference against the button each player holds, skipping players with no
        /// selection.
        /// </summary>
        public bool isModeActive(ControlMode mode)
        {
            for (int i = 0; i < activeModes.Length; i++)
            {
                if (activeModes[i] >= 0)
                {
                    if (mode == displayModes[activeModes[i]])
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any player holds this display index. Passing -1 returns true whenever at least
        /// one player has nothing selected.
        /// </summary>
        public bool isModeActive(int index)
        {
            for (int i = 0; i < activeModes.Length; i++)
            {
                if (index == activeModes[i])
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A mode is ready when its ReadyForAction returns null; a bad index, a null slot or an
        /// empty player array all count as not ready.
        /// </summary>
        public bool ReadyForAction(int index)
        {
            if (activeModes == null)
                return false;
            if (activeModes.Length <= 0)
                return false;
            if (index < 0 || index > controlModes.Length - 1 || controlModes[index] == null)
                return false;
            return controlModes[index].ReadyForAction() == null;
        }

        /// <summary>
        /// Collects every non-null readiness message; returns null rather than an empty array when
        /// all modes are ready.
        /// </summary>
        public string[] ReadyForAction()
        {
            List<string> errors = new List<string>();
            for (int i = 0; i < controlModes.Length; i++)
            {
                string s = controlModes[i].ReadyForAction();
                if (s != null)
                    errors.Add(s);
            }
            if (errors.Count <= 0)
                return null;
            return errors.ToArray();
        }

        /// <summary>
        /// Returns the lowest player slot holding this display index, or -1 when no one holds it.
        /// </summary>
        public int GetControllingPlayer(int index)
        {
            for (int i = 0; i < activeModes.Length; i++)
            {
                if (index == activeModes[i])
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Replaces controlModes with the available, non-null modes. Each one is bound to this box
        /// and the geoscape and then reset.
        /// </summary>
        public virtual void SetModes(ControlMode[] modes)
        {
            // When player one's active card has SuperArty, the normal list is replaced by the
            // fixed two-slot setup and the availability filter is skipped.
            if (ownerGeoscape.player1.ActiveCard.SuperArty)
            {
                controlModes = SetupSuperArty(modes);
                return; 
            }

            List<ControlMode> availableModes = new List<ControlMode>();
            for (int i = 0; i < modes.Length; i++)
            {
                if (modes[i] != null && modes[i].IsAvailable)
                    availableModes.Add(modes[i]);
            }
            controlModes = availableModes.ToArray();
 
            for (int i = 0; i < controlModes.Length; i++)     
                 controlModes[i] = InitializeMode(controlModes[i]);
        }

        private ControlMode InitializeMode(ControlMode mode)
        {
            mode.SetGeoscape(ownerGeoscape);
            mode.SetOwner(this);
            mode.Reset(); 
            return mode;
        }

        /// <summary>
        /// Slot 0 gets the first mode whose exact type is HeliMode (subclasses do not match), or
        /// stays null if there is none. Slot 1 always gets a fresh SuperBombMode.
        /// </summary>
        private ControlMode[] SetupSuperArty(ControlMode[] playerModes)
        {
            ControlMode[] modes = new ControlMode[2];
            for (int i = 0; i < playerModes.Length; i++)
            {
                if (playerModes[i].GetType() == typeof(HeliMode))
                {
                    modes[0] = InitializeMode(playerModes[i]);
                    break;
                }
            }     
            modes[1] = InitializeMode(new SuperBombMode()); 
            return modes;
        }

        public void SetupHeliEvent(EventHandler<GenericArgs> liftoffEvent, EventHandler<GenericArgs> rescueEvent)
        {
            for (int i = 0; i < controlModes.Length; i++)
            {
                if (controlModes[i].GetType() == typeof(HeliMode))
                {
                    ((HeliMode)controlModes[i]).SetLiftoffEvent(liftoffEvent);
                    ((HeliMode)controlModes[i]).SetRescueEvent(rescueEvent);
                }
            }
        }


        public void ForceHeliTakeoff()
        { 
            for (int i = 0; i < controlModes.Length; i++)
            {
                if (controlModes[i].GetType() == typeof(HeliMode))
                {
                    ((HeliMode)controlModes[i]).ForceTakeoff();
                }
            }
        }

        /// <summary>
        /// Reports the first HeliMode found; with no helicopter mode it returns true.
        /// </summary>
        public bool HeliIsAirborne()
        {
            for (int i = 0; i < controlModes.Length; i++)
            {
                if (controlModes[i].GetType() == typeof(HeliMode))
                {
                     return ((HeliMode)controlModes[i]).HeliIsAirborne();
                }
            }
            return true;
        }

        /// <summary>
        /// Passenger count of the first HeliMode, or 0 when there is none.
        /// </summary>
        public int HeliCurrentPassengers()
        {
            for (int i = 0; i < controlModes.Length; i++)
            {
                if (controlModes[i].GetType() == typeof(HeliMode))
                {
                    return ((HeliMode)controlModes[i]).GetPassengersCount();
                }
            }
            return 0;
        }

        /// <summary>
        /// Rebuilds the bar buttons and clears every player's selection first, since old indices
        /// would point into the replaced displayModes. Hotkeys follow button order.
        /// </summary>
        public void GenerateButtons(ControlMode.ModeType filterType, MissionType missionType, bool hasCatbird)
        {
            catbirdActive = hasCatbird;
            DeselectAll();
            List<ControlMode> barModes = new List<ControlMode>();
            for (int i = 0; i < controlModes.Length; i++)
            {
                if (controlModes[i] != null && controlModes[i].IsAvailable)
                {
                    // A mode whose mission filters do not match is switched off permanently. A
                    // mode that only fails the type filter is merely left off the bar.
                    if (Helpers.MissionCompare(controlModes[i].missionfilters, missionType))
                    {
                        if (ModeCompare(controlModes[i].modetype, filterType))
                        {
                            barModes.Add(controlModes[i]);
                        }
                    }
                    else
                        controlModes[i].SetAvailable(false);
                }
            }

            // The catbird button is created here, outside controlModes, so Update and Draw3D reach
            // it through the last displayModes slot.
            if (hasCatbird)
            {
                ControlMode mode = new CatbirdMode();
                mode = InitializeMode(mode);
                barModes.Add(mode); 
            }

            displayModes = barModes.ToArray();
            for (int i = 0; i < displayModes.Length; i++)
            {
                displayModes[i].hotkeyNumber = i;
            }       
            PositionControlButtons(false);
        } 

        /// <summary>
        /// With more than 10 buttons the row starts near the left edge. Otherwise it starts left of
        /// centre by (maxButtons / 2 - 1) gaps, using integer division. For example, with 8 buttons
        /// and a 60-pixel sprite, GAP is 64 and the start is VideoWidth/2 - 192.
        /// </summary>
        public int buttonStartX()
        {
            int maxButtons = Constants.UI_CONTROLBOX_BUTTONS;
            int GAP = BUTTONGAP + Sprites.menu.modebutton.rectangle.Width;

            if (displayModes.Length > 10)
                return Sprites.menu.modebutton.rectangle.Width / 2 + 14;
            else
                return Constants.optionsData.VideoWidth / 2 - GAP * (maxButtons / 2 - 1);
        }

        /// <summary>
        /// Lays buttons left to right one GAP apart at the bar's vertical centre and calls
        /// Initialize on each. A new row starts 60 pixels higher when X reaches 200 pixels from the
        /// right edge.
        /// </summary>
        public void PositionControlButtons(bool hasDoneButton)
        {
            int SCRH = Constants.optionsData.VideoHeight;
            int GAP = BUTTONGAP + Sprites.menu.modebutton.rectangle.Width;
            int X = buttonStartX();
            int Y = SCRH - Constants.BARHEIGHT / 2;
            for (int i = 0; i < displayModes.Length; i++)
            {           
                displayModes[i].SetPosition(X, Y);
                displayModes[i].Initialize();                            
                X += GAP;
                if (X >= Constants.optionsData.VideoWidth - 200)
                {
                    X = buttonStartX();
                    Y -= 60;
                }
            }

            // With a done button, the last entry keeps its row but is pulled to the right margin.
            if (hasDoneButton)
            {
                int SCRW = Constants.optionsData.VideoWidth;
                displayModes[displayModes.Length - 1].SetPosition(SCRW - DONEBUTTONMARGIN, displayModes[displayModes.Length - 1].PositionY);
            }            
        } 

        /// <summary>
        /// After this, methods that loop over displayModes must not run until GenerateButtons or
        /// AddDoneButton sets it again.
        /// </summary>
        public void ClearButtons()
        {
            displayModes = null; 
        }

        /// <summary>
        /// Appends a done button that calls doneEvent when selected. Existing buttons keep their
        /// indices, so current selections stay valid.
        /// </summary>
        public void AddDoneButton(EventHandler<EventArgs> doneEvent)
        {          
            if (displayModes != null && displayModes.Length > 0)
            { 
                ControlMode[] modes = new ControlMode[displayModes.Length + 1];
                for (int i = 0; i < displayModes.Length; i++)
                    modes[i] = displayModes[i];
                int X = Constants.optionsData.VideoWidth;
                int buttonX = X - DONEBUTTONMARGIN;
                // The done button shares the first button's row.
                int Y = modes[0].PositionY;
                DoneButton button = new DoneButton();
                button.OnSelect += doneEvent;           
                button.SetPosition(buttonX, Y);
                button.SetMissionTip(GetDonebuttonString());
                modes[modes.Length - 1] = button;
                displayModes = modes;
            }
            else
            {
                // With no other buttons, the done button sits 128 pixels from the right edge at
                // the bar's centre height, and selections are cleared because old indices no
                // longer match.
                int SCRW = Constants.optionsData.VideoWidth;
                int SCRH = Constants.optionsData.VideoHeight;
                int buttonX = SCRW - 128;
                int Y = SCRH - Constants.BARHEIGHT / 2;
                DoneButton button = new DoneButton();
                button.OnSelect += doneEvent;
                button.SetPosition(buttonX, Y);
                button.SetMissionTip(GetDonebuttonString());
                displayModes = new ControlMode[] { button };
                DeselectAll();
            }
        }

        /// <summary>
        /// Picks the tooltip for the done button. Scorched-earth missions name only the Zed goal.
        /// Player one's first mission, outside the demo option, names only the rescue goal. Every
        /// other case offers both goals.
        /// </summary>
        private string[] GetDonebuttonString()
        {
            if (ownerCity.missiontype == MissionType.scorchedEarth)
                return new string[] { "Start the mission!", "",
                 "MISSION OBJECTIVE:", "Destroy all Zed before", "nightfall."};
            else if (ownerGeoscape.player1.MissionCount <= 0 && !Constants.optionsData.IsPaxDemo)
            {
                return new string[] { "Start the mission!", "",
                    "MISSION OBJECTIVE:", 
                    string.Format("Rescue at least {0} civilians.", ownerCity.RescueThreshold) };
            }
            else
            {
                return new string[] { "Start the mission!", "",
                    "MISSION OBJECTIVE:", 
                    string.Format("Rescue at least {0} civilians", ownerCity.RescueThreshold), "", 
                    "               - OR -", "", 
                    "Destroy all Zed before", "nightfall."};
            }
        }

        /// <summary>
        /// True when every flag bit of type2 is also set in type1. For example, a mode typed A|B
        /// passes filter B but fails A|C, and a zero filter passes every mode.
        /// </summary>
        private bool ModeCompare(ControlMode.ModeType type1, ControlMode.ModeType type2)
        {
            if ((type1 & type2) == type2)
                return true;
            return false;
        }

        /// <summary>
        /// Catbird points go to every displayed button.
        /// </summary>
        public void AddCatbirdPoints(int amount)
        {
            for (int i = 0; i < displayModes.Length; i++)
                displayModes[i].OnAddCatbirdpoints(amount);
        }

        /// <summary>
        /// Advances every control mode; the catbird button is not in controlModes and is updated
        /// separately from the last display slot.
        /// </summary>
        public void Update(float elapsedTime, float gameTime, World world, CityScape.CityScapeState cityState)
        {
            for (int i = 0; i < controlModes.Length; i++)
            {
                controlModes[i].Update(elapsedTime, gameTime, world);
            }
            if (catbirdActive)
                displayModes[displayModes.Length - 1].Update(elapsedTime, gameTime, world);
        }

        /// <summary>
        /// Moves this player's selection one step in the given direction to the next button no
        /// player holds, wrapping around. A zero direction or no free button does nothing.
        /// </summary>
        private void SelectNext(int playerindex, int dir)
        {
            if (dir == 0)
                return;
            int startIndex = activeModes[playerindex];
            int nextAvailable = GetAvailableMode(startIndex, dir);
            if (nextAvailable < 0)
                return;

            Assets.screenManager.audiomanager.PlaySound("clicktiny");
            SelectMode(nextAvailable, playerindex);
        }

        /// <summary>
        /// Scans from startIndex and wraps. For example, with four buttons where this player holds
        /// 1 and another holds 2, a forward step skips 1 and 2 and returns 3. With nothing held,
        /// startIndex is -1: a forward scan begins at 0, and a backward scan falls through to the
        /// last button.
        /// </summary>
        private int GetAvailableMode(int startIndex, int dir)
        {
            if (dir > 0)
            {
                for (int i = startIndex; i < displayModes.Length; i++)
                {
                    if (!isModeActive(i))
                        return i;
                }
                for (int i = 0; i < displayModes.Length; i++)
                {
                    if (!isModeActive(i))
                        return i;
                }
            }
            else if (dir < 0)
            {
                // startIndex is included because isModeActive rejects it when the same player
                // already holds it.
                for (int i = startIndex; i >= 0; i--)
                {
                    if (!isModeActive(i))
                        return i;
                }
                for (int i = displayModes.Length - 1; i >= 0; i--)
                {
                    if (!isModeActive(i))
                        return i;
                }
            }

            // Every button is held by some player.
            return -1;
        }

        /// <summary>
        /// While idle, handles each control type's deselect, previous and next presses, then number
        /// keys, hover and per-mode input. In the other phases it only advances the bar animation.
        /// </summary>
        public void UpdateInput(float elapsedTime, InputManager inputManager, World world, CityScape.CityScapeState cityState)
        {
            if (controlboxState == ControlBoxState.idle)
            {                
                bool play = false;
                // Deselect takes priority over previous and next for the same control type in one
                // frame.
                for (int i = 0; i < inputManager.GetControltypeCount; i++)
                {
                    if (inputManager.DeselectPress(i))
                    {
                        if (activeModes[i] >= 0)
                        {
                            play = true;
                            displayModes[activeModes[i]].Deactivate();
                        }
                        activeModes[i] = -1;
                    }
                    else if (inputManager.PreviousPress(i))
                        SelectNext(i, -1);
                    else if (inputManager.NextPress(i))
                        SelectNext(i, 1);
                }
                // One sound for however many players deselected this frame.
                if (play)
                    Assets.screenManager.audiomanager.PlaySound("minedelete");
                
                UpdateOrderInput(elapsedTime, inputManager, world, cityState);
            }
            else if (controlboxState == ControlBoxState.lowering)
            {
                // stateTransition times the phase while barTransition falls from 1 toward 0 at the
                // same rate.
                stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, LOWERTIME));
                barTransition = Helpers.Clamp(barTransition - Helpers.GetDelta(elapsedTime, LOWERTIME));
                if (stateTransition >= 1.0f)
                {
                    stateTransition = 0.0f;
                    controlboxState = ControlBoxState.waitingLowered;
                    // The state is already waitingLowered when the callback runs, so the callback
                    // may call LowerControlbox or Activate again.
                    if (OnLowered != null)
                        OnLowered(this, new EventArgs()); 
                }
            }
            else if (controlboxState == ControlBoxState.waitingLowered)
            {
                // Pause with the bar fully hidden before rising begins.
                stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, WAITTIME));          
                if (stateTransition >= 1.0f)
                {
                    stateTransition = 0.0f;
                    controlboxState = ControlBoxState.rising;                 
                }
            }
            else if (controlboxState == ControlBoxState.rising)
            {
                // The phase ends after RAISETIME, while the bar climbs at the LOWERTIME rate.
                stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, RAISETIME));
                barTransition = Helpers.Clamp(barTransition + Helpers.GetDelta(elapsedTime, LOWERTIME));

                if (stateTransition >= 1.0f)
                {
                    // The callback fires before the switch to idle, so input starts on the
                    // following frame.
                    if (OnRaised != null)
                        OnRaised(this, new EventArgs());                 
                    stateTransition = 0.0f;
                    controlboxState = ControlBoxState.idle;
                }
            }    
        }

        /// <summary>
        /// Number keys select for player slot 0 only, with 0 mapping to the tenth button. Hover and
        /// per-mode input run afterwards, so a key choice made this frame is already active during
        /// them.
        /// </summary>
        private void UpdateOrderInput(float elapsedTime, InputManager inputManager, World world, CityScape.CityScapeState cityState)
        {
            if (inputManager.Press1)
                SelectMode(0, 0);
            if (inputManager.Press2)
                SelectMode(1, 0);
            if (inputManager.Press3)
                SelectMode(2, 0);
            if (inputManager.Press4)
                SelectMode(3, 0);
            if (inputManager.Press5)
                SelectMode(4, 0);
            if (inputManager.Press6)
                SelectMode(5, 0);
            if (inputManager.Press7)
                SelectMode(6, 0);
            if (inputManager.Press8)
                SelectMode(7, 0);
            if (inputManager.Press9)
                SelectMode(8, 0);
            if (inputManager.Press0)
                SelectMode(9, 0);   
            UpdateHover(elapsedTime, inputManager); 
            UpdateModes(elapsedTime, inputManager, world, cityState);
        }

        /// <summary>
        /// Gives each button its base input and the cursor cell of the player holding it, or (0,0)
        /// when no one holds it.
        /// </summary>
        private void UpdateModes(float elapsedTime, InputManager inputManager, World world, CityScape.CityScapeState cityState)
        {
            for (int i = 0; i < displayModes.Length; i++)
            {
                Point cursorPos = new Point(0,0);
                int controllingPlayer = GetControllingPlayer(i);
                if (controllingPlayer >= 0)  
                    cursorPos = Helpers.GetCursorPos(controllingPlayer, world);
                int SelectPress = inputManager.SelectPress;
                // Both values are read as a player index, with negative meaning no press this
                // frame.
                int DeselectPress = inputManager.GetActionPress; 

                bool isActiveMode = displayModes[i].UpdateBaseInput(elapsedTime, isModeActive(i), inputManager, cursorPos.X, cursorPos.Y, world, SelectPress);                
                
                // When the button reports true, a select press hands it to the pressing player;
                // otherwise an action press clears it.
                if (isActiveMode)
                {
                    if (SelectPress >= 0)
                        SelectMode(i, SelectPress); 
                    else if(DeselectPress >= 0)
                        ClearMode(i, DeselectPress); 
                }
            }
        }

        /// <summary>
        /// For players not in the middle of placing, finds the nearest button under their pointer,
        /// switches the cursor shape on changes and lets their select press pick it. Focused
        /// buttons then ease their hover highlight in over 0.15 seconds.
        /// </summary>
        private void UpdateHover(float elapsedTime, InputManager inputManager)
        {
            bool[] focusedByPlayers = new bool[displayModes.Length];
            for (int i = 0; i < activeModes.Length; i++)
            {
                // A player whose held mode is placing is skipped, so their clicks go to the mode
                // and not to the bar.
                if(activeModes[i] < 0 || !displayModes[activeModes[i]].isCurrentlyPlacing())
                {
                    int closest = GetHoverItem(i);
                    hoverModes[i] = closest;
                    if (closest >= 0)
                    { 
                        for(int j = 0; j < displayModes.Length; j++)
                        {
                            if(j == closest)
                                focusedByPlayers[j] = true;
                        }
                    }
                    // Only changes in the hovered button change the cursor, so the call is not
                    // repeated every frame.
                    if (lastHover[i] != closest)
                    {
                        if (closest >= 0)
                            Assets.screenManager.ChangeCursor(ScreenManager.MouseCursor.finger, i);
                        else
                            Assets.screenManager.ChangeCursor(ScreenManager.MouseCursor.normal, i);
                        lastHover[i] = closest;
                    }

                    // Fires only when the pressing player is this slot; SelectMode ignores -1 when
                    // nothing is hovered.
                    int press = inputManager.SelectPress;
                    if (press == i && press >= 0)
                    {
                        SelectMode(closest, press);
                        Assets.screenManager.ChangeCursor(ScreenManager.MouseCursor.normal, i);
                        lastHover[i] = -1;
                    }
                }
            }

            // Unfocused buttons drop straight back to 0 rather than fading out.
            for (int i = 0; i < displayModes.Length; i++)
            {
                if (focusedByPlayers[i])
                    displayModes[i].hoverTransition = Helpers.Clamp(displayModes[i].hoverTransition + Helpers.GetDelta(elapsedTime, 0.15f));
                else
                    displayModes[i].hoverTransition = 0.0f;
            }
        }

        /// <summary>
        /// Returns the button closest to this player's pointer within HOVERTOLERANCE, or -1. The
        /// button the player already holds is skipped, as is everything once the level is done.
        /// </summary>
        private int GetHoverItem(int playerIndex)
        {
            if (ownerCity.levelIsDone)
                return -1;

            int closest = int.MaxValue;
            int hoverIndex = -1;
            for (int i = 0; i < displayModes.Length; i++)
            {
                // The held button is excluded so hovering it never reselects it.
                if (activeModes[playerIndex] != i)
                {
                    int distance = displayModes[i].GetDistanceTo(Assets.screenManager.inputmanager.GetMousePos(playerIndex).X,
                        Assets.screenManager.inputmanager.GetMousePos(playerIndex).Y);
                    if (distance <= Constants.HOVERTOLERANCE)
                    {
                        if (distance < closest)
                        {
                            closest = distance;
                            hoverIndex = i;
                        }
                    }
                }
            }
            return hoverIndex; 
        }

        /// <summary>
        /// Only clears the indices; the previously held modes are not deactivated here.
        /// </summary>
        public void DeselectAll()
        {
            for (int i = 0; i < activeModes.Length; i++)
                activeModes[i] = -1;
        } 

        public void DeselectAll(int playerIndex)
        {
            activeModes[playerIndex] = -1;
        }

        /// <summary>
        /// Out-of-range indices are ignored; the mode clears itself regardless of which player
        /// asked.
        /// </summary>
        private void ClearMode(int index, int playerIndex)
        {
            if (index < 0 || index > displayModes.Length - 1)
                return;
            displayModes[index].ClearMode();
        }

        /// <summary>
        /// Gives the button to the player and deactivates their previous one first. A button
        /// already held by anyone, including this player, is left unchanged.
        /// </summary>
        private void SelectMode(int index, int playerIndex)
        {
            if (index < 0 || index > displayModes.Length - 1)
                return;
            if (isModeActive(index))
                return;
             
            if (activeModes[playerIndex] >= 0)
                displayModes[activeModes[playerIndex]].Deactivate();
            
            activeModes[playerIndex] = index;           
            displayModes[index].Activate(playerIndex, new GenericArgs()); 
        } 

        /// <summary>
        /// Draws the 3D parts of every mode, plus the catbird button that sits outside
        /// controlModes.
        /// </summary>
        public void Draw3D(CityScape.CityScapeState cityState)
        { 
            if (controlModes == null)
                return;
            for (int i = 0; i < controlModes.Length; i++)
            {
                controlModes[i].Draw3D();
            }
            if (catbirdActive)
                displayModes[displayModes.Length - 1].Draw3D(); 
        }

        public void DrawLines()
        {
            if (controlModes == null)
                return;
            for (int i = 0; i < controlModes.Length; i++)
            {
                controlModes[i].DrawLines();
            }
        }
 
        /// <summary>
        /// Modes are drawn before the bar, so the bar is painted over them.
        /// </summary>
        public void Draw(float elapsedTime)
        {
            DrawModes(elapsedTime);
            DrawBar(barTransition);
        }

        private void DrawModes(float elapsedTime)
        {
            for (int i = 0; i < controlModes.Length; i++)
            {
                controlModes[i].DrawHoverCircle();
                controlModes[i].Draw(elapsedTime);
            }
        }

        /// <summary>
        /// The bar and everything on it share the offset y, so the buttons and selection arrows
        /// slide with the bar as transition moves between 0 and 1.
        /// </summary>
        private void DrawBar(float transition)
        {
            int SCRH = Constants.optionsData.VideoHeight;
            int SCRW = Constants.optionsData.VideoWidth;        
            float y = Helpers.Lerp(Constants.BARHEIGHT, 0, transition);
            Vector2 barpos = new Vector2(0, SCRH - Constants.BARHEIGHT + y);

            //draw back bar
            Assets.screenManager.drawmanager.Draw(Sprites.blank, barpos, new Color(68, 87, 45), 0.0f,
               new Vector2(0,0), new Vector2(SCRW, Constants.BARHEIGHT));

            //draw tape
            for (int i = 0; i < Constants.optionsData.VideoWidth; i += Sprites.paper.line1.rectangle.Width)
            {         
                // Repeats the tape sprite across the full width at half-transparent black.
                Assets.screenManager.drawmanager.Draw(Sprites.paper.line1, barpos + new Vector2(i, 0), new Color(0,0,0, 128), 0.0f, 
                    1.0f, TextAlign.leftTop, new Vector2(0, 0));
            }

            //draw empty buttons
            int maxButtons = 7;
            int GAP = BUTTONGAP + Sprites.menu.modebutton.rectangle.Width;
            Vector2 Pos = new Vector2(buttonStartX(), Constants.optionsData.VideoHeight - Constants.BARHEIGHT / 2 + y);
            for (int i = 0; i < maxButtons; i++)
            { 
                // Always draws seven empty frames at half transparency, rotating every other one
                // by about half a turn.
                Assets.screenManager.drawmanager.Draw(Sprites.menu.modeEmptyFrame, 
                    Pos, 
                    new Color(0, 0, 0, 128), i % 2 == 0? 0.0f : 3.14f, 1.0f);
                Pos.X += GAP;
            } 
            
            // Each displayed button draws itself with the bar offset, and a held button gets an
            // arrow 22 pixels below its centre.
            for (int i = 0; i < displayModes.Length; i++)
            {              
                displayModes[i].DrawBarButton(y, i); 
                if (isModeActive(i))
                    Assets.screenManager.drawmanager.Draw(Sprites.menu.modearrow,
                        new Vector2(displayModes[i].PositionX, displayModes[i].PositionY + 22 + y),
                        Color.White, 0.0f, 1.0f);
            }
        }        
     
        /// <summary>
        /// Each player holding a button lets that mode draw the pointer.
        /// </summary>
        public void DrawMouseCursor(float elapsedTime)
        {
            for (int i = 0; i < activeModes.Length; i++)
            {
                if (activeModes[i] >= 0 && displayModes[activeModes[i]] != null)
                {
                    displayModes[activeModes[i]].DrawMouseCursor(elapsedTime);
                }
            }
        }
    }
}
