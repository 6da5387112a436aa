/*
 * Control mode for an evacuation helicopter. In the planning phase the landing zone follows the
 * cursor until a select press fixes it. In the action phase the landing zone can be moved with the
 * action input, and the owned Helicopter is simulated toward it. The helicopter's lowering and
 * leaving events switch the single emergency-takeoff button on and off, and that button, the T key
 * and ForceTakeoff all end a landing. The mode also keeps a save slot for the landing zone,
 * reports readiness and XP, and draws the pad, the selector, the gather radius and help lines.
 */
using System;
using SFML.Window;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The landing zone is held as tile coordinates. Every world position is found by multiplying
    /// by TILESIZE.
    /// </summary>
    class HeliMode : ControlMode
    {
        Helicopter helicopter;

        /// <summary>
        /// The nearest valid tile to the cursor, refreshed on each UpdateInput. It is null after
        /// Reset until the next input update.
        /// </summary>
        Point cursorSpot;
        /// <summary>
        /// -1 on either axis means no landing zone has been placed.
        /// </summary>
        int destinationX = -1; int destinationY = -1;
        /// <summary>
        /// -1 means nothing has been saved, and OnRestorePositions then does nothing.
        /// </summary>
        int save_X = -1; int save_Y = -1;
        /// <summary>
        /// Goes from 0 up to 1 after each placement and drives the shrinking pad and selector
        /// animations.
        /// </summary>
        float sizeTransition;

        #region Constructor

        /// <summary>
        /// The constructor for the unit.
        /// </summary>
        public HeliMode() : base()
        {
            missionFilters = MissionType.rescue;
            modeColor = Constants.HELICOLOR;
            // Cuts the configured name to at most 23 characters, so a 30-character name keeps its
            // first 23. If the name is null or empty, squadName is left unset.
            if (!String.IsNullOrEmpty(Constants.HELI_NAME))
                squadName = Constants.HELI_NAME.Substring(0, Math.Min(Constants.HELI_NAME.Length, 23));
            associatedGoodie = new GdHeli();
            name = Resources.heliName;
            buttonColor = Constants.HELICOLOR;

            modeType = ModeType.Fortification | ModeType.Useable;
            hovertipDescription = "Air unit. Transports civilians to safety.\n\n" +
                "Helicopter will gather civilians within a specified radius. Right-click to reposition the landing zone.";
            InitializeHovertip();
            
            helicopter = new Helicopter();
            // The helicopter reports when it starts lowering and when it starts leaving, and these
            // handlers turn the takeoff button on and off.
            helicopter.SetStartLoweringEvent(new EventHandler<GenericArgs>(OnStartLowering));
            helicopter.SetStartLeavingEvent(new EventHandler<GenericArgs>(OnStartLeaving));

            ActionButton act = new ActionButton(new string[] { "Emergency takeoff", "Order pilot to leave the area." }, "T");
            act.Selected += new EventHandler<EventArgs>(OnManualTakeoff);
            act.SetSprite(Sprites.helicopter.takeoff);
            // The button starts disabled and is only enabled once the helicopter begins lowering.
            act.SetActive(false);
            actionButtons = new ActionButton[] { act };

            // Index 0 is arrival time and index 1 is load time. Reset depends on this order when
            // it calls SetStats.
            upgradeables = new Upgradeable[] {
                new Upgradeable("Arrival Time", Constants.STAT_HELI_ARRIVALTIME,
                    new string[] {"Time needed to", "fly in and land."}, 
                    null, new string[] { "Left-click to upgrade", "arrival time." }, Resources.UNIT_SECONDS),
                new Upgradeable("Load Time", Constants.STAT_HELI_LOADTIME, 
                    new string[] {"Time needed to", "load one evacuee."}, 
                    null, new string[] { "Left-click to upgrade", "load time." }, Resources.UNIT_SECONDS),
                };
        }
        #endregion

        #region Save/Restore Positions
        /// <summary>
        /// Saves the current positions.
        /// </summary>
        public override void OnSavePositions()
        {
            save_X = destinationX;
            save_Y = destinationY;
        }

        /// <summary>
        /// Resets to the positions on the last save.
        /// </summary>
        public override void OnRestorePositions()
        {
            if (save_X < 0 || save_Y < 0)
                return;

            // Restores both coordinates and sends the beacon again so the helicopter heads to the
            // restored spot.
            destinationX = save_X;
            destinationY = save_Y;
            helicopter.SetNewBeacon(destinationX, destinationY);
        }

        /// <summary>
        /// Clears the saved positions out.
        /// </summary>
        public override void OnClearSavePositions()
        {
            save_X = -1;
            save_Y = -1;
        }
        #endregion

        private void OnStartLowering(object sender, EventArgs e)
        {
            actionButtons[0].SetActive(true);
        }

        private void OnStartLeaving(object sender, EventArgs e)
        {
            actionButtons[0].SetActive(false);
        }

        private void OnManualTakeoff(object sender, EventArgs e)
        {
            // Disables the button before the takeoff so it cannot be triggered twice; the T key
            // path in Update comes through here too.
            actionButtons[0].SetActive(false);
            helicopter.ManualTakeoff();
        }

        public override void VictoryCleanup()
        {
            helicopter.VictoryCleanup();
            actionButtons[0].SetActive(false);
        }

        public override string ReadyForAction()
        {
            // Returns a label only when the mode is available and no landing zone is placed; null
            // means nothing is outstanding.
            if (!isAvailable)
                return null;

            if (destinationX < 0 || destinationY < 0)
                return "Evac Helicopter";
            return null;
        }

        public override string GetXPString()
        {
            return Resources.xpRescues;
        }

        public override int GetXP(GenericArgs e)
        {
            // XP is the city's total count of people rescued, not a count kept by this helicopter.
            return OwnerBox.OwnerCity.PeopleRescued;
        }

        public int GetPassengersCount()
        {
            return helicopter.PassengersLoaded;
        }

        public override void OnLostFocus()
        {
            helicopter.OnLostFocus();
        }

        public override void Reset()
        {
            base.Reset();
            // Clears the cursor and landing zone, resets the helicopter, then applies the current
            // upgrade values. Load time comes first and arrival time second.
            cursorSpot = null;
            destinationX = -1;
            destinationY = -1;
            helicopter.Reset();
            helicopter.SetStats(upgradeables[1].GetCurrentValue(), upgradeables[0].GetCurrentValue(), OwnerGeoscape.player1);
        }

        /// <summary>
        /// Returns the tiles that the mode is occupying, on this map.
        /// </summary>
        /// <returns></returns>
        public override Point[] GetOccupiedTiles()
        {
            // Always returns one point, even when no landing zone is placed, in which case the
            // point is (-1,-1).
            Point[] pt = new Point[1];
            pt[0] = new Point(destinationX, destinationY);
            return pt;
        }

        /// <summary>
        /// Sets the custom event for when the helicopter is ready to take off.
        /// </summary>
        /// <param name="liftoffEvent"></param>
        public void SetLiftoffEvent(EventHandler<GenericArgs> liftoffEvent)
        {
            helicopter.SetLiftoffEvent(liftoffEvent);
        }

        /// <summary>
        /// Sets the custom event for when a scientist is rescued.
        /// </summary>
        /// <param name="rescueEvent"></param>
        public void SetRescueEvent(EventHandler<GenericArgs> rescueEvent)
        {
            helicopter.SetScientistRescueEvent(rescueEvent);
        }

        /// <summary>
        /// Forces an immediate takeoff.
        /// </summary>
        public void ForceTakeoff()
        {
            helicopter.ForceTakeoff();
        }

        public bool HeliIsAirborne()
        {
            return helicopter.IsAirborne;
        }

        public override void Deactivate()
        {
            // Only clears the landing zone during planning. Deactivating during action leaves the
            // helicopter's destination unchanged.
            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning)
                return;
            destinationX = -1;
            destinationY = -1;
        }

        #region Update
        /// <summary>
        /// Update for input.
        /// </summary>
        /// <param name="elapsedTime"></param>
        /// <param name="inputManager"></param>
        /// <param name="cursorX"></param>
        /// <param name="cursorY"></param>
        /// <param name="world"></param>
        protected override void UpdateInput(float elapsedTime, 
            InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // Gets the occupancy grid from the owner box, passing this mode's own tile, then snaps
            // the cursor to the closest valid spot given that grid.
            bool[,] occupiedTiles = OwnerBox.GetOccupiedTiles(GetOccupiedTiles());
            
            cursorSpot = Helpers.GetClosestValidSpot(cursorX, cursorY, world, occupiedTiles);

            HandleInput(elapsedTime, inputManager, cursorX, cursorY, world);
        }

        /// <summary>
        /// Update for planning.
        /// </summary>
        /// <param name="elapsedTime"></param>
        /// <param name="inputManager"></param>
        /// <param name="cursorX"></param>
        /// <param name="cursorY"></param>
        /// <param name="world"></param>
        protected override void UpdateInputPlanning(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // During planning the landing zone follows cursorSpot every frame. This relies on
            // UpdateInput having set cursorSpot before this runs.
            MoveLZ(cursorSpot.X, cursorSpot.Y);

            if (inputManager.OnSelectPress(PlayerIndex) && !OwnerBox.OwnerCity.filterwindow.isActive)
            {
                if (Helpers.MouseOnControlBar(PlayerIndex) == true)
                    return;

                // Ignores the click until the activation animation has finished. Confirming
                // deselects the mode, which freezes the landing zone where it last followed the
                // cursor.
                if (ActivateTransition >= 1.0f)
                {
                    sizeTransition = 0.0f;
                    OwnerBox.DeselectAll(PlayerIndex);

                    //Audio
                    Assets.screenManager.particlemanager.DoSmokeRing(destinationX * Constants.TILESIZE, destinationY * Constants.TILESIZE, 1.0f);
                    Assets.screenManager.audiomanager.PlaySound("click");
                }
            }
        }

        public override bool isCurrentlyPlacing()
        {
            if (IsActive && OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
                return true;
            return false;
        }

        protected override bool isBarButtonClickable()
        {
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning && IsActive)
                return false;
            return true;
        }

        protected override void UpdateInputAction(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // In the action phase the landing zone moves only on the action press, not every frame
            // as in planning.
            if (inputManager.ActionPress(PlayerIndex))
            {
                if (Helpers.MouseOnControlBar(PlayerIndex) == true)
                    return;

                MoveLZ(cursorSpot.X, cursorSpot.Y);

                sizeTransition = 0.0f;

                //Audio
                if (helicopter.IsEntering)
                    Assets.screenManager.audiomanager.PlaySound("transport", Helpers.RandFloat(0.9f, 1.1f));
                else
                    Assets.screenManager.audiomanager.PlaySound("click");
            }
        }

        private void MoveLZ(int x, int y)
        {
            destinationX = x;
            destinationY = y;
            helicopter.SetNewBeacon(x, y);
        }
        

        /// <summary>
        /// Updates the helicopter.
        /// </summary>
        /// <param name="elapsedTime"></param>
        /// <param name="gameTime"></param>
        /// <param name="world"></param>
        public override void Update(float elapsedTime, float gameTime, World world)
        {
            // The helicopter is simulated only once a landing zone exists and planning is over. It
            // gets the game's time scale so it follows speed-ups.
            if (destinationX >= 0 && destinationY >= 0 && OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning)
            {
                helicopter.Update(elapsedTime, gameTime, world, destinationX, destinationY,
                    OwnerBox.OwnerCity.cityState, OwnerBox.OwnerCity.gamemessagemanager, OwnerBox.OwnerCity.OwnerGeoscape.player1.TimeScale);
            }

            // The T key gives the same manual takeoff as the action button, but only in the action
            // phase.
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.action && Assets.screenManager.inputmanager.PressT == true)
                OnManualTakeoff(null, null);

            // Grows toward 1 and is clamped. It is reset to 0 by each placement so the animations
            // replay.
            sizeTransition = Helpers.Clamp(sizeTransition + Helpers.GetDelta(elapsedTime, 0.2f));
            base.Update(elapsedTime, gameTime, world);
        }
        #endregion
        #region Drawing
        /// <summary>
        /// Gets the distance of the control mode to the mouse.
        /// </summary>
        /// <param name="mouseX"></param>
        /// <param name="mouseY"></param>
        /// <returns></returns>
        public override int GetDistanceTo(int mouseX, int mouseY)
        {
            // Only both coordinates being negative counts as unplaced here. The value returned
            // otherwise is a squared distance, so callers must compare it with squared values.
            if (destinationX < 0 && destinationY < 0)
                return Int32.MaxValue;

            //If the unit has already been placed
            Vector2 worldPos = Helpers.GetCoordsFromWorld(destinationX * Constants.TILESIZE, destinationY * Constants.TILESIZE, false);

            return Helpers.GetDistanceSquared(mouseX, mouseY, (int)worldPos.X, (int)worldPos.Y);
        }

        /// <summary>
        /// Draws the squad in 3D.
        /// </summary>
        public override void Draw3D()
        {
            helicopter.Draw();
        }

        /// <summary>
        /// Draws the squad's fog of war follow lines.
        /// </summary>
        public override void DrawLines()
        {
            helicopter.DrawLines();
        }

        public override void GetPosition(out float x, out float y, out float z)
        {
            // z is fixed at 1; x and y are the landing zone tile in world units.
            x = destinationX * Constants.TILESIZE;
            y = destinationY * Constants.TILESIZE;
            z = 1;
        }


        /// <summary>
        /// Draw the mode's UI.
        /// </summary>
        public override void Draw(float elapsedTime)
        {
            // The cursor selector is drawn only outside planning and only when the mouse is not
            // over the control bar.
            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning
                && Helpers.MouseOnControlBar(PlayerIndex) == false)
                DrawSelector();

            // After the level is done, only the selector above may still be drawn.
            if (OwnerBox.OwnerCity.levelIsDone)
                return;

            helicopter.DrawUI();

            // While placing in planning with the mouse on the control bar, nothing further is
            // drawn, which hides the pad and the help line.
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning
                && Helpers.MouseOnControlBar(PlayerIndex) == true && IsActive == true)
                return;

            const int step = 4;

            if (destinationX >= 0 && destinationY >= 0)
            {
                Vector2 worldPos = Helpers.GetCoordsFromWorld(destinationX * Constants.TILESIZE, destinationY * Constants.TILESIZE);

                // Blinks while active and settled. At step 4, worldTimer 1.1 gives 4, which is
                // even, so the pad is drawn; 1.3 gives 5, which is odd, so it is hidden. The pad
                // always shows while growing or when the mode is inactive.
                if ((int)(Constants.worldTimer * step) % 2 == 0 || sizeTransition < 1.0f || IsActive == false)
                {
                    // The pad starts six times its size and shrinks to normal as sizeTransition
                    // reaches 1.
                    float tempScale = Helpers.Lerp(6.0f, 1.0f, sizeTransition);
                    Assets.screenManager.drawmanager.Draw(Sprites.helicopter.landingPad, worldPos, Constants.HELICOLOR,
                        Helpers.Pulse(0.05f, step), tempScale);
                }

                if (IsActive)
                {
                    Vector2 PosHoloBase = Helpers.GetCoordsFromWorld(destinationX * Constants.TILESIZE, destinationY * Constants.TILESIZE);
                    Assets.screenManager.drawmanager.Draw(Sprites.menu.dottedCircle64, PosHoloBase, Constants.UICOLOR, Constants.worldTimer * -0.5f, 0.8f, BlendMode.Add);

                    // The full-strength gather radius appears only while placing in planning.
                    // Hovering shows it at half alpha.
                    if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
                        DrawRadius(worldPos, 1.0f);
                }

                if (IsHovering || hoverTransition > 0.0f)
                    DrawRadius(worldPos, 0.5f);
            }
            DrawSquadNumber();

            if (Helpers.MouseOnControlBar(PlayerIndex) == true)
                return;

            // Picks one help line by phase: repositioning during action or placing during
            // planning. Nothing is shown when the mode is inactive.
            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning && IsActive == true)
            {
                Assets.screenManager.drawmanager.DrawHelpline("Right-click to reposition landing zone", ActivateTransition);
                return;
            }

            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning && IsActive == true)
            {
                Assets.screenManager.drawmanager.DrawHelpline("Left-click to place landing zone", ActivateTransition);
                return;
            }
        }

        private void DrawSquadNumber()
        {
            if (Constants.optionsData.squadnumbers == false)
                return;

            if (helicopter == null)
                return;
            if (destinationX < 0 || destinationY < 0)
                return;

            int x = destinationX * Constants.TILESIZE;
            int y = destinationY * Constants.TILESIZE;

            Vector2 worldpos = Helpers.GetCoordsFromWorld(x, y, 1.0f, true);
            // The squad hotkey is drawn 24 units up and left of the landing zone.
            worldpos.X -= 24;
            worldpos.Y -= 24;
            DrawSquadHotkey(worldpos);
        }

        private void DrawSelector()
        {
            if (IsActive == false)
                return;

            if (cursorSpot == null)
                return;

            // The selector shrinks from scale 3 to 1.2 as sizeTransition goes up, with a small
            // pulse added, and spins with worldTimer.
            float scale = Helpers.Lerp(3.0f, 1.2f, sizeTransition);
            scale += Helpers.Pulse(0.10f, 8);
            float rotation = Constants.worldTimer * -2;
            Vector2 lzPosition = Helpers.GetCoordsFromWorld(cursorSpot.X * Constants.TILESIZE, cursorSpot.Y * Constants.TILESIZE);
            Assets.screenManager.drawmanager.Draw(Sprites.helicopter.selector,
                lzPosition, Constants.HELICOLOR, rotation, scale, BlendMode.Add);

            DrawRadius(lzPosition, 1.0f);
        }

        private void DrawRadius(Vector2 position, float alpha)
        {
            // Draws 32 dots on a circle whose radius is the gather radius in tiles, turned into
            // screen distance. Each step is 6.28/32, about 0.196 radians, and the whole ring
            // slowly turns with worldTimer.
            float radius = Helpers.GetScreenDistance(Constants.GAME_HELI_GATHERRADIUS * Constants.TILESIZE);

            int segments = 32;
            float angleStep = 6.28f / segments;
            float angle = Constants.worldTimer * -0.1f;
            for (int i = 0; i < segments; ++i)
            {
                Vector2 point = Helpers.GetAngledVector(radius, angle);
                float rotation = -angle + 3.14f;

                // Each dot is drawn twice: a dark shadow at scale 1.6, then a white additive dot
                // at 1.3 on top. Both fade with alpha.
                Assets.screenManager.drawmanager.Draw(Sprites.radiusPoint, position + point,
                    Helpers.fadeColor(new Color(0, 0, 0, 192), alpha), rotation, 1.6f);
                Assets.screenManager.drawmanager.Draw(Sprites.radiusPoint, position + point,
                    Helpers.fadeColor(Color.White, alpha), rotation, 1.3f, BlendMode.Add);
                angle += angleStep;
            }
        }

        /// <summary>
        /// Draws an icon for this control mode.
        /// </summary>
        /// <param name="offset"></param>
        public override void DrawButtonIcon(float offset)
        {
            // Here the landing zone counts as placed when either coordinate is non-negative.
            if (destinationX >= 0 || destinationY >= 0)
                DrawButtonPlacedIcon(PositionX, PositionY, offset);
            else
                DrawButtonUnplacedIcon();

            // The helicopter icon is white while the mode is active and black otherwise.
            Color drawColor = IsActive == true ? Color.White : Color.Black;
            Assets.screenManager.drawmanager.Draw(Sprites.helicopter.icon,
                new Vector2(PositionX, PositionY + offset), drawColor, 0.0f, 1.0f);
        }
        #endregion
        public override void DrawMouseCursor(float elapsedTime)
        {
            //Instead of using the regular cursor, we use the selector
        }
    }
}
