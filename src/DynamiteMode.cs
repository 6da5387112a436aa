/*
 * Manages a player's remote charges across the planning and action phases. In planning, a select
 * press on a free tile lays the first unplaced charge and a press on a laid charge lifts it. In
 * action, an action press starts a chain that blows the first still-placed charge each time a
 * timer runs out. Reset sizes the charge slots from the upgrade value plus bought extras, and
 * AddMaxDynamite grows them in place. The state moves from armed to detonating to spent, and Reset
 * returns it to armed. Kills from each blast feed mission kills, owner points and XP.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// Remote charges. In planning they are laid on free tiles, as many as the upgrade allows
    /// plus those bought since; in the action a right-click blows them one after another, the
    /// first DYNAMITE_INITIALTIME after the order and each next DYNAMITE_GAPTIME later.
    /// </summary>
    public class DynamiteMode : ControlMode
    {
        /// <summary>
        /// Armed accepts a detonation order, detonating burns through the charges, and spent
        /// follows the last blast until the next Reset.
        /// </summary>
        enum DynamiteModeState { armed, detonating, spent }

        DynamiteModeState dynamiteState;
        /// <summary>
        /// Tile under the cursor. An X of -1 means no valid spot. The spot keeps its last value
        /// while the mouse is over the control bar.
        /// </summary>
        Point cursorSpot = new Point(-1, -1);
        /// <summary>
        /// Every slot holds a Dynamite object, and laid ones report IsPlaced. The array is empty
        /// until Reset or AddMaxDynamite fills it.
        /// </summary>
        Dynamite[] charges = new Dynamite[0];
        /// <summary>
        /// Bought charges. They outlive Reset because Reset adds them to the upgrade value.
        /// </summary>
        int extraCharges;
        /// <summary>
        /// Counts game time down to the next blast of a chain.
        /// </summary>
        float detonateTimer;

        /// <summary>
        /// The planned charges, kept for a restart; null when nothing is saved.
        /// </summary>
        Point[] save_Positions;

        public DynamiteMode() : base()
        {
            associatedGoodie = new GdDynamite();
            name = Resources.dynamiteName;
            buttonColor = new Color(255, 60, 40);
            modeColor = new Color(255, 60, 40);
            modeType = ModeType.Fortification | ModeType.Useable;
            hovertipDescription = "Remote-detonated charges. Each blasts the tiles around it.\n\nDuring action phase, right-click to detonate.";
            InitializeHovertip();

            // The single upgradeable, read as index 0 in Reset for the base charge count.
            upgradeables = new Upgradeable[]
            {
                new Upgradeable("Max amount", Constants.STAT_DYNAMITE_AMOUNTS, new string[] { "Maximum amount of", "charges you can place." }, null, new string[] { "Left-click to increase", "max charges." }, String.Empty),
            };
        }

        /// <summary>
        /// How many charges may still be laid.
        /// </summary>
        public int FreeChargeCount
        {
            get
            {
                // Counts unplaced slots, so 5 slots with 2 laid gives 3.
                int count = 0;
                for (int i = 0; i < charges.Length; i++)
                {
                    if (!charges[i].IsPlaced)
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// More charges for this and later missions.
        /// </summary>
        public void AddMaxDynamite(int amount)
        {
            // Raising extraCharges keeps the bought charges at the next Reset, and resizing makes
            // them usable now. For example, 3 slots plus an amount of 2 gives 5 slots, with new
            // charges at indices 3 and 4.
            extraCharges += amount;
            int oldLength = charges.Length;
            Array.Resize(ref charges, oldLength + amount);
            for (int i = oldLength; i < charges.Length; i++)
                charges[i] = new Dynamite();
        }

        /// <summary>
        /// Setting applies only the difference, so a stored 4 while holding 1 adds 3. A smaller
        /// stored value gives a negative amount, and Array.Resize then drops the last slots.
        /// </summary>
        protected override int SavedStock
        {
            get { return extraCharges; }
            set { AddMaxDynamite(value - extraCharges); }
        }

        public override void Reset()
        {
            base.Reset();
            dynamiteState = DynamiteModeState.armed;
            detonateTimer = 0f;
            // New unplaced charges replace the old ones, so earlier placements are gone. For
            // example, an upgrade value of 3 plus 2 extras gives 5 slots.
            charges = new Dynamite[(int)upgradeables[0].GetCurrentValue() + extraCharges];
            for (int i = 0; i < charges.Length; i++)
                charges[i] = new Dynamite();
        }

        public override void ClearMode()
        {
            // Charges can only be cleared while planning, never mid-action.
            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning)
                return;
            Assets.screenManager.audiomanager.PlaySound("minedelete");
            for (int i = 0; i < charges.Length; i++)
                charges[i].Deactivate();
        }

        public override void OnSavePositions()
        {
            // An empty layout clears the save so a later restore does not replay an old one.
            Point[] placed = GetOccupiedTiles();
            if (placed.Length > 0)
                save_Positions = placed;
            else
                OnClearSavePositions();
        }

        public override void OnRestorePositions()
        {
            if (save_Positions == null)
                return;
            // Each saved tile takes the next free slot silently. If saves outnumber slots, the
            // surplus brings the error sound and popup.
            for (int i = 0; i < save_Positions.Length; i++)
                PlaceCharge(save_Positions[i].X, save_Positions[i].Y, false);
        }

        public override void OnClearSavePositions()
        {
            save_Positions = null;
        }

        public override Point[] GetOccupiedTiles()
        {
            // The order follows the slots, not the order of placing.
            List<Point> tiles = new List<Point>();
            for (int i = 0; i < charges.Length; i++)
            {
                if (charges[i].IsPlaced)
                    tiles.Add(new Point(charges[i].PosX, charges[i].PosY));
            }
            return tiles.ToArray();
        }

        public override string GetXPString()
        {
            return Resources.xpKills;
        }

        public override int GetXP(GenericArgs e)
        {
            // Integer division, so 7 kills give 2 XP.
            return MissionKills / 3;
        }

        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // The search for the nearest valid tile gets the owner's occupied-tile list, built
            // with this mode's own placed tiles.
            if (!Helpers.MouseOnControlBar(PlayerIndex))
                cursorSpot = Helpers.GetClosestValidSpot(cursorX, cursorY, world, OwnerBox.GetOccupiedTiles(GetOccupiedTiles()));
            HandleInput(elapsedTime, inputManager, cursorX, cursorY, world);
        }

        protected override void UpdateInputPlanning(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // Only a select press acts. It is ignored over the control bar, with the filter window
            // open, or with no valid spot.
            if (!inputManager.OnSelectPress(PlayerIndex))
                return;
            if (Helpers.MouseOnControlBar(PlayerIndex) || OwnerBox.OwnerCity.filterwindow.isActive || cursorSpot.X < 0)
                return;

            // A press on a laid charge lifts it. This lets a full stock be rearranged, as the
            // popup advises.
            int index = GetChargeAt(cursorSpot.X, cursorSpot.Y);
            if (index >= 0)
            {
                charges[index].Deactivate();
                Assets.screenManager.audiomanager.PlaySound("minedelete");
                return;
            }
            PlaceCharge(cursorSpot.X, cursorSpot.Y, true);
        }

        protected override void UpdateInputAction(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            if (inputManager.ActionPress(PlayerIndex) && !Helpers.MouseOnControlBar(PlayerIndex))
                Detonate();
        }

        /// <summary>
        /// Lays a free charge on the tile; with none left, says so and lays nothing.
        /// </summary>
        public bool PlaceCharge(int x, int y, bool playSound)
        {
            // Takes the first unplaced slot.
            int index = GetFreeChargeIndex();
            if (index < 0)
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                Assets.screenManager.AddScreen(new Popup("NO AVAILABLE DYNAMITE", "All charges have been placed. Click on a placed charge to remove it."));
                return false;
            }
            charges[index].PlaceMine(x, y);
            // Tile coordinates times TILESIZE give the pixel position for the smoke.
            Assets.screenManager.particlemanager.DoSmokeRing(x * Constants.TILESIZE, y * Constants.TILESIZE, 1.0f);
            if (playSound)
                Assets.screenManager.audiomanager.PlaySound("mineplace");
            return true;
        }

        /// <summary>
        /// The order to blow the placed charges; refused while none is placed or a chain burns.
        /// </summary>
        public bool Detonate()
        {
            // Only an armed mode with at least one laid charge starts a chain. After spent, no new
            // chain starts until Reset.
            if (dynamiteState != DynamiteModeState.armed || GetOccupiedTiles().Length <= 0)
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                return false;
            }
            Assets.screenManager.audiomanager.PlaySound("infantryradio");
            dynamiteState = DynamiteModeState.detonating;
            // The first blast comes after DYNAMITE_INITIALTIME, and later ones each
            // DYNAMITE_GAPTIME apart, set when each blast fires.
            detonateTimer = Constants.DYNAMITE_INITIALTIME;
            return true;
        }

        int GetChargeAt(int x, int y)
        {
            for (int i = 0; i < charges.Length; i++)
            {
                if (charges[i].IsPlaced && charges[i].PosX == x && charges[i].PosY == y)
                    return i;
            }
            return -1;
        }

        int GetFreeChargeIndex()
        {
            for (int i = 0; i < charges.Length; i++)
            {
                if (!charges[i].IsPlaced)
                    return i;
            }
            return -1;
        }

        public override void Update(float elapsedTime, float gameTime, World world)
        {
            base.Update(elapsedTime, gameTime, world);
            // Charges update every frame, whatever the phase or state.
            for (int i = 0; i < charges.Length; i++)
                charges[i].Update(elapsedTime);

            // The timer runs only while detonating in the action phase, and pauses in any other
            // city state.
            if (dynamiteState != DynamiteModeState.detonating || OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.action)
                return;
            // The timer is reduced by gameTime, not elapsedTime.
            detonateTimer -= gameTime;
            if (detonateTimer > 0f)
                return;
            // The timer is rearmed before the blast, so blasts fall at INITIALTIME, INITIALTIME
            // plus GAPTIME, and so on.
            detonateTimer = Constants.DYNAMITE_GAPTIME;

            int index = GetFirstPlacedIndex();
            // With nothing placed, the tick passes without a blast and without a state change.
            if (index < 0)
                return;
            // The blast's kill count goes to both mission kills and the owner's points.
            int kills = charges[index].Detonate(world, true);
            missionKills += kills;
            OwnerBox.AddCatbirdPoints(kills);
            // Once no placed charge remains, the chain ends and the message appears at the tile of
            // the charge just blown.
            if (GetFirstPlacedIndex() < 0)
            {
                dynamiteState = DynamiteModeState.spent;
                OwnerBox.OwnerCity.gamemessagemanager.AddMessage(new string[] { "DYNAMITE", "SPENT" }, charges[index].PosX, charges[index].PosY, Color.White);
            }
        }

        int GetFirstPlacedIndex()
        {
            for (int i = 0; i < charges.Length; i++)
            {
                if (charges[i].IsPlaced)
                    return i;
            }
            return -1;
        }

        public override void Draw(float elapsedTime)
        {
            // Nothing is drawn while inactive or with the mouse over the control bar.
            if (!IsActive || Helpers.MouseOnControlBar(PlayerIndex))
                return;
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.action)
            {
                // In action, the only hint is the detonate helpline, and only while armed.
                if (dynamiteState == DynamiteModeState.armed)
                    Assets.screenManager.drawmanager.DrawHelpline("Right-click to detonate dynamite", ActivateTransition);
                return;
            }
            if (cursorSpot.X < 0)
                return;
            // Over a laid charge, the remove hint replaces the placement ring.
            if (GetChargeAt(cursorSpot.X, cursorSpot.Y) >= 0)
            {
                Assets.screenManager.drawmanager.DrawHelpline("Left-click to remove dynamite", ActivateTransition);
                return;
            }
            // Yellow while charges remain, red once all are laid.
            Color color = FreeChargeCount > 0 ? new Color(255, 220, 0) : new Color(255, 60, 60);
            // The truncated worldTimer times 5 flips parity every 0.2 of worldTimer, so the ring
            // blinks.
            if ((int)(Constants.worldTimer * 5.0f) % 2 == 0)
            {
                Vector2 coords = Helpers.GetCoordsFromWorld(cursorSpot.X * Constants.TILESIZE, cursorSpot.Y * Constants.TILESIZE);
                Assets.screenManager.drawmanager.Draw(Sprites.menu.hoverCircle32, coords, color, 0f, 1f, BlendMode.Add);
            }
            if (FreeChargeCount > 0)
                Assets.screenManager.drawmanager.DrawHelpline("Left-click to place dynamite", ActivateTransition);
        }

        public override void Draw3D()
        {
            for (int i = 0; i < charges.Length; i++)
            {
                charges[i].Draw();
                // The pulse appears only while this mode is active.
                if (IsActive)
                    charges[i].DrawHoverPulse();
            }
        }

        public override void DrawButtonIcon(float offset)
        {
            // In planning, the placed icon shows once no charge is free, and the unplaced one
            // otherwise.
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
            {
                if (FreeChargeCount <= 0)
                    DrawButtonPlacedIcon(PositionX, PositionY, offset);
                else
                    DrawButtonUnplacedIcon();
            }

            Color iconColor = IsActive ? Color.White : Color.Black;
            // Grey after the chain is spent overrides the active colours.
            if (dynamiteState == DynamiteModeState.spent)
                iconColor = new Color(96, 96, 96);
            Assets.screenManager.drawmanager.Draw(Sprites.Dynamite.icon, new Vector2(PositionX, PositionY + offset), iconColor, 0f, 1f);

            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning)
                return;
            // The counter badge is a slightly larger back circle under an icon-coloured one, with
            // the free count in the back colour. The colours swap when the mode is active.
            Color backColor = IsActive ? Color.Black : Color.White;
            Vector2 counterCoords = new Vector2(PositionX + 38, PositionY + offset - 14.0f);
            Assets.screenManager.drawmanager.Draw(Sprites.menu.circle24, counterCoords, backColor, 0f, 1.15f);
            Assets.screenManager.drawmanager.Draw(Sprites.menu.circle24, counterCoords, iconColor, 0f, 1f);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.accid027, FreeChargeCount.ToString(), counterCoords + new Vector2(0, -4.0f), backColor, 0, TextAlign.CenterCenter, 0.75f);
        }
    }
}
