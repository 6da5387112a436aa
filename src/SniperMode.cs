/*
 * Controls a sniper squad that stands on a rooftop and shoots zeds. In planning, a select press
 * stations the squad on the hovered building through StationAt, but only on a building whose roof
 * is big enough and that no other unit holds. In action, Update drives UpdateFiring, which keeps a
 * target through AcquireClosestZombie and InRange. When a new target lies too far off the current
 * facing, the squad turns and the shot waits for aimTimer to refill. Fire then hits the target,
 * starts the refire wait, queues a delayed splat sound and counts kills. The station can be saved
 * and restored across resets, and is lost when BuildingDestroyed names the held building.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// A sniper squad on a rooftop. In planning it is stationed on a building at least
    /// SNIPER_MINBUILDINGSIZE tiles wide and long; in the action it picks off the closest zed in
    /// range, turning first when the zed lies off its line of fire.
    /// </summary>
    public class SniperMode : ControlMode
    {
        /// <summary>
        /// How far from the roof's centre the squad reaches, in tiles.
        /// </summary>
        public const int RANGE = 9;
        /// <summary>
        /// Radians a new target may lie off the current facing before the squad has to turn and
        /// wait for the aim timer.
        /// </summary>
        const float AIMTOLERANCE = 0.35f;
        /// <summary>
        /// Number of splat sounds that can be pending at once.
        /// </summary>
        const int MAXSPLATS = 8;

        /// <summary>
        /// Null while the squad has no rooftop; ReadyForAction and BuildingDestroyed depend on
        /// that.
        /// </summary>
        SniperCharacter squad;
        SplatSound[] splats;
        /// <summary>
        /// Index into world.Buildings, or -1 when unstationed.
        /// </summary>
        int buildingIndex = -1;
        /// <summary>
        /// The free building under the cursor, or -1.
        /// </summary>
        int hoverBuilding = -1;
        int save_Building = -1;
        /// <summary>
        /// Index into world.persons, or -1 when a new target has to be found.
        /// </summary>
        int currentTarget = -1;
        /// <summary>
        /// Radians of the last target direction. It is kept across StationAt and Reset, so a new
        /// squad starts facing the same way.
        /// </summary>
        float facing;
        /// <summary>
        /// Runs from 0 to 1 while the squad turns; starting at 1 lets a first target already in
        /// line be shot at once.
        /// </summary>
        float aimTimer = 1f;
        /// <summary>
        /// Seconds left before the next shot.
        /// </summary>
        float refireTimer;

        public SniperMode() : base()
        {
            associatedGoodie = new GdSnipers();
            name = Resources.sniperName;
            buttonColor = Constants.SNIPERCOLOR;
            modeColor = Constants.SNIPERCOLOR;
            modeType = ModeType.Fortification;
            hovertipDescription = string.Format("Long-range sharpshooters. Fire from a rooftop at the closest Zed within {0} tiles.", RANGE);
            InitializeHovertip();

            // Order matters: Reset reads [0] as the refire time and [1] as the aim time.
            upgradeables = new Upgradeable[]
            {
                new Upgradeable("Refire Time", Constants.STAT_SNIPERS_REFIRETIME, new string[] { "Time between", "shots." }, null, new string[] { "Left-click to upgrade", "refire time." }, Resources.UNIT_SECONDS),
                new Upgradeable("Aim Time", Constants.STAT_SNIPERS_REPOSITIONTIME, new string[] { "Time needed to", "turn to a new target." }, null, new string[] { "Left-click to upgrade", "aim time." }, Resources.UNIT_SECONDS),
            };

            // A fixed pool of splat sounds; Fire takes the first idle one.
            splats = new SplatSound[MAXSPLATS];
            for (int i = 0; i < splats.Length; i++)
                splats[i] = new SplatSound();
        }

        public override void Reset()
        {
            // save_Building and facing survive a Reset, so OnRestorePositions can put the squad
            // back afterwards.
            base.Reset();
            squad = null;
            buildingIndex = -1;
            hoverBuilding = -1;
            currentTarget = -1;
            aimTimer = 1f;
            refireTimer = 0f;
            for (int i = 0; i < splats.Length; i++)
                splats[i].Reset();
        }

        public override void OnSavePositions()
        {
            save_Building = buildingIndex;
        }

        public override void OnRestorePositions()
        {
            // Restoring builds a fresh squad through StationAt.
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

        /// <summary>
        /// The squad falls with its building.
        /// </summary>
        public override void BuildingDestroyed(int index)
        {
            // Only the held building matters, and only while a squad stands on it.
            if (index != buildingIndex || squad == null)
                return;
            // The message is placed at the squad's tile, which is its pixel position divided by
            // TILESIZE.
            OwnerBox.OwnerCity.gamemessagemanager.AddMessage(new string[] { "SNIPERS", "DESTROYED" }, (int)(squad.PosX / Constants.TILESIZE), (int)(squad.PosY / Constants.TILESIZE), Color.White);
            squad = null;
            buildingIndex = -1;
            OnDeath();
        }

        public override string ReadyForAction()
        {
            if (!isAvailable)
                return null;
            // Gives the mode's name while an available squad has no rooftop, and null once it is
            // placed.
            return squad == null ? name : null;
        }

        public override string GetXPString()
        {
            return Resources.xpKills;
        }

        public override int GetXP(GenericArgs e)
        {
            return MissionKills;
        }

        protected override bool isBarButtonClickable()
        {
            // The bar button can't be clicked while this mode is already active in planning.
            return !(OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning && IsActive);
        }

        /// <summary>
        /// Whether a building is wide and long enough for the squad.
        /// </summary>
        public static bool IsRoofBigEnough(Building building)
        {
            // Sizes count tiles inclusively: MinX 3 to MaxX 6 is 4 tiles.
            return building.MaxX - building.MinX + 1 >= Constants.SNIPER_MINBUILDINGSIZE
                && building.MaxY - building.MinY + 1 >= Constants.SNIPER_MINBUILDINGSIZE;
        }

        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // With the mouse on the control bar, the previous hover value is kept.
            if (!Helpers.MouseOnControlBar(PlayerIndex))
                hoverBuilding = GetFreeBuilding(cursorX, cursorY, world);
            HandleInput(elapsedTime, inputManager, cursorX, cursorY, world);
        }

        /// <summary>
        /// The building under the world point, if its roof is big enough and no other unit holds
        /// it; else -1.
        /// </summary>
        int GetFreeBuilding(int cursorX, int cursorY, World world)
        {
            int index = world.GetBuildingIndex(cursorX, cursorY);
            if (index < 0 || !IsRoofBigEnough(world.Buildings[index]))
                return -1;
            // The squad's own building still counts as free, so it can be chosen again.
            if (index != buildingIndex && Array.IndexOf(OwnerBox.GetOccupiedBuildings(), index) >= 0)
                return -1;
            return index;
        }

        protected override void UpdateInputPlanning(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            if (!inputManager.OnSelectPress(PlayerIndex) || Helpers.MouseOnControlBar(PlayerIndex) || OwnerBox.OwnerCity.filterwindow.isActive)
                return;
            // Clicks are ignored until the mode's activation transition has finished.
            if (ActivateTransition < 1f)
                return;
            if (hoverBuilding < 0)
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                return;
            }
            StationAt(hoverBuilding, world);
            Assets.screenManager.audiomanager.PlaySound("infantryradio");
            OwnerBox.DeselectAll(PlayerIndex);
        }

        /// <summary>
        /// Puts the squad on the building's roof.
        /// </summary>
        public void StationAt(int index, World world)
        {
            Building building = world.Buildings[index];
            buildingIndex = index;
            Vector2 center = GetRoofCenter(world, index);
            squad = new SniperCharacter();
            // Any earlier squad is replaced. The squad gets the minimum building height and the
            // roof's size in tiles.
            squad.SetData((int)center.X, (int)center.Y, Constants.MINBUILDINGHEIGHT, building.MaxX - building.MinX + 1, building.MaxY - building.MinY + 1);
            squad.ForceAngle(facing);
            // Clearing the target makes the next firing step find one and check the turn again.
            currentTarget = -1;
            Assets.screenManager.particlemanager.DoSmokeRing(center.X, center.Y, 1.0f);
        }

        public override void Update(float elapsedTime, float gameTime, World world)
        {
            base.Update(elapsedTime, gameTime, world);
            // Splats are updated even with no squad, so sounds that are already queued still play
            // out.
            for (int i = 0; i < splats.Length; i++)
                splats[i].Update(gameTime);
            if (squad == null)
                return;
            squad.Update(gameTime);
            // The squad only fires in the action phase, and stops once the level is done.
            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.action || OwnerBox.OwnerCity.levelIsDone)
                return;
            UpdateFiring(gameTime, world);
        }

        /// <summary>
        /// Keeps a living target in range, turns to it when it lies off the line of fire, and
        /// fires once the turn is done and the rifle reloaded.
        /// </summary>
        void UpdateFiring(float gameTime, World world)
        {
            refireTimer = Math.Max(0f, refireTimer - gameTime);
            // aimTimer advances by a step derived from the upgraded aim time (upgradeables[1]) and
            // is clamped.
            aimTimer = Helpers.Clamp(aimTimer + Helpers.GetDelta(gameTime, upgradeables[1].GetCurrentValue()));

            // The target is replaced when there is none, or when it is dead, no longer a zombie or
            // out of range. The turn check runs only on such a change.
            if (currentTarget < 0 || world.persons[currentTarget].IsDead || world.persons[currentTarget].personType != PersonType.zombie || !InRange(world.persons[currentTarget]))
            {
                currentTarget = AcquireClosestZombie(world);
                if (currentTarget < 0)
                    return;
                float angle = Helpers.GetVectorAngle(GetRoofCenter(world), world.persons[currentTarget].Position);
                // IEEERemainder wraps the difference into -π to π. So a facing of 3.1 and an angle
                // of -3.1 differ by about 0.08, not 6.2, and no turn is needed.
                if (Math.Abs(Math.IEEERemainder(angle - facing, Math.PI * 2)) > AIMTOLERANCE)
                {
                    squad.MoveOrder(angle, upgradeables[1].GetCurrentValue());
                    // Zeroing aimTimer holds fire until the turn time has passed.
                    aimTimer = 0f;
                }
                // Facing follows the target even without a turn, so the tolerance is measured from
                // the last target.
                facing = angle;
            }

            if (aimTimer < 1f || refireTimer > 0f)
                return;
            Fire(world);
        }

        void Fire(World world)
        {
            Person target = world.persons[currentTarget];
            // The wait before the next shot comes from the refire-time upgrade, in seconds.
            refireTimer = upgradeables[0].GetCurrentValue();
            Assets.screenManager.particlemanager.DoTracerFire(squad.PosX, squad.PosY, target.Position.X, target.Position.Y);
            Assets.screenManager.audiomanager.PlaySound("sniper", Helpers.RandFloat(0.9f, 1.1f));
            target.HitByBullet(world);
            // The splat reaches the ear a little after the shot, later the farther the zed.
            float delay = 0.1f + Helpers.GetDistanceActual((int)squad.PosX, (int)squad.PosY, (int)target.Position.X, (int)target.Position.Y) / 2000f;
            // If all MAXSPLATS are pending, the shot queues no splat. A zed 400 units away gives a
            // delay of 0.1 + 400 / 2000 = 0.3 seconds.
            for (int i = 0; i < splats.Length; i++)
            {
                if (!splats[i].isActive)
                {
                    splats[i].Activate(delay);
                    break;
                }
            }
            // A kill is counted only when this hit has left the target dead.
            if (target.IsDead)
            {
                missionKills++;
                OwnerBox.AddCatbirdPoints(1);
            }
            // The target is dropped after every shot, so the next frame picks the closest zed
            // again and may turn.
            currentTarget = -1;
        }

        Vector2 GetRoofCenter(World world)
        {
            return GetRoofCenter(world, buildingIndex);
        }

        bool InRange(Person person)
        {
            Vector2 center = GetRoofCenter(OwnerBox.OwnerCity.gameworld);
            // Range is measured in pixels from the roof centre: RANGE tiles times TILESIZE.
            int range = RANGE * Constants.TILESIZE;
            return Helpers.GetDistanceCheap((int)center.X, (int)center.Y, (int)person.Position.X, (int)person.Position.Y, range);
        }

        /// <summary>
        /// The index of the living zed closest to the roof within range, or -1.
        /// </summary>
        int AcquireClosestZombie(World world)
        {
            Building building = world.Buildings[buildingIndex];
            // Integer tile centre: MinX 10 and MaxX 13 give 11.
            int centerX = (building.MinX + building.MaxX) / 2;
            int centerY = (building.MinY + building.MaxY) / 2;
            Vector2 center = GetRoofCenter(world);
            int closest = -1;
            int closestDistance = int.MaxValue;
            // Scans a square reaching RANGE + 1 tiles from the centre tile, which is 21 tiles per
            // side. InRange then keeps only zeds inside the circle.
            for (int y = centerY - RANGE - 1; y <= centerY + RANGE + 1; y++)
            {
                for (int x = centerX - RANGE - 1; x <= centerX + RANGE + 1; x++)
                {
                    if (!world.InBounds(x, y))
                        continue;
                    // Candidates come only from the zombietile grid; maxIndex is the number of
                    // entries in use.
                    World.CharacterTile tile = world.zombietile[x, y];
                    for (int k = 0; k < tile.maxIndex; k++)
                    {
                        Person zed = world.persons[tile.characterIndex[k]];
                        if (zed.IsDead || !InRange(zed))
                            continue;
                        // Squared distances give the same order as real ones. On a tie, the first
                        // zed found is kept.
                        int d = Helpers.GetDistanceSquared((int)center.X, (int)center.Y, (int)zed.Position.X, (int)zed.Position.Y);
                        if (d < closestDistance)
                        {
                            closestDistance = d;
                            closest = tile.characterIndex[k];
                        }
                    }
                }
            }
            return closest;
        }

        public override void Draw(float elapsedTime)
        {
            // The range preview and the help line show only for the active mode in planning, with
            // the mouse off the control bar.
            if (!IsActive || OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning || Helpers.MouseOnControlBar(PlayerIndex))
                return;
            if (hoverBuilding >= 0)
            {
                Vector2 center = GetRoofCenter(OwnerBox.OwnerCity.gameworld, hoverBuilding);
                // Scales the safe-zone sprite so its width matches the range diameter on screen;
                // it spins slowly with worldTimer.
                float scale = Helpers.GetScreenDistance(RANGE * Constants.TILESIZE * 2) / Sprites.bomb.safeZone.rectangle.Width;
                Assets.screenManager.drawmanager.Draw(Sprites.bomb.safeZone, Helpers.GetCoordsFromWorld(center.X, center.Y), Constants.SNIPERCOLOR, Constants.worldTimer * -0.5f, scale, BlendMode.Add);
                Assets.screenManager.drawmanager.DrawHelpline("Left-click to station snipers on this rooftop", ActivateTransition);
            }
            else
            {
                Assets.screenManager.drawmanager.DrawHelpline(string.Format("Point at a free rooftop at least {0}x{0}", Constants.SNIPER_MINBUILDINGSIZE), ActivateTransition);
            }
        }

        static Vector2 GetRoofCenter(World world, int index)
        {
            Building building = world.Buildings[index];
            // Pixel centre of the roof: MinX 10 and MaxX 13 give 11.5 tiles, the middle of the
            // four, times TILESIZE. This is half a tile off the integer centre used by
            // AcquireClosestZombie.
            return new Vector2((building.MinX + building.MaxX) * Constants.TILESIZE / 2f, (building.MinY + building.MaxY) * Constants.TILESIZE / 2f);
        }

        public override void Draw3D()
        {
            if (squad != null)
                squad.Draw();
        }

        public override void DrawButtonIcon(float offset)
        {
            // In planning, the button shows whether the squad has been placed yet.
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
            {
                if (squad != null)
                    DrawButtonPlacedIcon(PositionX, PositionY, offset);
                else
                    DrawButtonUnplacedIcon();
            }
            // The icon is white while the mode is active, and black otherwise.
            Color iconColor = IsActive ? Color.White : Color.Black;
            Assets.screenManager.drawmanager.Draw(Sprites.sniper.icon, new Vector2(PositionX, PositionY + offset), iconColor, 0f, 1f);
        }
    }
}
