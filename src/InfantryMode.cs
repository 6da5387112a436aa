/*
 * Runs one infantry squad for a player: placing it under the cursor during planning, giving it
 * move orders during the action phase, raising a new one after it dies, saving and restoring its
 * tile, and drawing its selection markers. The squadron field is the shared state, and null means
 * no squad exists. UpdateInput picks the nearest valid tile into cursorSpot before HandleInput
 * runs, and the planning and action handlers read that tile. When the squad dies it raises
 * OnDeathEvent, which posts a message and nulls the field, so the next right-click in the action
 * phase spawns a replacement.
 */
using SFML.Graphics;
using SFML.Window;
using SFML.Audio;
using Tao.OpenGl;

namespace TalnoNo
{
	/// <summary>
	/// Control-bar mode that owns at most one Infantry in the world at a time.
	/// </summary>
	class InfantryMode : ControlMode
	{
		/// <summary>
		/// The live squad, or null when none is placed or after it died or was killed by ClearMode,
		/// Deactivate or Reset.
		/// </summary>
		Infantry squadron;
		/// <summary>
		/// Tile nearest the cursor that GetClosestValidSpot accepts; (-1, -1) means no valid tile,
		/// and UpdateInput stops there.
		/// </summary>
		Point cursorSpot;
		/// <summary>
		/// Tile at which line of sight was last refreshed during planning, so the refresh runs only
		/// when the cursor changes tile.
		/// </summary>
		Point lastCursorSpot;
		/// <summary>
		/// Pop-in progress of the planning selection circle, clamped to 0..1 and reset to 0 by
		/// Activate.
		/// </summary>
		float planningSelectTransition;
		/// <summary>
		/// Saved tile for OnRestorePositions; a negative value in either coordinate means nothing
		/// is saved.
		/// </summary>
		int save_X = -1;
		int save_Y = -1;

		public InfantryMode()
		{
			associatedGoodie = new GdInfantry();
			modeColor = Constants.INFANTRYCOLOR;
			name = Resources.infantryName;
			buttonColor = Constants.INFANTRYCOLOR;
			// Flags are combined bitwise, so this mode counts as both a fortification and a
			// useable mode.
			modeType = ControlMode.ModeType.Fortification | ControlMode.ModeType.Useable;
			hovertipDescription = "Mobile squadron. Fires at the closest Zed.\n\nDuring action phase, right-click to designate move order.";
			InitializeHovertip();
			cursorSpot = new Point(-1, -1);
			lastCursorSpot = new Point(-1, -1);

			// Index 0 is accuracy and index 1 is speed; AddInfantrySquad relies on this order when
			// it calls SetStats.
			upgradeables = new Upgradeable[2] 
			{new Upgradeable("Accuracy", Constants.INFANTRY_ACCURACY, new string[]{"Firing accuracy."},								null, new string[] {"Left-click to upgrade accuracy."}, 100.0f, "%"),
				new Upgradeable("Speed", Constants.INFANTRY_SPEED, new string[]{"Movement speed."},										null, new string[] {"Left-click to upgrade","move speed."}, 100.0f, "%")};

		}
		
		/// <summary>
		/// With no squad this returns early, so base.ClearMode runs only when a squad existed and
		/// was killed.
		/// </summary>
		public override void ClearMode()
		{
			if (squadron == null)
				return;
			
			squadron.Kill(OwnerBox.OwnerCity.gameworld, false);
			squadron = null;

			base.ClearMode();
		}
		
		/// <summary>
		/// With no squad the earlier saved tile is left unchanged.
		/// </summary>
		public override void OnSavePositions()
		{
			if (squadron == null)
				return;
			save_X = squadron.TilePosition.X;
			save_Y = squadron.TilePosition.Y;
		}

		/// <summary>
		/// Spawns at the saved tile only when no squad exists, so a living squad keeps its current
		/// place.
		/// </summary>
		public override void OnRestorePositions()
		{
			if (save_X < 0 || save_Y < 0)
				return;
			if (squadron == null)
				AddInfantrySquad(save_X, save_Y, OwnerBox.OwnerCity.gameworld);
		}
		
		public override void OnClearSavePositions()
		{
			save_X = -1;
			save_Y = -1;
		}

