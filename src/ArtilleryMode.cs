/*
 * Runs a rooftop artillery unit across the city's planning and action phases. In planning, each
 * input update records the free building under the cursor, and a click stations the gun at that
 * building's centre through StationAt. In action, a press asks the BombManager for a shell through
 * Fire. Update then feeds the manager the gun's centre and lets the cannon turn toward shells in
 * flight. Kills reported back through OnBombKill count toward mission kills and XP. Reset clears
 * the station, which OnRestorePositions can put back from the saved building index.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// Siege artillery. In planning its gun is stationed on a rooftop; in the action a
    /// right-click fires a shell at a tile, which lands after the impact time. When the clip is
    /// spent, or on the reload button, the battery reloads before it fires again.
    /// </summary>
    public class ArtilleryMode : ControlMode
    {
        BombManager bombManager;
        BombCannon bombCannon;
        /// <summary>
        /// Battery count, used only as the index into STAT_ARTY_SHELLS that sets clip size.
        /// </summary>
        int batteries;
        /// <summary>
        /// -1 means the gun is not stationed, which blocks Fire and makes ReadyForAction report
        /// this mode.
        /// </summary>
        int buildingIndex = -1;
        /// <summary>
        /// Free building under the cursor, or -1; planning clicks and the planning draw both read
        /// it.
        /// </summary>
        int hoverBuilding = -1;
        int save_Building = -1;

        public ArtilleryMode() : base()
        {
            associatedGoodie = new GdBomb();
            name = Resources.bombName;
            buttonColor = Constants.BOMBCOLOR;
            modeColor = Constants.BOMBCOLOR;
            modeType = ModeType.Fortification | ModeType.Useable;
            hovertipDescription = "Siege artillery. Shells a target area after a delay.\n\nStation it on a rooftop. During action phase, right-click to fire.";
            InitializeHovertip();

            // Order matters: Reset reads [0] as the impact time and [1] as the reload time.
            upgradeables = new Upgradeable[]
            {
                new Upgradeable("Impact Time", Constants.STAT_ARTY_IMPACTTIME, new string[] { "Time for a shell", "to reach its target." }, null, new string[] { "Left-click to upgrade", "impact time." }, Resources.UNIT_SECONDS),
                new Upgradeable("Reload Time", Constants.STAT_ARTY_RELOADTIME, new string[] { "Time needed to", "reload the clip." }, null, new string[] { "Left-click to upgrade", "reload time." }, Resources.UNIT_SECONDS),
            };

            bombCannon = new BombCannon();
            bombManager = new BombManager(OnBombKill, bombCannon);
        }

        public int MaxBombs
        {
            get { return bombManager.MaxBombs; }
        }

        /// <summary>
        /// Another battery joins: the clip holds STAT_ARTY_SHELLS for the number of batteries.
        /// </summary>
        public void AddMaxBombs(int amount)
        {
            batteries += amount;
            // The index is clamped to the table's ends, so extra batteries reuse the last entry:
            // with a four-entry table, six batteries read entry 3.
            bombManager.SetMaxBombs(Constants.STAT_ARTY_SHELLS[Helpers.Clamp(batteries, 0, Constants.STAT_ARTY_SHELLS.Length - 1)]);
        }

        protected override int SavedStock
        {
            get { return batteries; }
            // Applies only the difference, so setting 3 while holding 1 adds 2 and leaves
            // batteries at exactly the saved value.
            set { AddMaxBombs(value - batteries); }
        }

        public override void Initialize()
        {
            // Builds the button once, so a repeated Initialize does not subscribe OnReloadButton a
            // second time.
            if (actionButtons == null)
            {
                ActionButton reload = new ActionButton(new string[] { Resources.bombReload, "Reload the clip now." }, null);
                reload.Selected += new EventHandler<EventArgs>(OnReloadButton);
                reload.SetSprite(Sprites.menu.bombIcon);
                actionButtons = new ActionButton[] { reload };
            }
            base.Initialize();
        }

        void OnReloadButton(object sender, EventArgs e)
        {
            // A press during a reload is ignored rather than starting the reload over.
            if (bombManager.isReloading)
                return;
            bombManager.ActivateReloadMode();
        }

        public override void Reset()
        {
            base.Reset();
            bombManager.Reset();
            // The upgrade values are read again on every reset, so upgrades bought since the last
            // mission take effect here.
            bombManager.SetStats(upgradeables[1].GetCurrentValue(), upgradeables[0].GetCurrentValue(), 0, 2);
            buildingIndex = -1;
            hoverBuilding = -1;
            // Reset removes the gun, so it must be stationed again or restored from the saved
            // index.
            bombCannon.Remove();
        }

        public override void OnSavePositions()
        {
            save_Building = buildingIndex;
        }

        public override void OnRestorePositions()
        {
            // -1 means nothing was saved, so no gun is placed.
            if (save_Building >= 0)
                StationAt(save_Building, OwnerBox.OwnerCity.gameworld);
        }

        public override void OnClearSavePositions()
        {
            save_Building = -1;
        }

        public override int GetOccupiedBuilding()
        {
            return buildingIndex;
        }

        public override void BuildingDestroyed(int index)
        {
            // Only the loss of the gun's own building removes it.
            if (index != buildingIndex)
                return;
            buildingIndex = -1;
            bombCannon.Remove();
        }

        public override string ReadyForAction()
        {
            if (!isAvailable)
                return null;
            // A non-null result names this mode as not ready, which here means available but not
            // yet stationed.
            return buildingIndex < 0 ? name : null;
        }

        public override string GetXPString()
        {
            return Resources.xpKills;
        }

        public override int GetXP(GenericArgs e)
        {
            // Integer division: 8 kills give 2 XP, 2 kills give none.
            return MissionKills / 3;
        }

        void OnBombKill(object sender, GenericArgs e)
        {
            // int01 holds the kills of one impact, so a shell's kills arrive impact by impact.
            missionKills += e.int01;
            if (OwnerBox != null)
                OwnerBox.AddCatbirdPoints(e.int01);
        }

        protected override bool isBarButtonClickable()
        {
            // The bar button cannot be clicked while this mode is active in planning.
            return !(OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning && IsActive);
        }

        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // While the mouse is on the control bar, the last hover value is kept.
            if (!Helpers.MouseOnControlBar(PlayerIndex))
                hoverBuilding = GetFreeBuilding(cursorX, cursorY, world);
            HandleInput(elapsedTime, inputManager, cursorX, cursorY, world);
        }

        /// <summary>
        /// The building under the world point, if no other unit holds it; else -1.
        /// </summary>
        int GetFreeBuilding(int cursorX, int cursorY, World world)
        {
            int index = world.GetBuildingIndex(cursorX, cursorY);
            // The gun's own building counts as free, so clicking it again restations there; a
            // negative index passes straight through.
            if (index < 0 || index == buildingIndex)
                return index;
            // A building held by any other unit of the owner cannot be chosen.
            if (Array.IndexOf(OwnerBox.GetOccupiedBuildings(), index) >= 0)
                return -1;
            return index;
        }

        protected override void UpdateInputPlanning(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            if (!inputManager.OnSelectPress(PlayerIndex) || Helpers.MouseOnControlBar(PlayerIndex) || OwnerBox.OwnerCity.filterwindow.isActive)
                return;
            // Clicks are ignored until the mode's activation transition reaches 1.
            if (ActivateTransition < 1f)
                return;
            if (hoverBuilding < 0)
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                return;
            }
            StationAt(hoverBuilding, world);
            Assets.screenManager.audiomanager.PlaySound("infantryradio");
            // Stationing ends the selection, so one click places the gun.
            OwnerBox.DeselectAll(PlayerIndex);
        }

        protected override void UpdateInputAction(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            if (!inputManager.ActionPress(PlayerIndex) || Helpers.MouseOnControlBar(PlayerIndex))
                return;
            Fire(cursorX, cursorY);
        }

        /// <summary>
        /// A shell at the tile, while the gun stands and the clip is not spent.
        /// </summary>
        public bool Fire(int tileX, int tileY)
        {
            // The manager is not asked for a shell while the gun is unstationed; a refused request
            // gives the same error sound.
            if (buildingIndex < 0 || !bombManager.PlayerBombRequest(tileX, tileY))
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                return false;
            }
            Assets.screenManager.audiomanager.PlaySound("infantryradio");
            return true;
        }

        void StationAt(int index, World world)
        {
            Building building = world.Buildings[index];
            buildingIndex = index;
            Vector2 center = GetBuildingCenter(building);
            // The gun sits at MINBUILDINGHEIGHT whatever the building's own height.
            bombCannon.Place(center.X, center.Y, Constants.MINBUILDINGHEIGHT);
            Assets.screenManager.particlemanager.DoSmokeRing(center.X, center.Y, 1.0f);
        }

        static Vector2 GetBuildingCenter(Building building)
        {
            // Midpoint of the tile bounds in pixels: with MinX 2, MaxX 5 and a tile size of 64, X
            // is (2+5)*64/2 = 224.
            return new Vector2((building.MinX + building.MaxX) * Constants.TILESIZE / 2f, (building.MinY + building.MaxY) * Constants.TILESIZE / 2f);
        }

        public override void Update(float elapsedTime, float gameTime, World world)
        {
            base.Update(elapsedTime, gameTime, world);
            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.action)
                return;
            // Stays null while unstationed, and that null is what the manager receives.
            Point center = null;
            if (buildingIndex >= 0)
            {
                Vector2 c = GetBuildingCenter(world.Buildings[buildingIndex]);
                center = new Point((int)c.X, (int)c.Y);
            }
            bombManager.Update(elapsedTime, gameTime, world, OwnerBox.OwnerCity.gamemessagemanager, center);
            // The cannon is handed game time as its step, so its turn follows game time.
            bombCannon.Update(gameTime, bombManager);
        }

        public override void VictoryCleanup()
        {
            // Only the shells are cleared; the gun keeps its placement.
            bombManager.Reset();
        }

        public override void Draw(float elapsedTime)
        {
            // Nothing is drawn unless this mode is active and the mouse is off the control bar.
            if (!IsActive || Helpers.MouseOnControlBar(PlayerIndex))
                return;
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
            {
                if (hoverBuilding >= 0)
                {
                    Vector2 center = GetBuildingCenter(OwnerBox.OwnerCity.gameworld.Buildings[hoverBuilding]);
                    // The rotating dotted circle marks the hovered building's centre.
                    Assets.screenManager.drawmanager.Draw(Sprites.menu.dottedCircle64, Helpers.GetCoordsFromWorld(center.X, center.Y), Constants.BOMBCOLOR, Constants.worldTimer * -0.5f, 1.2f);
                    Assets.screenManager.drawmanager.DrawHelpline("Left-click to station artillery on this rooftop", ActivateTransition);
                }
                else
                {
                    Assets.screenManager.drawmanager.DrawHelpline("Point at a free rooftop", ActivateTransition);
                }
                return;
            }
            if (bombManager.isReloading)
            {
                // The reload gauge follows the mouse, offset 45 pixels right and 15 down.
                Vector2 cornerLoc = new Vector2(Assets.screenManager.inputmanager.MousePos.X + 45, Assets.screenManager.inputmanager.MousePos.Y + 15);
                Assets.screenManager.drawmanager.Draw(Sprites.menu.fatCircle, cornerLoc, new Color(0, 0, 0, 128), 0f, 1.1f);
                // Ring fill is 1 minus ReloadTimer.
                Assets.screenManager.drawmanager.DrawRing(cornerLoc, Constants.UICOLOR, 1f - bombManager.ReloadTimer, 14f, 0.1f, 0.7f);
                Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid027, "Reloading", cornerLoc + new Vector2(24f, -5f), new Color(255, 200, 0), new Color(0, 0, 0, 128), 0f, TextAlign.leftCenter, 0.9f);
                return;
            }
            // The helpline shows the shells left in the clip.
            Assets.screenManager.drawmanager.DrawHelpline(string.Format("Right-click to fire artillery ({0} left)", bombManager.GetAvailableBombs), ActivateTransition);
        }

        public override void Draw3D()
        {
            // The gun and shells are drawn in every state; each returns early when it has nothing
            // placed or falling.
            bombCannon.Draw3D();
            bombManager.Draw();
            bombManager.Draw3D();
        }

        public override void DrawButtonIcon(float offset)
        {
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
            {
                // There is no return after this branch, so the bomb icon below is still drawn over
                // the placed or unplaced icon.
                if (buildingIndex >= 0)
                    DrawButtonPlacedIcon(PositionX, PositionY, offset);
                else
                    DrawButtonUnplacedIcon();
            }
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.action && bombManager.isReloading)
            {
                // During a reload in action, the ring replaces the bomb icon.
                Assets.screenManager.drawmanager.DrawRing(new Vector2(PositionX, PositionY + offset), Color.White, 1f - bombManager.ReloadTimer, 14f, 0.1f, 0.7f);
                return;
            }
            // White marks the active mode, black the others.
            Color iconColor = IsActive ? Color.White : Color.Black;
            Assets.screenManager.drawmanager.Draw(Sprites.menu.bombIcon, new Vector2(PositionX, PositionY + offset), iconColor, 0f, 1f);
        }
    }
}
