/*
 * Keeps a fixed pool of Landmine objects whose size comes from the first upgrade on each Reset. In
 * planning, a select press on the hovered spot either removes the mine already there or lays the
 * first inactive mine from the pool. Save and restore copy the laid tiles out and back through
 * PlaceMine. Update passes game time to every mine, and kills the mines report come back through
 * OnMineKill. The pool starts empty, so until Reset runs nothing can be laid, counted or drawn.
 */
using System;
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// Minefield mode. In planning the mines are laid on free tiles, as many as the upgrade
    /// allows; in the action each one blows up under the first zed that steps on it.
    /// </summary>
    public class LandmineMode : ControlMode
    {
        /// <summary>
        /// A negative X means no valid spot; planning input and Draw both check this before using
        /// the spot.
        /// </summary>
        Point cursorSpot = new Point(-1, -1);
        /// <summary>
        /// A mine counts as laid while its isactive flag is set, and as free to lay otherwise.
        /// </summary>
        Landmine[] mines = new Landmine[0];

        /// <summary>
        /// The planned mines, kept for a restart; null when nothing is saved.
        /// </summary>
        Point[] save_Positions;

        public LandmineMode() : base()
        {
            associatedGoodie = new GdLandmine();
            name = Resources.landmine;
            buttonColor = Constants.MINECOLOR;
            modeColor = Constants.MINECOLOR;
            modeType = ModeType.Fortification;
            hovertipDescription = "Proximity mines. Explode under the first Zed that steps on them.";
            InitializeHovertip();

            upgradeables = new Upgradeable[]
            {
                new Upgradeable("Max amount", Constants.STAT_LANDMINE_AMOUNTS, new string[] { "Maximum amount of", "landmines you can place." }, null, new string[] { "Left-click to increase", "max landmines." }, String.Empty),
            };
        }

        /// <summary>
        /// How many mines may still be laid.
        /// </summary>
        public int FreeMineCount
        {
            // Counts the inactive mines in the pool; with a pool of 4 and 3 laid it returns 1. The
            // red cursor and the number on the button both read it.
            get
            {
                int count = 0;
                for (int i = 0; i < mines.Length; i++)
                {
                    if (!mines[i].isactive)
                        count++;
                }
                return count;
            }
        }

        public override void Reset()
        {
            base.Reset();
            // The amount is read from the upgrade on every reset, which drops the mines laid before.
            mines = new Landmine[(int)upgradeables[0].GetCurrentValue()];
            // Every mine gets OnMineKill as its callback, so kills flow back into this mode.
            for (int i = 0; i < mines.Length; i++)
                mines[i] = new Landmine(OnMineKill);
        }

        public override void ClearMode()
        {
            Assets.screenManager.audiomanager.PlaySound("minedelete");
            for (int i = 0; i < mines.Length; i++)
                mines[i].Deactivate();
        }

        /// <summary>
        /// An empty layout clears the save instead of keeping it, so a later restore lays nothing.
        /// </summary>
        public override void OnSavePositions()
        {
            Point[] placed = GetOccupiedTiles();
            if (placed.Length > 0)
                save_Positions = placed;
            else
                OnClearSavePositions();
        }

        /// <summary>
        /// Each saved tile goes through PlaceMine without sound. If the pool has fewer free mines
        /// than saved tiles, each extra tile brings up the no-mines popup.
        /// </summary>
        public override void OnRestorePositions()
        {
            if (save_Positions == null)
                return;
            for (int i = 0; i < save_Positions.Length; i++)
                PlaceMine(save_Positions[i].X, save_Positions[i].Y, false);
        }

        public override void OnClearSavePositions()
        {
            save_Positions = null;
        }

        public override Point[] GetOccupiedTiles()
        {
            List<Point> tiles = new List<Point>();
            for (int i = 0; i < mines.Length; i++)
            {
                if (mines[i].isactive)
                    tiles.Add(new Point(mines[i].PosX, mines[i].PosY));
            }
            return tiles.ToArray();
        }

        public override string GetXPString()
        {
            return Resources.xpKills;
        }

        /// <summary>
        /// Integer division: 7 mission kills give 2 XP.
        /// </summary>
        public override int GetXP(GenericArgs e)
        {
            return MissionKills / 3;
        }

        /// <summary>
        /// e.int01 carries the number of kills. The same number is added to the mission count and
        /// to the box's catbird points.
        /// </summary>
        void OnMineKill(object sender, GenericArgs e)
        {
            missionKills += e.int01;
            OwnerBox.AddCatbirdPoints(e.int01);
        }

        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            // Over the control bar the spot from the last frame is kept; a mine already laid can
            // be picked, so a click on it removes it.
            if (!Helpers.MouseOnControlBar(PlayerIndex))
                cursorSpot = Helpers.GetClosestValidSpot(cursorX, cursorY, world, OwnerBox.GetOccupiedTiles(GetOccupiedTiles()));
            HandleInput(elapsedTime, inputManager, cursorX, cursorY, world);
        }

        /// <summary>
        /// Only a select press from this player counts. It is ignored over the control bar, while
        /// the filter window is open, or when no valid spot is found.
        /// </summary>
        protected override void UpdateInputPlanning(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            if (!inputManager.OnSelectPress(PlayerIndex))
                return;
            if (Helpers.MouseOnControlBar(PlayerIndex) || OwnerBox.OwnerCity.filterwindow.isActive || cursorSpot.X < 0)
                return;

            // Removal is checked before placing, so a second click on the same tile takes its mine
            // back off.
            int index = GetMineAt(cursorSpot.X, cursorSpot.Y);
            if (index >= 0)
            {
                mines[index].Deactivate();
                Assets.screenManager.audiomanager.PlaySound("minedelete");
                return;
            }
            PlaceMine(cursorSpot.X, cursorSpot.Y, true);
        }

        /// <summary>
        /// Lays a free mine on the tile; with none left, says so and lays nothing.
        /// </summary>
        public bool PlaceMine(int x, int y, bool playSound)
        {
            // The first inactive mine in the pool is reused; -1 means every mine is already laid.
            int index = GetFreeMineIndex();
            if (index < 0)
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                Assets.screenManager.AddScreen(new Popup("NO AVAILABLE LANDMINES", "All landmines have been placed. Click on a placed landmine to remove it."));
                return false;
            }
            mines[index].PlaceMine(x, y);
            // Tile indices are multiplied by TILESIZE to place the smoke ring in world
            // coordinates.
            Assets.screenManager.particlemanager.DoSmokeRing(x * Constants.TILESIZE, y * Constants.TILESIZE, 1.0f);
            if (playSound)
                Assets.screenManager.audiomanager.PlaySound("mineplace");
            return true;
        }

        int GetMineAt(int x, int y)
        {
            for (int i = 0; i < mines.Length; i++)
            {
                if (mines[i].isactive && mines[i].PosX == x && mines[i].PosY == y)
                    return i;
            }
            return -1;
        }

        int GetFreeMineIndex()
        {
            for (int i = 0; i < mines.Length; i++)
            {
                if (!mines[i].isactive)
                    return i;
            }
            return -1;
        }

        public override void Update(float elapsedTime, float gameTime, World world)
        {
            base.Update(elapsedTime, gameTime, world);
            // In planning no zed walks the streets, so the mines only grow in.
            for (int i = 0; i < mines.Length; i++)
                mines[i].Update(gameTime, world, OwnerBox.OwnerCity.gamemessagemanager);
        }

        public override void Draw(float elapsedTime)
        {
            // The cursor and help lines are drawn only while this mode is active and the city is
            // in planning.
            if (!IsActive || OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning)
                return;
            if (cursorSpot.X < 0 || Helpers.MouseOnControlBar(PlayerIndex))
                return;

            // On a tile that already has a mine, only the remove hint is shown.
            if (GetMineAt(cursorSpot.X, cursorSpot.Y) >= 0)
            {
                Assets.screenManager.drawmanager.DrawHelpline("Left-click to remove landmine", ActivateTransition);
                return;
            }

            // The cursor turns red when no free mine is left, telling the player a click will only
            // bring the popup.
            Color color = FreeMineCount > 0 ? Constants.MINECOLOR : new Color(255, 60, 60);
            // The cursor blinks: worldTimer times 5 is truncated and the circle is drawn on even
            // values, so it shows for 0.2 of a timer unit and hides for the next 0.2.
            if ((int)(Constants.worldTimer * 5.0f) % 2 == 0)
            {
                Vector2 coords = Helpers.GetCoordsFromWorld(cursorSpot.X * Constants.TILESIZE, cursorSpot.Y * Constants.TILESIZE);
                Assets.screenManager.drawmanager.Draw(Sprites.menu.hoverCircle32, coords, color, 0f, 1f, BlendMode.Add);
            }
            if (FreeMineCount > 0)
                Assets.screenManager.drawmanager.DrawHelpline("Left-click to place landmine", ActivateTransition);
        }

        public override void Draw3D()
        {
            // Every pool entry is drawn; what an inactive mine draws is left to Landmine.
            for (int i = 0; i < mines.Length; i++)
                mines[i].Draw();
        }

        public override void DrawButtonIcon(float offset)
        {
            // The placed icon shows once every mine in the pool is laid; otherwise the unplaced
            // icon shows.
            if (FreeMineCount <= 0)
                DrawButtonPlacedIcon(PositionX, PositionY, offset);
            else
                DrawButtonUnplacedIcon();

            // The colours swap with IsActive, so the icon and the counter stay in contrast with
            // the button state.
            Color iconColor = IsActive ? Color.White : Color.Black;
            Assets.screenManager.drawmanager.Draw(Sprites.mine.icon, new Vector2(PositionX, PositionY + offset), iconColor, 0f, 1f);

            // The free-mine counter appears only in planning.
            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning)
                return;
            Color backColor = IsActive ? Color.Black : Color.White;
            // The counter sits 38 pixels right of the button's position and 14 pixels above it.
            Vector2 counterCoords = new Vector2(PositionX + 38, PositionY + offset - 14.0f);
            // A back-coloured circle at 1.15 scale is drawn under an icon-coloured circle at full
            // scale, which gives the counter an outline.
            Assets.screenManager.drawmanager.Draw(Sprites.menu.circle24, counterCoords, backColor, 0f, 1.15f);
            Assets.screenManager.drawmanager.Draw(Sprites.menu.circle24, counterCoords, iconColor, 0f, 1f);
            // The number is drawn in the back colour, nudged 4 pixels up, so it reads against the
            // inner circle.
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.accid027, FreeMineCount.ToString(), counterCoords + new Vector2(0, -4.0f), backColor, 0, TextAlign.CenterCenter, 0.75f);
        }
    }
}
