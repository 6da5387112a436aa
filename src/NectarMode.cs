/*
 * Runs a placeable attractor device with four reusable NectarBomb slots: the cursor snaps to a
 * free tile, a click places a bomb in the first dormant slot, and each placement starts a reload
 * that blocks the next one. In the planning state a left-click on an existing bomb removes it,
 * while a right-click in the action state places one. The reload timer and the bombs update only
 * during the action state, and each zombie-attract callback from a bomb adds a mission kill that
 * counts toward XP. Positions can be saved and restored across operations, and Reset rebuilds all
 * slots from the three upgrade values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    class NectarMode : ControlMode
    {
        /// <summary>
        /// Fixed slot count; at most this many bombs can be active at once.
        /// </summary>
        const int TOTALMAXBOMBS = 4;
        Point cursorSpot;

        /// <summary>
        /// orders allows placement; reloading blocks it until the timer fills or a bomb is removed
        /// during planning.
        /// </summary>
        enum NectarModeState { orders, reloading } //orders means you can spawn a cursor, reloading just shows the reload bar before it reverts to orders
        NectarModeState nectarmodeState;
        float statRange;
        float statLifetime;
        float statReload;
        /// <summary>
        /// Runs from 0 to 1 during reloading, is drawn as ring progress, and returns the mode to
        /// orders at 1.
        /// </summary>
        float reloadTimer;

        /// <summary>
        /// Slots are filled in Reset, so calls that touch them before Reset would find nulls.
        /// </summary>
        NectarBomb[] nectarBombs;

        //Saved planned positions (for when we return from opperations)
        int save_X = -1;
        /// <summary>
        /// -1 in either coordinate means nothing is saved.
        /// </summary>
        int save_Y = -1;

        public NectarMode() : base()
        {
            nectarBombs = new NectarBomb[TOTALMAXBOMBS];
            cursorSpot = new Point(-1, -1);
            associatedGoodie = new GdNectar();
            name = Resources.nectarName;
            buttonColor = new SFML.Graphics.Color(40, 150, 255);
            modeType = ModeType.Fortification | ModeType.Useable;
            // Order matters: Reset reads index 0 as range, 1 as lifetime and 2 as reload time.
            upgradeables = new Upgradeable[]
            {
                new Upgradeable("Range",Constants.STAT_NECTAR_RANGE,
                                    new string[]{ "Maximum attractant","range."},null,
                                    new string[]{"Left-click to increase","max range."},string.Empty),
                new Upgradeable("Lifetime",Constants.STAT_NECTAR_LIFETIME,
                                    new string[]{ "How long the device","stays active."},null,
                                    new string[]{"Left-click to increase","lifetime."},Resources.UNIT_SECONDS),
                new Upgradeable("Reload Time",Constants.STAT_NECTAR_RELOAD,
                                    new string[]{ "Cooldown time between","device activations."},null,
                                    new string[]{"Left-click to decrease","reload time."},Resources.UNIT_SECONDS),
            };
        }

        public override void OnSavePositions()
        {
            // Checks only slot 0: if it is dormant, any saved position is cleared instead of
            // updated.
            if (nectarBombs[0].IsDormant)
            {
                OnClearSavePositions();
                return;
            }
            // Saves the centre of the first planned bomb; when none is planned the earlier save is
            // left as it was.
            Point tile = GetPlannedBomb();
            if (tile == null)
            {
                return;
            }
            save_X = tile.X;
            save_Y = tile.Y;
        }

        Point GetPlannedBomb()
        {
            for (int i = 0; i < nectarBombs.Length; i++)
            {
                if (nectarBombs[i].IsPlanned)
                {
                    return new Point(nectarBombs[i].CenterX, nectarBombs[i].CenterY);
                }
            }
            return null;
        }

        public override void OnRestorePositions()
        {
            // Restoring goes through DoNectarBomb, so it also starts a reload and needs a dormant
            // slot.
            if (save_X < 0 || save_Y < 0)
            {
                return;
            }
            DoNectarBomb(new Point(save_X, save_Y));
        }

        public override void OnClearSavePositions()
        {
            save_X = -1;
            save_Y = -1;
        }

        public override void OnLostFocus()
        {
            for (int i = 0; i < nectarBombs.Length; i++)
            {
                nectarBombs[i].OnLostFocus();
            }
        }

        public override string GetXPString()
        {
            return Resources.xpGeneric;
        }
        public override int GetXP(GenericArgs e)
        {
            // Integer division: 7 attracted zombies give 2 XP.
            return MissionKills / 3;
        }


        public override void Activate(int playerIndex, GenericArgs e)
        {
            base.Activate(playerIndex, e);
            // Entering planning clears every bomb and returns to orders, which also ends any
            // reload left over from the action phase.
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
            {   //delete any nectar bombs already on the map when you enter planning mesaure or hit next round without dying
                for (int i = 0; i < nectarBombs.Length; i++)
                {
                    nectarBombs[i].Deactivate();
                    nectarmodeState = NectarModeState.orders;
                }
            }
        }

        public override void Reset()
        {
            base.Reset();
            nectarmodeState = NectarModeState.orders;
            reloadTimer = 0f;
            // Upgrade values are read only here, so changed upgrades apply when Reset runs next.
            statRange = upgradeables[0].GetCurrentValue();
            statLifetime = upgradeables[1].GetCurrentValue();
            statReload = upgradeables[2].GetCurrentValue();
            for (int i = 0; i < nectarBombs.Length; i++)
            {
                // Every slot is rebuilt with fresh stats and OnZombieAttract as its callback;
                // range is truncated to whole tiles.
                nectarBombs[i] = new NectarBomb(statLifetime, (int)statRange, OnZombieAttract);
            }

            hovertipDescription = String.Format("Zed beacon. Attracts all Zed within its effective radius. Active for {0} seconds.", statLifetime);
            InitializeHovertip();
        }


        ////////////////////////////////////////
        public override Point[] GetOccupiedTiles()
        {
            // Returns null only without slots; otherwise returns the centres of non-dormant bombs,
            // which may be an empty array.
            if (nectarBombs == null || nectarBombs.Length <= 0)
            {
                return null;
            }
            List<Point> tiles = new List<Point>();
            for (int i = 0; i < nectarBombs.Length; i++)
            {
                if (nectarBombs[i].IsDormant)
                {
                    continue;
                }
                tiles.Add(new Point(nectarBombs[i].CenterX, nectarBombs[i].CenterY));
            }
            return tiles.ToArray();
        }


        ////////////////////////////////////////
        void OnZombieAttract(object sender, EventArgs e)
        {
            missionKills++;
        }


        ////////////////////////////////////////
        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // Over the control bar, cursorSpot and input are left unchanged.
            if (Helpers.MouseOnControlBar(PlayerIndex))
            {
                return;
            }
            // The cursor snaps to the nearest valid tile not taken by any occupied tile the owner
            // reports.
            bool[,] occupiedTiles = OwnerBox.GetOccupiedTiles(null);
            cursorSpot = Helpers.GetClosestValidSpot(cursorX, cursorY, world, occupiedTiles);
            HandleInput(elapsedTime, inputManager, cursorX, cursorY, world);
        }

        ////////////////////////////////////////
        protected override void UpdateInputPlanning(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            if (inputManager.OnSelectPress(PlayerIndex))
            {
                // A click while the filter window is open does nothing here.
                if (OwnerBox.OwnerCity.filterwindow.isActive) //the control bar is busy within another sub-window
                {
                    return;
                }
                int hitIndex = IsCursorOnExistingBomb(cursorSpot);
                // Clicking an active bomb removes it and returns to orders, which cancels a
                // running reload.
                if (hitIndex >= 0)
                {
                    Assets.screenManager.audiomanager.PlaySound("minedelete");
                    nectarBombs[hitIndex].Deactivate();
                    nectarmodeState = NectarModeState.orders;
                }
                else
                {
                    // The reload timer does not run during planning, so after one placement there
                    // the next is refused until a bomb is removed.
                    if (nectarmodeState == NectarModeState.reloading)
                    {
                        Assets.screenManager.audiomanager.PlaySound("clickerror");
                        return;
                    }
                    Assets.screenManager.audiomanager.PlaySound("cashbeep");
                    DoNectarBomb(cursorSpot);
                    // Placing during planning also deselects everything for this player.
                    OwnerBox.DeselectAll(PlayerIndex);
                }
            }

        }

        ////////////////////////////////////////
        protected override void UpdateInputAction(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // During action, placement uses the action press and plays no confirmation sound.
            if (inputManager.ActionPress(PlayerIndex))
            { 
                if (nectarmodeState == NectarModeState.reloading)
                {
                    Assets.screenManager.audiomanager.PlaySound("clickerror");
                    return;
                }
                DoNectarBomb(cursorSpot);
            }
        }

        ////////////////////////////////////////
        public override void VictoryCleanup()
        {
            for (int i = 0; i < nectarBombs.Length; i++)
            {
                nectarBombs[i].Deactivate();
            }
        }

        ////////////////////////////////////////
        int IsCursorOnExistingBomb(Point tile)
        {
            for (int i = 0; i < nectarBombs.Length; i++)
            {
                if (!nectarBombs[i].IsDormant && nectarBombs[i].CenterX == tile.X && nectarBombs[i].CenterY == tile.Y)
                {
                    return i;
                }
            }
            return -1;
        }


        ////////////////////////////////////////
        void DoNectarBomb(Point detonationSpot)
        {
            // With all four slots in use nothing is placed and no reload starts.
            int nextIndex = GetFreeBombIndex();
            if (nextIndex < 0)
            {
                return;
            }
            // Reload restarts from 0 on every placement, including restores.
            nectarmodeState = NectarModeState.reloading;
            reloadTimer = 0f;
            nectarBombs[nextIndex].Activate(detonationSpot.X, detonationSpot.Y, OwnerBox.OwnerCity);
        }


        ////////////////////////////////////////
        int GetFreeBombIndex()
        {
            // Returns the first dormant slot, so slots fill from index 0 upward.
            for (int i = 0; i < nectarBombs.Length; i++)
            {
                if (nectarBombs[i].IsDormant)
                {
                    return i;
                }
            }
            return -1;
        }


        ////////////////////////////////////////
        int GetPlacedBombsAmount()
        {
            // Counts slots that are not dormant.
            int amount = 0;
            for (int i = 0; i < nectarBombs.Length; i++)
            {
                if (!nectarBombs[i].IsDormant)
                {
                    amount++;
                }
            }
            return amount;
        }

        ////////////////////////////////////////
        public override void Update(float elapsedTime, float gameTime, World world)
        {
            base.Update(elapsedTime, gameTime, world);
            // Bombs and the reload advance only in the action state; during planning both stay
            // paused.
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.action)
            {
                for (int i = 0; i < nectarBombs.Length; i++)
                {
                    nectarBombs[i].Update(gameTime, world);
                }
                if (nectarmodeState == NectarModeState.reloading)
                {
                    // Helpers.Transition moves the timer toward 1 over statReload, so a larger
                    // reload stat means a longer wait.
                    reloadTimer = Helpers.Transition(gameTime, reloadTimer, statReload);
                    if (reloadTimer >= 1.0f)
                    {
                        nectarmodeState = NectarModeState.orders;
                    }
                }
            }
        }

       
        ////////////////////////////////////////
        public override void Draw(float elapsedTime)
        {
            // Each of these helpers checks its own conditions and may draw nothing.
            DrawRadiusCircle(cursorSpot, (int)statRange);
            DrawReloadCursor();
            DrawTooltips();
        }

        ////////////////////////////////////////
        void DrawReloadCursor()
        {
            if (!IsActive)
            {
                return;
            }
            if (nectarmodeState != NectarModeState.reloading)
            {
                return;
            }
            Color ringColor = (IsActive) ? Constants.UICOLOR : Color.Black;
            // The reload indicator sits 45 pixels right and 15 pixels down from the mouse.
            Vector2 cornerLoc = new Vector2(Assets.screenManager.inputmanager.MousePos.X + 45, Assets.screenManager.inputmanager.MousePos.Y + 15);
            Assets.screenManager.drawmanager.Draw(Sprites.menu.fatCircle, cornerLoc, new Color(0, 0, 0, 128), 0f, 1.1f);
            Assets.screenManager.drawmanager.DrawRing(new Vector2(cornerLoc.X, cornerLoc.Y), ringColor, reloadTimer, 14f, 0.1f, 0.7f);
            // The label shows only when worldTimer * 4 truncates to an even number, so it blinks.
            if ((int)(Constants.worldTimer * 4) % 2 == 0)
            {
                Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid027, "Reloading", cornerLoc + new Vector2(24f, -5f), new Color(255, 200, 0), new Color(0, 0, 0, 128), 0f, TextAlign.leftCenter, 0.9f);
            }
        }


        ////////////////////////////////////////
        void DrawTooltips()
        {
            if (!IsActive)
            {
                return;
            }
            if (Helpers.MouseOnControlBar(PlayerIndex))
            {
                return;
            }
            // During action with orders, a right-click hint is shown; during reloading no hint is
            // shown.
            if (nectarmodeState == NectarModeState.orders && OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.action)
            {
                Assets.screenManager.drawmanager.DrawHelpline ( "Right-click to place " + Resources.nectarName);
                return;
            }

            // In planning, the remove hint takes precedence over the place hint when the cursor is
            // on a bomb.
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning) //if we're in planning mode
            {
                if (IsCursorOnExistingBomb(cursorSpot) >= 0)
                {
                    Assets.screenManager.drawmanager.DrawHelpline ( "Left-click to remove " + Resources.nectarName);
                    return;
                }
                if (nectarmodeState == NectarModeState.orders)
                {
                    Assets.screenManager.drawmanager.DrawHelpline ( "Left-click to place " + Resources.nectarName);
                    return;
                }
            }
        }


        ////////////////////////////////////////
        void DrawRadiusCircle(Point centerPoint, int radius)
        {
            // Hidden while the cursor has no valid tile, while inactive, during reloading, or over
            // the control bar.
            if (centerPoint.X < 0 || centerPoint.Y < 0)
            {
                return;
            }
            if (!IsActive)
            {
                return;
            }
            if (nectarmodeState != NectarModeState.orders)
            {
                return;
            }
            if (Helpers.MouseOnControlBar(PlayerIndex))
            {
                return;
            }
            // Converts the cursor tile and the tile radius tiles to its right into screen space to
            // get the on-screen radius.
            Vector2 ballLeft = Helpers.GetCoordsFromWorld(cursorSpot.X * Constants.TILESIZE, cursorSpot.Y * Constants.TILESIZE);
            Vector2 ballRight = Helpers.GetCoordsFromWorld((cursorSpot.X + radius) * Constants.TILESIZE, cursorSpot.Y * Constants.TILESIZE);
            // Twice the horizontal screen distance between the two points gives the diameter on
            // screen.
            float diameter = Math.Abs(ballLeft.X - ballRight.X)*2f;                //effective diameter
            // Sprite scale: a 192-pixel diameter over a 64-pixel-wide sprite gives 3.
            float spriteDiameter = diameter / Sprites.bomb.safeZone.rectangle.Width; // conversion ratio

            // The zone sprite is additively blended and turns slowly at -0.5 times worldTimer.
            Assets.screenManager.drawmanager.Draw(Sprites.bomb.safeZone, ballLeft, Color.Yellow, Constants.worldTimer * -0.5f, spriteDiameter, BlendMode.Add);
            DrawBlinkyCursor(ballLeft);
        }


        ////////////////////////////////////////
        void DrawBlinkyCursor(Vector2 spritePos)
        {
            // Shown only when worldTimer * 4 truncates to an odd number, the opposite phase of
            // other blinking.
            if ((int)(Constants.worldTimer * 4f) % 2 == 0)
            {
                return;
            }
            Assets.screenManager.drawmanager.Draw(Sprites.menu.hoverCircle32, spritePos, Constants.NECTARCOLOR,0f,0.9f,BlendMode.Add);
        }




        ////////////////////////////////////////
        public override void Draw3D()
        {
            for (int i = 0; i < nectarBombs.Length; i++)
            {
                nectarBombs[i].Draw3D();
            }
        }

        ////////////////////////////////////////
        public bool BombIsActive()
        {
            for (int i = 0; i < nectarBombs.Length; i++)
            {
                if (!nectarBombs[i].IsDormant)
                {
                    return true;
                }
            }
            return false;
        }

        /////////////////////////////////////////
        public override void DrawButtonIcon(float offset)
        {
            // In planning, a placed-marker icon is drawn while any bomb is active.
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
            {
                if (BombIsActive())
                {
                    DrawButtonPlacedIcon(PositionX, PositionY, offset);
                }
            }
            // The normal icon is drawn in orders or anywhere in planning, so the reload ring
            // appears only during action.
            if (nectarmodeState == NectarModeState.orders || OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
            {
                Color iconcolor = (IsActive) ? Color.White : Color.Black;
                Assets.screenManager.drawmanager.Draw(associatedGoodie.iconimage, new Vector2(PositionX, PositionY + offset), iconcolor, 0f, 1f);
                return;
            }
            if (nectarmodeState == NectarModeState.reloading)
            {
                Assets.screenManager.drawmanager.DrawRing(new Vector2(PositionX, PositionY + offset), Color.White, reloadTimer, 14f, 0.1f, 0.7f);
            }
        }

        ////////////////////////////////////////
        public override void DrawMouseCursor(float elapsedTime)
        {}

        ////////////////////////////////////////
        public override void DrawHoverCircle()
        { }
    }
}
