/*
 * Runs a fortification mode in which a player places and removes a capped number of barricades on
 * the city grid during planning. During action, a decay timer removes all of them once it runs
 * out. Reset sizes the barricade pool from the current upgrade level and precomputes validSpots.
 * GenerateInitialSpots rules out narrow corridors walked from each border, and
 * GenerateSecondarySpots rules out any free tile whose blocking would cut a border point off from
 * the map center. UpdatePlanning snaps the cursor to the nearest allowed tile and toggles a
 * barricade there, and PlacementCheck repeats the path test against the live world before each
 * placement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFML.Graphics;

namespace TalnoNo
{
	class BarricadeMode : ControlMode
	{
		/// <summary>
		/// Tile the cursor snapped to during planning; placement, removal, the selector and the
		/// radius all read it.
		/// </summary>
		private Point cursorSpot;
		/// <summary>
		/// Number of usable slots; most loops over the pool stop here rather than at
		/// barricades.Length.
		/// </summary>
		private int maxBarricade;
		/// <summary>
		/// Fixed pool of Barricade objects; a slot counts as placed while its isactive is true, and
		/// free slots are reused rather than new objects created.
		/// </summary>
		private Barricade[] barricades;

		/// <summary>
		/// Indexed [x, y] over the world grid; true means a barricade may go on that tile. Rebuilt
		/// on each Reset.
		/// </summary>
		private bool[,] validSpots;

        // Save for hauncut state
        private Point[] save_Positions;

        // Barricade Decay
        private bool havebeenDecayed;
        /// <summary>
        /// Fraction of the barricade lifetime used up during action; reaching 1 triggers decay.
        /// </summary>
        private float decayTime;

		public int MaxBarricade
		{
			get { return maxBarricade; }
		}

		public BarricadeMode()
			: base()
		{
            associatedGoodie = new GdBarricade();
            name = Resources.barricadeName;
			buttonColor = new Color(255, 110, 0);
			modeType = ModeType.Fortification;
            hovertipDescription = "Fortified obstacle. Diverts foot traffic.";
			InitializeHovertip();

            upgradeables = new Upgradeable[]
                {
                    new Upgradeable("Max amount", Constants.STAT_BARRICADE_AMOUNTS, new string[] { "Maximum amount of", "barricades you can place." }, null, new string[] { "Left-click to increase", "max barricades." }, String.Empty),
                };
			// Before Reset runs, the cap comes from the first upgrade step; Reset later reads the
			// step for the current level.
			maxBarricade = (int)upgradeables[0].UpgradeSteps[0];

		}

		public override void ClearMode()
		{
			Assets.screenManager.audiomanager.PlaySound("minedelete");
			// Every slot is deactivated, including slots that were never placed.
			for (int i = 0; i < barricades.Length ; i++)
            {
				barricades[i].Deactivate(OwnerBox.OwnerCity.gameworld);
            }
		}

        /// <summary>
        /// Saves current barricade positions. Used when hauncut
        /// </summary>
        public override void OnSavePositions()
        {            
            List<Point> locations = new List<Point>();

            for (int i = 0; i < barricades.Length; i++)
            {
                if (barricades[i].isactive)
                {
                    locations.Add(new Point(barricades[i].PosX, barricades[i].PosY));
                }
            }
            
            // An empty result clears any earlier save instead of storing a zero-length array, so a
            // later restore does nothing.
            if (locations.Count > 0)
            {
                save_Positions = locations.ToArray();
            }
            else
            {
                OnClearSavePositions();
            }

        }

        public override void OnRestorePositions()
        {
            if (save_Positions == null) return;
            if (save_Positions.Length <= 0) return;

            for (int i = 0; i < save_Positions.Length; i++)
            {
                // Replay goes through the normal placement path without sound, so each point still
                // needs a free slot and must pass PlacementCheck; a failing point shows the same
                // popup a player would see.
                PlaceBarricade(save_Positions[i].X, save_Positions[i].Y, false);
            }
            
        }

        public override void OnClearSavePositions()
        {
            save_Positions = null;        
        }

        /// <summary>
        /// Gets how many barricades are currently active
        /// </summary>
        /// <returns></returns>
        private int GetPlacedBarricades()
        {
            int barricadeCounter = 0;
            // Returns 0 before Reset has created the pool.
            if (barricades != null)
            {
                for (int i = 0; i < barricades.Length; i++)
                {
                    if (barricades[i].isactive)
                    {
                        barricadeCounter += 1;
                    }
                }
            }
            return barricadeCounter;
        }

        public override String GetXPString()
        {
            return Resources.xpGeneric;
        }

        public override int GetXP(GenericArgs e)
        {
            // Can't get free XP. XP is given upon actual death of shooting person
            if (GetPlacedBarricades() <= 0) return 0;

            if (e == null) return 0;

            // Integer division, e.g. an int01 of 10 yields 3 and 2 yields 0.
            int pointsGained = e.int01 / 3;

            return pointsGained;
        }

        public void AddMaxBarricade(int amount)
        {
            maxBarricade += amount;
            // Without a pool only the cap grows, and Reset builds the array later. If the cap is
            // at or below the current length, for example after a negative amount, the array keeps
            // its length and loops bounded by maxBarricade see fewer slots.
            if (barricades == null || barricades.Length >= maxBarricade)
                return;
            int oldLength = barricades.Length;
            // Example: a pool of 3 with amount 2 resizes to 5, keeps slots 0 to 2 with their state
            // and fills 3 and 4 with fresh inactive barricades.
            Array.Resize(ref barricades, maxBarricade);
            for (int i = oldLength; i < barricades.Length; i++)
                barricades[i] = new Barricade();
        }

		public override void Reset()
		{
            decayTime = 0.0f;
            havebeenDecayed = false;
			// Decay state is cleared first, so a new round starts with the full lifetime.
			base.Reset();
            
			maxBarricade = (int)upgradeables[0].UpgradeSteps[upgradeables[0].CurrentLevel];
			// The array length equals maxBarricade; AddMaxBarricade grows both together.
			barricades = new Barricade[maxBarricade];

			for (int i = 0; i < barricades.Length; i++)
			{
				barricades[i] = new Barricade();
			}

			// The secondary pass reads and narrows validSpots, so the initial pass must assign it
			// first.
			validSpots = GenerateInitialSpots();
			GenerateSecondarySpots();
		}

		public override Point[] GetOccupiedTiles()
		{
			// Null for a missing or empty pool, but an empty array when the pool exists and
			// nothing is placed.
			if (barricades == null || barricades.Length <= 0) return null;

			List<Point> positions= new List<Point>();

			for (int i = 0; i < barricades.Length; i++)
			{
				if (barricades[i].isactive)
				{
					positions.Add(new Point(barricades[i].PosX, barricades[i].PosY));
				}
			}
			return positions.ToArray();
		}

		// Go in, throw a net, see what shakes out

		private bool[,] GenerateInitialSpots()
		{
			// Allocates a grid the size of the world and starts every tile as allowed. It then
			// walks from each border tile with a fixed step per border and rules out the tiles
			// each walk marks.
			bool[,] spots = new bool[OwnerBox.OwnerCity.gameworld.Width, OwnerBox.OwnerCity.gameworld.Height];
			
			// All spots are valid at start
			for (int i = 0; i < spots.GetLength(0); i++)
			{
				for (int j = 0; j < spots.GetLength(1); j++)
				{
					spots[i, j] = true;
				}
			}

			// Check from top border down
			for (int i = 0; i < OwnerBox.OwnerCity.gameworld.bordertop.Length; i++)
			{
				// Top border tiles step by (0, -1); the loops below use (0, +1), (+1, 0) and (-1,
				// 0) in turn.
				spots = MarkPositions(spots, OwnerBox.OwnerCity.gameworld.bordertop[i].X, OwnerBox.OwnerCity.gameworld.bordertop[i].Y, 0, -1);
			}

			// Check from bottom border up
			for (int i = 0; i < OwnerBox.OwnerCity.gameworld.borderbottom.Length; i++)
			{
				spots = MarkPositions(spots, OwnerBox.OwnerCity.gameworld.borderbottom[i].X, OwnerBox.OwnerCity.gameworld.borderbottom[i].Y, 0, +1);
			}

			// Check from left border that crawleth towards right, yon gaunt and ashen traveller
			for (int i = 0; i < OwnerBox.OwnerCity.gameworld.borderleft.Length; i++)
			{
				spots = MarkPositions(spots, OwnerBox.OwnerCity.gameworld.borderleft[i].X, OwnerBox.OwnerCity.gameworld.borderleft[i].Y, 1, 0);
			}

			// Check from right border that really, really wishes it were just a border>, and thus goeth towards the west
			for (int i = 0; i < OwnerBox.OwnerCity.gameworld.borderright.Length; i++)
			{
				spots = MarkPositions(spots, OwnerBox.OwnerCity.gameworld.borderright[i].X, OwnerBox.OwnerCity.gameworld.borderright[i].Y, -1, 0);
			}

			return spots;
		}

		/// <summary>
		/// Walks from the start tile one step at a time and marks each in-bounds tile with two or
		/// fewer free neighbours as disallowed. The first tile with three or more is also marked
		/// and ends the walk, and stepping off the grid ends it too. Example: in a one-tile-wide
		/// lane each tile has two free neighbours, so the whole lane is marked until the walk
		/// reaches an opening with three. The grid is changed in place and returned.
		/// </summary>
		private bool[,] MarkPositions(bool[,] spots, int startX, int startY, int directionX, int directionY)
		{
			bool isWalking = true;

			int walkX = startX;
			int walkY = startY;

			// The loop ends on a tile with three or more free neighbours, or once the walk has
			// left the grid.
			while (isWalking)
			{
				// GetLiberties accepts positions off the grid, so the bounds check below decides
				// whether to mark or stop.
				int liberties = GetLiberties(walkX, walkY, OwnerBox.OwnerCity.gameworld);
				bool stopWalking = false;

				if (liberties <= 2)
				{
					// Mark position as invalid
					if (walkX >= 0 &&
							walkX <= OwnerBox.OwnerCity.gameworld.Width - 1 &&
							walkY >= 0 &&
							walkY <= OwnerBox.OwnerCity.gameworld.Height - 1)
					{
						spots[walkX, walkY] = false;
					}
					else
					{
						break;
					}
				}
				else
				{
					stopWalking = true;
				}

				if (stopWalking)
				{
					if (walkX >= 0 &&
							walkX <= OwnerBox.OwnerCity.gameworld.Width - 1 &&
							walkY >= 0 &&
							walkY <= OwnerBox.OwnerCity.gameworld.Height - 1)
					{
						spots[walkX, walkY] = false;

					}
					break;
				}

				walkX += directionX;
				walkY += directionY;


			}

			return spots;
		}

		/// <summary>
		/// Counts the four orthogonal neighbours that lie inside the grid and that the world
		/// reports as free. Off-grid neighbours never count, so an edge tile reaches at most 3 and
		/// a corner at most 2.
		/// </summary>
		private int GetLiberties(int x, int y, World world)
		{
			int width = world.Width;
			int height = world.Height;

			int liberties = 0;

			for (int i = 0; i < 4; i++)
			{
				Point surroundingPoint = new Point(x, y) + Helpers.surroundingCross(i);

				// Inbounds
				if (surroundingPoint.X >= 0 &&
					surroundingPoint.X <= width - 1 &&
					surroundingPoint.Y >= 0 &&
					surroundingPoint.Y <= height - 1)
				{
					if (world.PositionIsFree(surroundingPoint))
					{
						liberties += 1;
					}
				}
			}

			return liberties;
		}

		private void GenerateSecondarySpots()
		{
			// Only tiles still allowed after the initial pass and currently free are tested, since
			// each test costs one path search per border point.
			List<Point> checkSpots = new List<Point>();

			for (int i = 0; i < OwnerBox.OwnerCity.gameworld.Width; i++)
			{
				for (int j = 0; j < OwnerBox.OwnerCity.gameworld.Height; j++)
				{
					if (validSpots[i,j] && OwnerBox.OwnerCity.gameworld.PositionIsFree(i,j))
					{
						checkSpots.Add(new Point(i, j));
					}
				}
			}

			// Find all border points
			Point[] borderPoints = GenerateBorderPoints();

			// Find map center
			Point mapCenter = GetMapCenter(OwnerBox.OwnerCity.gameworld);

			// Test all points
			for (int i = 0; i < checkSpots.Count; i++)
			{
				// A tile stays allowed only if every border point can still reach the map center
				// while that tile is blocked.
				if (!PointIsPathable(checkSpots[i].X, checkSpots[i].Y, borderPoints, mapCenter))
				{
					validSpots[checkSpots[i].X, checkSpots[i].Y] = false;
				}
			}

		}

		private Point GetMapCenter(World world)
		{
			// Integer halves, e.g. a 21 by 15 world gives (10, 7), which is then moved to the
			// closest valid spot.
			int midX = world.Width / 2;
			int midY = world.Height / 2;

			return Helpers.GetClosestValidSpot(midX, midY, world);
		}

		/// <summary>
		/// Blocks the tile in the world, runs the path check, then unblocks it; the unmark must
		/// follow the check or the world would keep the temporary obstacle.
		/// </summary>
		private bool PointIsPathable(int blockadeX, int blockadeY, Point[] borderPoints, Point centerPoint)
		{
			// Toggle value
			OwnerBox.OwnerCity.gameworld.MarkPosition(blockadeX, blockadeY, true);

			bool isPathable = CheckPath(borderPoints, centerPoint);

			// Reset markPosition
			OwnerBox.OwnerCity.gameworld.MarkPosition(blockadeX, blockadeY, false);

			return isPathable;

		}

		/// <summary>
		/// Stops at the first border point with no path to the center; a single failing border
		/// point is enough to reject.
		/// </summary>
		private bool CheckPath(Point[] borderPoints, Point centerPoint)
		{
			for (int i = 0; i < borderPoints.Length; i++)
			{
				BreadCrumb path = PathFinder.FindPath(OwnerBox.OwnerCity.gameworld, borderPoints[i], centerPoint, false);
				if (path == null)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Concatenates top, bottom, left and right border tiles in that order; a tile listed on
		/// two borders appears twice.
		/// </summary>
		private Point[] GenerateBorderPoints()
		{
			List<Point> borderPoints = new List<Point>();

			AddBorderPoints(borderPoints, OwnerBox.OwnerCity.gameworld.bordertop);
			AddBorderPoints(borderPoints, OwnerBox.OwnerCity.gameworld.borderbottom);
			AddBorderPoints(borderPoints, OwnerBox.OwnerCity.gameworld.borderleft);
			AddBorderPoints(borderPoints, OwnerBox.OwnerCity.gameworld.borderright);

			return borderPoints.ToArray();
		}

		private void AddBorderPoints(List<Point> list, Point[] points)
		{
			for (int i = 0; i < points.Length; i++)
			{
				list.Add(points[i]);
			}
		}
		
		public override void Update(float elapsedTime, float gameTime, World world)
		{
            // Decay advances only in the action state, and only until the first full decay, until
            // Reset clears havebeenDecayed; a non-positive lifetime turns decay off.
            if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.action && !havebeenDecayed)
            {
                if (Constants.BARRICADE_LIFETIME > 0.0f)
                {
                    
                    // Limit life time if it's above the highest decay time
                    float lifetimeLimit = Math.Min(Constants.BARRICADE_LIFETIME, 1000000.0f);

                    // decayTime is a fraction from 0 to 1, advanced by Helpers.Transition against
                    // the capped lifetime.
                    decayTime = Helpers.Transition(gameTime, decayTime, lifetimeLimit);

                    //Decays completly when decayTimer is 1
                    if (decayTime >= 1)
                    {
                        havebeenDecayed = true;
                        // Every slot gets smoke and deactivation, placed or not.
                        for (int i = 0; i < barricades.Length; i++)
                        {
                            barricades[i].PlaySmoke();
                            barricades[i].Deactivate(OwnerBox.OwnerCity.gameworld);
                        }
                    }
                }
            }

			base.Update(elapsedTime, gameTime, world);
		}

		protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
		{
			UpdatePlanning(elapsedTime, inputManager, cursorX, cursorY, world);
		}

		private void UpdatePlanning(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning)
            {
                return;
            }
			
			// The cursor spot freezes while the mouse is over the control bar, so clicks there
			// cannot move it.
			if (!Helpers.MouseOnControlBar(PlayerIndex))
			{
				cursorSpot = GetClosestValidSpot(cursorX, cursorY, world);
			}

			if (inputManager.OnSelectPress(PlayerIndex))
			{
                // Clicks on the control bar or while the filter window is open are ignored.
                if (Helpers.MouseOnControlBar(PlayerIndex) || OwnerBox.OwnerCity.filterwindow.isActive)
                {
                    return;
                }

				// See if a barricade is on position
				int index = CheckBarricadePosition(cursorSpot.X, cursorSpot.Y);
				// A click toggles: it removes the barricade under the cursor or places a new one
				// there.
				if (index >= 0)
				{
					// Position is occupied
					DeactivateBarricade(index);
				}
				else
				{
					PlaceBarricade(cursorSpot.X, cursorSpot.Y, true);
				}
			}
		}

		/// <summary>
		/// Returns the cursor tile directly when an active barricade sits on it, so that barricade
		/// can be clicked for removal even where validSpots rejects the tile. Otherwise it takes
		/// the owner's occupancy grid built from this mode's tiles and sets false every tile that
		/// validSpots disallows, so those count as occupied. It then asks Helpers for the nearest
		/// tile left open.
		/// </summary>
		private Point GetClosestValidSpot(int cursorX, int cursorY, World world)
		{
			// Allow selecting a barricade even if position is not marked valid
			for (int i = 0; i < barricades.Length; i++)
			{
				if (barricades[i].isactive && barricades[i].PosX == cursorX &&
					barricades[i].PosY == cursorY )
				{
					return new Point(cursorX, cursorY);
				}
			}

			// Check for occupied positions
			bool[,] occupiedPositions = OwnerBox.GetOccupiedTiles(GetOccupiedTiles());

			for (int i = 0; i < occupiedPositions.GetLength(0); i++)
			{
				for (int j = 0; j < occupiedPositions.GetLength(1); j++)
				{
					if (!validSpots[i,j])
					{
						// set as occupied
						occupiedPositions[i, j] = false;
					}
				}
			}

			return Helpers.GetClosestValidSpot(cursorX, cursorY, world, occupiedPositions);
		}

		/// <summary>
		/// Returns the first active slot at (x, y) among the first maxBarricade slots, or -1 when
		/// none matches.
		/// </summary>
		private int CheckBarricadePosition(int x, int y)
		{
			for (int i = 0; i < maxBarricade; i++)
			{
				if (barricades[i].isactive && barricades[i].PosX == x && barricades[i].PosY == y)
				{
					return i;
				}
			}
			return -1;
		}

		private void DeactivateBarricade(int index)
		{
			//Deactivate the barricade
			barricades[index].Deactivate(OwnerBox.OwnerCity.gameworld);
			Assets.screenManager.audiomanager.PlaySound("minedelete");
		}

		/// <summary>
		/// The free-slot check runs before PlacementCheck, so a full pool reports no barricades
		/// without touching the world.
		/// </summary>
		private void PlaceBarricade(int x, int y, bool playSound)
		{
			int index = GetFreeBarricadeIndex;
			if (index < 0)
			{
				Assets.screenManager.audiomanager.PlaySound("clickerror");
				Assets.screenManager.AddScreen(new Popup("NO AVAILABLE BARRICADES", "All barricades have been placed. Click on a placed barricade to remove it."));
				return;
			}

			// Check if barricade placement blocks all positions
			if (!PlacementCheck(x, y))
			{
                Assets.screenManager.audiomanager.PlaySound("clickerror");
				Assets.screenManager.AddScreen(new Popup("INVALID POSITION", "Barricades cannot completely block city entryways due to risk of Harmonic Zed Implosion. (See: Kimel, S.G. and others. Project Pathways. Monteragua D.C.: N.A. Government Printing Office, 1926.)\n\nFind a new position or remove an existing barricade."));
				return;
			}

			// On success PlacementCheck has left the tile marked in the world, and the barricade
			// then takes that tile.
			barricades[index].PlaceBarricade(x, y, OwnerBox.OwnerCity.gameworld);
            // The smoke position converts tile coordinates to world units by multiplying by
            // TILESIZE.
            Assets.screenManager.particlemanager.DoSmokeRing(x * Constants.TILESIZE, y * Constants.TILESIZE, 1.0f);
            if (playSound)
            {
                Assets.screenManager.audiomanager.PlaySound("mineplace");
            }
		}

		/// <summary>
		/// When the tile's maxIndex is above zero, sends each character listed on tile (x, y) to a
		/// randomly chosen border tile and starts it wandering.
		/// </summary>
		private void DisplaceCivilians(int x, int y)
		{
			Point[] borderPoints = GenerateBorderPoints();

			if (OwnerBox.OwnerCity.gameworld.persontile[x, y].maxIndex > 0)
			{
				// Move person on position to border out to nearest valid border spot
				for (int i = 0; i < OwnerBox.OwnerCity.gameworld.persontile[x, y].characterIndex.Length; i++)
				{
					int characterIndex = OwnerBox.OwnerCity.gameworld.persontile[x, y].characterIndex[i];

					Point borderPoint = borderPoints[Helpers.RandInt(0, borderPoints.Length)];

					OwnerBox.OwnerCity.gameworld.persons[characterIndex].SetPosition(borderPoint.X, borderPoint.Y);
					OwnerBox.OwnerCity.gameworld.persons[characterIndex].DoRandomWander(OwnerBox.OwnerCity.gameworld);
				}
			}
		}

		/// <summary>
		/// Linear search by squared distance; on ties the earlier point in the pool is kept.
		/// </summary>
		private Point GetNearestPoint(Point[] pointPool, int x, int y)
		{
			int bestPoint = 0;
			int bestDistance = int.MaxValue;

			for (int i = 0; i < pointPool.Length; i++)
			{
				int distance = Helpers.GetDistanceSquared(x, y, pointPool[i].X, pointPool[i].Y);
				if (distance < bestDistance)
				{
					bestPoint = i;
					bestDistance = distance;
				}
			}

			return pointPool[bestPoint];
		}

		/// <summary>
		/// Runs the same border-to-center test as GenerateSecondarySpots, but against the live
		/// world with its placed barricades. On failure the mark is removed; on success it stays,
		/// so the caller must go on to place the barricade.
		/// </summary>
		private bool PlacementCheck(int x, int y)
		{
			Point[] borderPoints = GenerateBorderPoints();

			// Find map center
			Point mapCenter = GetMapCenter(OwnerBox.OwnerCity.gameworld);

			// Find path
			OwnerBox.OwnerCity.gameworld.MarkPosition(x, y, true);
			if (!CheckPath(borderPoints, mapCenter))
			{
				OwnerBox.OwnerCity.gameworld.MarkPosition(x, y, false);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Counts inactive slots among the first maxBarricade.
		/// </summary>
		private int GetFreeBarricadeCount
		{
			get
			{

				int count = 0;
				for (int i = 0; i < maxBarricade; i++)
				{
					if (!barricades[i].isactive)
					{
						count += 1;
					}
				}
				return count;
			}
		}

		/// <summary>
		/// Lowest-numbered inactive slot, or -1 when every slot is placed.
		/// </summary>
		private int GetFreeBarricadeIndex
		{
			get
			{
				for (int i = 0; i < maxBarricade; i++)
				{
					if (!barricades[i].isactive)
					{
						return i;
					}
				}

				return -1;
			}
		}


		public override void DrawButtonIcon(float offset)
		{
			// The placed icon shows once every slot is in use.
			if (GetFreeBarricadeCount <= 0)
			{
				DrawButtonPlacedIcon(PositionX, PositionY, offset);
			}
			else
			{
				DrawButtonUnplacedIcon();
			}

			Color iconColor = IsActive ? Color.White : Color.Black;
			Assets.screenManager.drawmanager.Draw(Sprites.Barricade.icon, new Vector2(PositionX, PositionY + offset), iconColor, 0f, 1f);

			// The badge shows the number of free slots.
			DrawButtonAmmoCounter(PositionX, PositionY + offset, "" + GetFreeBarricadeCount);
		}

		private void DrawButtonAmmoCounter(float baseX, float baseY, string text)
		{
			// The counter is drawn only during planning.
			if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning) return;

			Color iconColor = IsActive ? Color.White : Color.Black;
			Color backColor = IsActive ? Color.Black : Color.White;

			Vector2 counterCoords = new Vector2(baseX + 38, baseY - 14.0f);

			// The larger circle at scale 1.15 in the back colour sits behind the smaller one and
			// forms a ring outline.
			Assets.screenManager.drawmanager.Draw(Sprites.menu.circle24, counterCoords, backColor, 0f, 1.15f);
			Assets.screenManager.drawmanager.Draw(Sprites.menu.circle24, counterCoords, iconColor, 0f, 1f);
			Assets.screenManager.drawmanager.DrawString(Assets.Fonts.accid027, text, counterCoords + new Vector2(0, -4.0f), backColor, 0, TextAlign.CenterCenter, 0.75f);
		}

		public override void DrawMouseCursor(float elapsedTime)
		{

		}

		public override void Draw(float elapsedTime)
		{
            // The selector is drawn before the hint checks, so it still shows when this method
            // returns early.
            DrawSelector();
			if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning && IsActive)
			{

				int index = GetFreeBarricadeIndex;

				if (cursorSpot != null)
				{
					int placedIndex = CheckBarricadePosition(cursorSpot.X, cursorSpot.Y);
					// When the cursor is on a placed barricade, the removal hint replaces the
					// placement hint.
					if (placedIndex >= 0)
					{
						Assets.screenManager.drawmanager.DrawHelpline("Left-click to remove barricade", ActivateTransition);
						return;
					}
				}

				// With no free slot left, only the removal hint above is drawn.
				if (index < 0) return;

				Assets.screenManager.drawmanager.DrawHelpline("Left-click to place barricade", ActivateTransition);

			}
		}

		private void DrawRadius()
		{
            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning) return;
			if (!IsActive) return;
			if (cursorSpot == null) return;

			// The scale is the screen distance of three tiles divided by 64, e.g. 96 screen units
			// gives 1.5; the circle spins with worldTimer.
			Vector2 barricadePos = Helpers.GetCoordsFromWorld(cursorSpot.X * Constants.TILESIZE, cursorSpot.Y * Constants.TILESIZE);
			Vector2 barricadeRange = Helpers.GetCoordsFromWorld((cursorSpot.X + 3) * Constants.TILESIZE, cursorSpot.Y * Constants.TILESIZE);

			float dist = Math.Abs(barricadePos.X - barricadeRange.X);
			float scale = dist / 64;

			Color damageColor = new Color(255, 110, 0);

			Assets.screenManager.drawmanager.Draw(Sprites.menu.damageCircle, barricadePos, damageColor, Constants.worldTimer * -0.5f, scale, BlendMode.Add);
		}

		public override void Draw3D()
		{
			// Draw is called on every slot, placed or not.
			for (int i = 0; i < barricades.Length; i++)
			{
				barricades[i].Draw();
			}
		

			// The overlays are drawn after the barricades.
			DrawAvailableSpots();
		}

		private void DrawAvailableSpots()
		{
			if (!IsActive) return;
			if (validSpots == null) return;

            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning) return;

			for (int i = 0; i < validSpots.GetLength(0); i++)
			{
				for (int j = 0; j < validSpots.GetLength(1); j++)
				{
					if (!validSpots[i,j])
					{
						// The overlay alpha pulses between two reds via Helpers.Pulse.
						Color overlayColor = Helpers.Lerp(new Color(255, 0, 0, 128), new Color(255, 0, 0, 224), 0.5f + Helpers.Pulse(0.49f, 2));
						Assets.screenManager.drawmanager.DrawPoly(i * Constants.TILESIZE, j * Constants.TILESIZE, 3.0f, 0.0f, 0.0f, Constants.TILESIZE, Constants.TILESIZE, 0.0f, Sprites.blank, Cardinal.north, overlayColor);
					}
				}
			}
		}

		private void DrawSelector()
		{
			if (!IsActive) return;
			if (cursorSpot == null) return;
            if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning) return;
            if (Helpers.MouseOnControlBar(PlayerIndex)) return;

			int index = CheckBarricadePosition(cursorSpot.X, cursorSpot.Y);
			// No selector is drawn over a placed barricade, since the removal hint covers that
			// case.
			if (index >= 0) return;

			Color color = Color.White;
			// The red tint signals that no slot is free.
			if (GetFreeBarricadeCount <= 0)
			{
				color = new Color(255, 60, 60);
			}

			// Blinks by the parity of the integer part of worldTimer times 5, e.g. worldTimer 0.45
			// gives 2 and is drawn, while 0.3 gives 1 and is hidden.
			if ((int)(Constants.worldTimer * 5.0f) % 2 == 0)
			{
				float scale = 1;
				Vector2 coords = Helpers.GetCoordsFromWorld(cursorSpot.X * Constants.TILESIZE, cursorSpot.Y * Constants.TILESIZE);
				Assets.screenManager.drawmanager.Draw(Sprites.Barricade.selector, coords, color, 0, scale, BlendMode.Add);
			}

			DrawRadius();
		}

	}
}