		/// <summary>
		/// UpdateInput hands this single tile to OwnerBox.GetOccupiedTiles when it builds the
		/// occupancy grid for cursor placement.
		/// </summary>
		public override Point[] GetOccupiedTiles()
		{
			if (squadron == null)
				return null;
			
			return new Point[] 
				{
					squadron.TilePosition
				};
		}
		
		/// <summary>
		/// Returns the mode name when the mode is available but no squad is placed; null means this
		/// mode raises no objection.
		/// </summary>
		public override string ReadyForAction()
		{
			if (isAvailable == false)
				return null;
			if (squadron == null)
				return name;
			return null;
		}
		
		public override string	GetXPString()
		{
			return Resources.xpKills;
		}
		
		public override int GetXP(GenericArgs e)
		{
			return MissionKills;
		}
		
		/// <summary>
		/// Pixel position is divided by TILESIZE and truncated to a tile; if TILESIZE were 32, X
		/// 100 would give tile 3.
		/// </summary>
		void OnDeathEvent(object sender, GenericArgs e)
		{
			if (squadron == null)
				return;
			OwnerBox.OwnerCity.gamemessagemanager.AddMessage(new string[]{"INFANTRY","DESTROYED"},
			                                                  (int)(squadron.Position.X/Constants.TILESIZE),
			                                                  (int)(squadron.Position.Y/Constants.TILESIZE),
			                                                  Color.White);
			
			OnDeath();
		}

		/// <summary>
		/// The squad is gone; in the action a right-click raises a new one.
		/// </summary>
		public override void OnDeath()
		{
			squadron = null;
		}

		public override void Reset()
		{
			base.Reset();
			squadron = null;
		}
		
		/// <summary>
		/// While this mode is active in planning its bar button can't be clicked.
		/// </summary>
		protected override bool isBarButtonClickable()
		{
			if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning && IsActive)
					return false;
			return true;
		}

		/// <summary>
		/// Over the control bar the cursor spot is not recomputed, so the previous tile stays in
		/// use.
		/// </summary>
		protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
		{
			if (Helpers.MouseOnControlBar(PlayerIndex) == false)
			{
				bool[,] occupiedTiles = OwnerBox.GetOccupiedTiles(GetOccupiedTiles());
				cursorSpot = Helpers.GetClosestValidSpot(cursorX, cursorY, world, occupiedTiles);
			}
		
			if (cursorSpot.X < 0)
				return;
			
			HandleInput(elapsedTime, inputManager, cursorX, cursorY, world);
		}
		
		public override void Activate(int playerIndex, GenericArgs e)
		{
			base.Activate(playerIndex, e);
			
			planningSelectTransition = 0.0f;
			Assets.screenManager.audiomanager.PlaySound("bark");
		}
		
		/// <summary>
		/// Only during planning does deactivation kill and forget the squad; in other states the
		/// squad stays in the world.
		/// </summary>
		public override void Deactivate()
		{
			if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning)
				return;
			
			if (squadron == null)
				return;
			
			squadron.Kill(OwnerBox.OwnerCity.gameworld, false);
			squadron = null;
		}
		
		/// <summary>
		/// In planning the squad is spawned on demand and moved to the cursor tile every frame.
		/// </summary>
		protected override void UpdateInputPlanning(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
		{
			//update positions and orders in case they have changed
			planningSelectTransition = Helpers.Clamp(planningSelectTransition + Helpers.GetDelta(elapsedTime, 0.3f));

			if (squadron == null)
			{
				AddInfantrySquad(cursorSpot.X, cursorSpot.Y, world);
			}
			
			if (squadron != null)
			{
				squadron.SetPosition(cursorSpot.X, cursorSpot.Y);
				
				// Line of sight is refreshed only when the cursor changes tile, not on every
				// frame.
				if (lastCursorSpot.X != cursorSpot.X || lastCursorSpot.Y != cursorSpot.Y)
				{
					lastCursorSpot.X = cursorSpot.X;
					lastCursorSpot.Y = cursorSpot.Y;
					//refresh their line of sight visibility
					squadron.UpdateHuman(elapsedTime, world, OwnerGeoscape.player1.GameModifiers);
				}
			}
			
			// Confirming needs the mouse off the bar, the activation transition at full, and the
			// filter window closed.
			if (inputManager.OnSelectPress(PlayerIndex) &&
			    Helpers.MouseOnControlBar(PlayerIndex) == false &&
			    ActivateTransition >= 1.0f &&
			    OwnerBox.OwnerCity.filterwindow.isActive == false)
			{
				Assets.screenManager.audiomanager.PlaySound("infantryradio");
				OwnerBox.DeselectAll(PlayerIndex);
				Assets.screenManager.particlemanager.DoSmokeRing(squadron.Position.X, squadron.Position.Y, 1.0f);
			}
		}

		/// <summary>
		/// The action press spawns a squad when none exists, and otherwise issues a move order to
		/// the cursor tile.
		/// </summary>
		protected override void UpdateInputAction(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
		{
			if (inputManager.ActionPress(PlayerIndex) &&
			    Helpers.MouseOnControlBar(PlayerIndex) == false)
			{
				//if there is no squadron (maybe the other got killed), then make one
				if (squadron == null)
				{
					AddInfantrySquad(cursorSpot.X, cursorSpot.Y, world);
					return;
				}
				
				//if something has occupied the spawn point, move the squadron to a valid spot
				if (world.PositionIsFree(squadron.TilePosition.X, squadron.TilePosition.Y) == false)
					squadron.WarpToValidSpot();

				//dont give a move order if the squad is already sitting there
				if (squadron.TilePosition.X == cursorSpot.X && 
				    squadron.TilePosition.Y == cursorSpot.Y)
					return;

				OnMoveOrder(cursorSpot.X, cursorSpot.Y, world);
			}		
		}
		
		public override bool isCurrentlyPlacing()
		{
			if (IsActive && OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
				return true;
			return false;
		}
		
		/// <summary>
		/// Death and kill handlers are attached before the squad joins world.persons, and its stats
		/// come from the current upgrade values before squadron points at it.
		/// </summary>
		void AddInfantrySquad(int cursorX, int cursorY, World world)
		{
			Infantry newSquad = new Infantry(cursorX, cursorY, world);
			newSquad.SetDeathEvent(OnDeathEvent);
			newSquad.SetKillZombieEvent(OnKillZombie);
			world.persons.Add(newSquad);
			newSquad.SetStats(upgradeables[0].GetCurrentValue(), 
			                  upgradeables[1].GetCurrentValue());
			squadron = newSquad;
		}

		/// <summary>
		/// Each kill adds one to missionKills (which GetXP reports), one to the global infantry
		/// kill stat, and one point to the owner box.
		/// </summary>
		void OnKillZombie(object sender, GenericArgs e)
		{
			missionKills = missionKills + 1;
			Helpers.AddKillStat(MercTypes.Infantry, 1);
			OwnerBox.AddCatbirdPoints(1);
		}

		/// <summary>
		/// With no squadron it falls back to searching the world for an Infantry before giving up.
		/// </summary>
		void OnMoveOrder(int cursorX, int cursorY, World world)
		{
			if (squadron == null)
				squadron = GetSquadron(world);
			if (squadron == null)
				return;
			
			Assets.screenManager.audiomanager.PlaySound("infantryradio");
			squadron.GeneratePath(world, new Point(cursorX, cursorY));
		}
		
		/// <summary>
		/// Matches exact runtime type only, so a subclass of Infantry is not found; the first match
		/// in list order wins.
		/// </summary>
		Infantry GetSquadron(World world)
		{
			int length = world.persons.Count;
			for (int i = 0; i < length; i++)
			{
				if (world.persons[i].GetType() == typeof(Infantry))
					return (Infantry)world.persons[i];
			}
			return null;
		}
		
		/// <summary>
		/// The squad's active flag is copied before the base update runs.
		/// </summary>
		public override void Update(float elapsedTime, float gameTime, World world)
		{
			if (squadron != null)
				squadron.infantryModeActive = IsActive;

			base.Update(elapsedTime, gameTime, world);
		}

		/// <summary>
		/// (-1, -1, -1) signals no squad; a placed squad reports z as 1.
		/// </summary>
		public override void GetPosition(out float x, out float y, out float z)
		{
			if (squadron == null)
			{
				x = -1.0f;
				y = -1.0f;
				z = -1.0f;
				return;
			}
			x = squadron.Position.X;
			y = squadron.Position.Y;
			z = 1.0f;
		}
		
		/// <summary>
		/// The cursor selector is drawn only outside planning, where the squad itself follows the
		/// cursor.
		/// </summary>
		public override void Draw(float elapsedTime)
		{
			DrawInfantryRectangle();
			if (OwnerBox.OwnerCity.cityState != CityScape.CityScapeState.planning)
				DrawSelector();
			DrawSelectionCircle();

			DrawSquadNumber();
							
			if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning &&
			    IsActive)
			{
				Assets.screenManager.drawmanager.DrawHelpline("Left-click to place infantry", ActivateTransition);
			}
			else if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.action &&
			         IsActive)
			{
				Assets.screenManager.drawmanager.DrawHelpline("Right-click to move infantry", ActivateTransition);
			}
		}
		
		void DrawSquadNumber()
		{
			if (Constants.optionsData.squadnumbers == false)
				return;
			if (squadron == null)
				return;
			if (squadron.IsDead)
				return;
			
			// The hotkey label sits 24 pixels left of and above the squad's screen position.
			Vector2 pos = Helpers.GetCoordsFromWorld(squadron.Position.X, squadron.Position.Y, 1.0f, true);
			pos.X = pos.X - 24.0f;
			pos.Y = pos.Y - 24.0f;
			DrawSquadHotkey(pos);
		}
		
		void DrawSelectionCircle()
		{
			if (squadron == null)
				return;
			
			if (IsActive == false)
				return;
			
			if (squadron.IsDead)
				return;
			
			Vector2 coords = Helpers.GetCoordsFromWorld(squadron.Position.X, squadron.Position.Y, 1.0f, true);
			
			// In planning the circle pops in until the transition reaches 1 and then pulses; in
			// other states it stays at 0.8.
			float scale = 0.8f;
			
			if (OwnerBox.OwnerCity.cityState == CityScape.CityScapeState.planning)
			{
				if (planningSelectTransition < 1.0f)
				{
					scale = scale + Helpers.PopLerp(0.5f, -0.3f, 0.0f, planningSelectTransition);
				}
				else
				{
					scale = scale + Helpers.Pulse(0.04f, 16.0f);
				}
			}
			Assets.screenManager.drawmanager.Draw(Sprites.menu.dottedCircle64, coords, Constants.UICOLOR, Constants.worldTimer * -0.5f, scale);
		}

		public override void Draw3D()
		{
			if (squadron == null)
				return;
			squadron.DrawVisibilityTiles();
		}
		
		void DrawInfantryRectangle()
		{
		}
		
		/// <summary>
		/// Returns a squared screen distance; int.MaxValue for a missing or dead squad means any
		/// other candidate is closer.
		/// </summary>
		public override int GetDistanceTo(int x, int y)
		{
			if (squadron == null)
				return int.MaxValue;
	
			if (squadron.IsDead)
				return int.MaxValue;
			
			Vector2 center = Helpers.GetCoordsFromWorld(squadron.Position.X, squadron.Position.Y, false);

			return Helpers.GetDistanceSquared(x, y, (int)center.X, (int)center.Y);
		}
		
		void DrawSelector()
		{
			if (IsActive == false)
				return;
			if (cursorSpot == null)
				return;
			if (cursorSpot.X < 0 || cursorSpot.Y < 0)
				return;
			if (squadron != null && squadron.IsDead)
				return;
			
			float scale = 1.2f + Helpers.Pulse(0.1f, 8.0f);

			// Tile coordinates are multiplied by TILESIZE to reach world pixels before conversion
			// to screen coordinates.
			Vector2 location = Helpers.GetCoordsFromWorld(cursorSpot.X * Constants.TILESIZE, cursorSpot.Y * Constants.TILESIZE);
			
			Assets.screenManager.drawmanager.Draw(Sprites.menu.infantrySelector, location, Constants.INFANTRYCOLOR, 0.0f, scale);
		}
		
		/// <summary>
		/// The placed or unplaced button icon is chosen by whether a squad exists, and the overlay
		/// is white when active and black otherwise.
		/// </summary>
		public override void DrawButtonIcon(float offset)
		{
			if (squadron != null)
				DrawButtonPlacedIcon(PositionX, PositionY, offset);
			else
				DrawButtonUnplacedIcon();
			
			Color drawColor = (IsActive ? Color.White : Color.Black);
			
			Assets.screenManager.drawmanager.Draw(Sprites.menu.infantryIcon,
			                                      new Vector2(PositionX,
			                                                  PositionY + offset),
			                                      drawColor,
			                                      0.0f,
			                                      1.0f);
		}

		public override void DrawMouseCursor(float elapsedTime)
		{
		}
	}
}
