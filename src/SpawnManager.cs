/*
 * Spawns zombies for a level. It uses either timed waves from gates along the world border or, in
 * alternate mode, a single burst on free road tiles. The constructor picks border sides from the
 * outbreak level, collects the gates, and rolls card, difficulty and super zombie settings.
 * StartWaves moves the state from preStart to initializing. Update then runs an initial delay and
 * a set of waves before going dormant, while Draw shows pulsing arrows at each gate that fade once
 * dormant.
 */
using System;
using System.Collections.Generic;
using SFML.Window;
using SFML.Graphics;

namespace TalnoNo
{
	public class SpawnManager
	{
		// Variables
		enum SpawnManagerState
		{
			/// <summary>
			/// preStart holds until StartWaves runs; dormant is reached after the last wave, after
			/// an alternate burst, or through Kill.
			/// </summary>
			preStart, initializing, spawning, dormant
		}

		public int WaveIndex
		{
			get { return waveIndex; }
		}
		public bool IsDoneSpawning
		{
			get { return spawnManagerState == SpawnManagerState.dormant; }
		}

		/// <summary>
		/// Private
		/// </summary>
		private bool isDirectionValid(Cardinal dir, Cardinal compareDir)
		{
			// True only when every bit of compareDir is set in dir: north|west tested against
			// north passes, against east fails.
			if ((dir & compareDir) == compareDir)
				return true;
			return false;
		}

		private float INITIALDELAY = Constants.ZED_INITIALDELAY;
		private float waveTimeMax = Constants.ZED_SPAWNTIME;
		private int waveCountMax = Constants.ZED_SPAWNWAVES;
		private int wavePersonMax = Constants.ZED_SPAWNAMOUNT;
		/// <summary>
		/// Counts down by raw game time in Update; DoWave spawns a super zombie only once it has
		/// reached zero.
		/// </summary>
		private float superzombieTimer = Constants.SUPERZOMBIE_TIMER;

		private int waveIndex;
		private SpawnManagerState spawnManagerState;
		private float uiTransition;
		private float stateTimer;
		private float waveTimer;
		private int waveCounter;
		/// <summary>
		/// spawnPositions, arrowDirections, glowTransition and superzombieGateArray are parallel
		/// arrays indexed by gate and rebuilt together in GenerateSpawnPositions.
		/// </summary>
		private Point[] spawnPositions;
		private int[] arrowDirections;
		private float[] glowTransition;
		private float zombieMoveSpeedModifier;
		private int maxSuperZombies;
		private bool[] superzombieGateArray;
		public bool showLabel;
		private Player ownerPlayer;
		private bool useAlternateSpawning;
		private float currentOutbreakLevel;

		// Constructors
		public SpawnManager(float outbreakLevel, World world, Player player)
		{
			currentOutbreakLevel = outbreakLevel;
			ownerPlayer = player;
			Cardinal spawnDirections = GenerateSpawnDirections(outbreakLevel);
			GenerateSpawnPositions(spawnDirections, world, Constants.GAME_MAXSPAWNERS_PERSIDE);

			// Card
			if (player.ActiveCard != null)
			{
				// The cast truncates, so a base of 5 waves with a 1.5 modifier gives 7. Without an
				// active card the speed modifier and its difficulty adjustments stay at 0.
				waveCountMax = (int)(waveCountMax * player.ActiveCard.ZombieWaveAmountModifier);
				zombieMoveSpeedModifier = player.ActiveCard.ZombieMoveSpeedModifier;

				if (Helpers.GameFlag(CampaignModifier.casual, player.GameModifiers))
					zombieMoveSpeedModifier += Constants.ZOMBIESPEED_CASUAL_MODIFIER;
				if (Helpers.GameFlag(CampaignModifier.hardcore, player.GameModifiers))
					zombieMoveSpeedModifier += Constants.ZOMBIESPEED_HARDCORE_MODIFIER;
			}
			if (player.MilestoneFlag(MilestoneTypes.VM_Superzombies) && !Helpers.GameFlag(CampaignModifier.casual, player.GameModifiers))
			{
				// A negative maximum is clamped to 0 before rolling; casual games and players
				// without the milestone keep a budget of 0 unless SetSuperzombieMax changes it.
				int betterMax = Math.Max(0, Constants.SUPERZOMBIE_MAX);
				maxSuperZombies = Helpers.RandInt(0, betterMax);
			}


			if (AlternateSpawnCheck() || Helpers.GameFlag(CampaignModifier.altspawn, player.GameModifiers))
				useAlternateSpawning = true;
		}
		public void SetSuperzombieMax(int value)
		{
			maxSuperZombies = value;
		}

		bool AlternateSpawnCheck()
		{
			if (Constants.ALTERNATE_SPAWN_CHANCE <= 0)
				return false;
			// Calculate
			float chance = Helpers.RandFloat();
			// A chance of 0 or less never triggers; otherwise the roll succeeds when it is not
			// above the configured chance.
			if (chance > Constants.ALTERNATE_SPAWN_CHANCE)
				return false;
			else
				return true;
		}

		public void Kill()
		{
			spawnManagerState = SpawnManagerState.dormant;
		}

		/// <summary>
		/// Up to level 1 gives one random side, up to 2 one of five two-side pairs, up to 3 one of
		/// four three-side sets, and above that all four. The default arms fold any other roll into
		/// the last listed combination.
		/// </summary>
		Cardinal GenerateSpawnDirections(float outbreakLevel)
		{
			//Levels one is one spawn directions
			if (outbreakLevel <= 1)
				return Helpers.GetRandomCardinal();

			//Levels until two are 2 spawn directions
			if (outbreakLevel <= 2)
			{
				int random = Helpers.RandInt(0, 5);
				switch (random)
				{
					case 0:
						return Cardinal.north | Cardinal.west;
					case 1:
						return Cardinal.north | Cardinal.east;
					case 2:
						return Cardinal.east | Cardinal.south;
					case 3:
						return Cardinal.east | Cardinal.west;
					default:
					case 4:
						return Cardinal.west | Cardinal.south;
				}
			}

			// Levels until three are 3 spawn directions
			if (outbreakLevel <= 3)
			{
				int random = Helpers.RandInt(0, 4);
				switch (random)
				{
					case 0:
						return Cardinal.north | Cardinal.west | Cardinal.south;
					case 1:
						return Cardinal.north | Cardinal.east | Cardinal.west;
					case 2:
						return Cardinal.north | Cardinal.east | Cardinal.south;
					default:
					case 3:
						return Cardinal.east | Cardinal.west | Cardinal.south;
				}
			}

			return Cardinal.north | Cardinal.east | Cardinal.west | Cardinal.south;
		}
		public void GenerateSpawnPositions(Cardinal spawnDirections, World world, int gatesPerSide)
		{
			List<Point> spawnPos = new List<Point>();
			List<int> direction = new List<int>();

			// Visits one index per enum value and maps 0 to 3 onto the flags 1, 2, 4 and 8; any
			// further index maps to 8 again.
			int cardinalMax = Enum.GetValues(typeof(Cardinal)).Length;
			for (int directions = 0; directions < cardinalMax; directions++)
			{
				int dir = 0;
				switch (directions)
				{
					case 0:
						dir = 1;
						break;
					case 1:
						dir = 2;
						break;
					case 2:
						dir = 4;
						break;
					default:
						dir = 8;
						break;
				}
				if (isDirectionValid(spawnDirections, (Cardinal)dir))
				{
					Point[] borders;
					switch ((Cardinal)(dir))
					{
						case Cardinal.north:
							borders = world.bordertop;
							break;
						case Cardinal.south:
							borders = world.borderbottom;
							break;
						case Cardinal.west:
							borders = world.borderleft;
							break;
						default:
						case Cardinal.east:
							borders = world.borderright;
							break;
					}

					int addedGates = 0;
					// Border cells are taken in array order, at most gatesPerSide per side; cells
					// rejected by isValidSpawnPoint don't count.
					for (int i = 0; i < borders.Length; i++)
					{
						if (addedGates >= gatesPerSide)
							break;

						int arrowDir;
						if (isValidSpawnPoint(world, borders[i], out arrowDir))
						{
							addedGates++;
							spawnPos.Add(borders[i]);
							direction.Add(arrowDir);
						}
					}
				}
			}

			// For rainbow function
			spawnPositions = spawnPos.ToArray();
			arrowDirections = direction.ToArray();
			// Gate glow phases start at 0, 0.3, 0.6, 0.9, then wrap to 0 again, so neighbouring
			// gates don't pulse in unison.
			float glowX = 0f;
			glowTransition = new float[spawnPositions.Length];
			for (int i = 0; i < glowTransition.Length; i++)
			{
				glowTransition[i] = glowX;
				glowX += .3f;
				if (glowX >= 1f)
					glowX = 0f;
			}

			// Set superzombie array out
			superzombieGateArray = new bool[spawnPositions.Length];
		}
		private bool isValidSpawnPoint(World world, Point spawnPoint, out int arrowDir)
		{
			arrowDir = 0;
			// Only cells on the world's outer edge qualify. The arrow code comes from the first
			// matching edge in top, bottom, left, right order, so (0,0) gets 1 and a cell at X 0,
			// Y 5 gets 2.
			if (spawnPoint.Y <= 0 || spawnPoint.Y >= world.Height - 1 || spawnPoint.X <= 0 || spawnPoint.X >= world.Width - 1)
			{
				if (spawnPoint.Y <= 0)
					arrowDir = 1;
				else if (spawnPoint.Y >= world.Height - 1)
					arrowDir = 8;
				else if (spawnPoint.X <= 0)
					arrowDir = 2;
				else if (spawnPoint.X >= world.Width - 1)
					arrowDir = 4;
				return true;
			}
			return false;
		}

		public void StartWaves(World world)
		{
			// Alternate mode spawns everything at once and ends dormant at once, skipping the
			// delay, the wave timer and the waveIndex increment.
			if (useAlternateSpawning)
			{
				AlternateSpawn(world);
				return;
			}
			spawnManagerState = SpawnManagerState.initializing;
			waveCounter = 0;
			waveIndex++;
		}

		private bool AlternateSpawn(World world)
		{
			// Determine amount
			int lower = Constants.ALTERNATE_SPAWN_AMOUNT_MIN;
			int upper = Constants.ALTERNATE_SPAWN_AMOUNT_MAX;
			// The lower bound is at least 1 and the upper never below it; at the maximum outbreak
			// level both become the epidemic amount.
			lower = Math.Max(lower, 1);
			upper = Math.Max(lower, upper);

			// BRAAAINS
			if (currentOutbreakLevel >= Constants.GAME_MAXZOMBIELEVEL)
			{
				lower = Constants.ALTERNATE_SPAWN_EPIDEMIC;
				upper = Constants.ALTERNATE_SPAWN_EPIDEMIC;
			}

			int amount = Helpers.RandInt(lower, upper + 1);
			for (int i = 0; i < amount; i++)
			{
				// Get location
				Point randomStreet = GetRandomStreet(world);

				// Spawn
				Person person;
				// Super zombies take the first spawns until the budget runs out, with none of
				// DoWave's timer or per-gate checks.
				if (maxSuperZombies > 0)
				{
					person = new SuperZombie(randomStreet.X, randomStreet.Y);
					maxSuperZombies--;
					person.SetStats(ownerPlayer);
				}
				else
				{
					person = new Person(randomStreet.X, randomStreet.Y);
				}
				person.SetRandomOffset();
				person.MakeZombie(world);
				person.SetZombieMovespeedModifier(zombieMoveSpeedModifier);
				world.persons.Add(person);
			}

			// Dead
			spawnManagerState = SpawnManagerState.dormant;
			return true;
		}

		private Point GetRandomStreet(World world)
		{
			// Total up all the points and pick a random point :3
			List<Point> freeStreets = new List<Point>();
			// Road tiles where PositionIsFree returns false or throws are left out of the
			// candidates.
			for (int i = 0; i < world.roadTiles.Length; i++)
			{
				// Failsafe?
				try
				{
					if (!world.PositionIsFree(world.roadTiles[i]))
						continue;
				}
				catch
				{
					continue;
				}

				freeStreets.Add(world.roadTiles[i]);
			}
			int randomIndex = Helpers.RandInt(0, freeStreets.Count);
			if (randomIndex < freeStreets.Count)
				return freeStreets[randomIndex];
			return world.roadTiles[randomIndex];
		}

        public void Update(float elapsedTime, float gameTime, World world)
		{
			UpdateUITransition(elapsedTime);

			for (int i = 0; i < glowTransition.Length; i++)
			{
				// Each glow phase wraps from 1 back to 0, so the glow loops continuously in every
				// state.
				glowTransition[i] = Helpers.Clamp(glowTransition[i] + Helpers.GetDelta(elapsedTime, 1f));
				if (glowTransition[i] >= 1f)
					glowTransition[i] = 0f;
			}

			if (spawnManagerState == SpawnManagerState.initializing)
			{
				// stateTimer fills over INITIALDELAY of game time; the completing frame switches
				// to spawning and returns, so wave timing starts on the next frame.
				stateTimer = Helpers.Clamp(stateTimer + Helpers.GetDelta(gameTime, INITIALDELAY));
				if (stateTimer >= 1f)
				{
					spawnManagerState = SpawnManagerState.spawning;
					stateTimer = 0;
					return;
				}
			}
			if (spawnManagerState == SpawnManagerState.spawning)
			{
				// The wave count is checked only after spawning, so a card modifier that truncates
				// the count to 0 still yields one wave.
				waveTimer = Helpers.Clamp(waveTimer + Helpers.GetDelta(gameTime, waveTimeMax));
				superzombieTimer -= gameTime;
				if (waveTimer >= 1f)
				{
					waveTimer = 0;
					DoWave(world);
					waveCounter++;
					if (waveCounter >= waveCountMax)
					{
						spawnManagerState = SpawnManagerState.dormant;
					}
				}
			}
		}

		void DoWave(World world)
		{
			// Spawn a wave..
			for (int i = 0; i < spawnPositions.Length; i++)
			{
				for (int k = 0; k < wavePersonMax; k++)
				{
					// Determine which zombie to use
					Person person;
					// Needs budget, an expired timer and a gate that has not produced one yet.
					// Resetting the timer to between 1 and 3 allows at most one super zombie per
					// DoWave call, since the timer only counts down in Update.
					if (maxSuperZombies > 0 && superzombieTimer <= 0f && !superzombieGateArray[i])
					{
						person = new SuperZombie(spawnPositions[i].X, spawnPositions[i].Y);
						maxSuperZombies--;
						superzombieTimer = Helpers.RandFloat(1f, 3f);
						superzombieGateArray[i] = true;
						person.SetStats(ownerPlayer);
					}
					else
					{
						// Spawn person
						person = new Person(spawnPositions[i].X, spawnPositions[i].Y);
					}
					person.SetRandomOffset();
					person.MakeZombie(world);
					person.SetZombieMovespeedModifier(zombieMoveSpeedModifier);
					world.persons.Add(person);
				}
			}
		}

		public void Draw(World world)
		{
			// Alternate-mode zombies don't come from gates, so no arrows are drawn.
			if (useAlternateSpawning)
				return;

			for (int i = 0; i < spawnPositions.Length; i++)
				DrawArrow(spawnPositions[i], arrowDirections[i], glowTransition[i]);
		}
		private void DrawArrow(Point position, int arrowDir, float glowTrans)
		{
			if (uiTransition <= 0)
				return;
			// Figure out arrow
			float rotation;
			// Codes 1, 2, 8 and 4 map to about pi/2, pi, -pi/2 and 0; any other code uses pi.
			switch (arrowDir)
			{
				case 1:
					rotation = 1.57f;
					break;
				default:
				case 2:
					rotation = 3.14156f;
					break;
				case 8:
					rotation = -1.57f;
					break;
				case 4:
					rotation = 0;
					break;
			}

			// Calculate position
			Vector2 pos = Helpers.GetCoordsFromWorld(position.X * Constants.TILESIZE, position.Y * Constants.TILESIZE);
			pos += Helpers.GetAngledVector(Helpers.Pulse(2f, 4f), rotation);
			Vector2 arrowOffset = Helpers.GetAngledVector(20, rotation);
			float arrowX = pos.X + arrowOffset.X;
			float arrowY = pos.Y + arrowOffset.Y;

			arrowOffset = Helpers.GetAngledVector(20, rotation);
			float numberX = arrowX + arrowOffset.X;
			float numberY = arrowY + arrowOffset.Y;

			float skullAlpha = (spawnManagerState == SpawnManagerState.spawning) ? 0.8f + Helpers.Pulse(0.1f, 16f) : 0.8f;

			// Soft glow
			Color softColor = Helpers.Lerp(Helpers.fadeColor(Constants.ZOMBIECOLOR, 0.75f), Helpers.fadeColor(Constants.ZOMBIECOLOR), glowTrans);
			softColor = Helpers.fadeColor(softColor, uiTransition);
			// The glow grows from half to double size and brightens as the gate's phase runs from
			// 0 to 1.
			float size = Helpers.Lerp(0.5f, 2f, glowTrans);
			Assets.screenManager.drawmanager.Draw(Sprites.particles.lightdonut64, new Vector2(numberX, numberY), softColor, 0f, size, BlendMode.Add);

			// Draw arrow and 24 circle
			Color lineColor = Helpers.fadeColor(Constants.ZOMBIECOLOR, uiTransition);
			Color lineAlpha = Helpers.fadeColor(Color.White, uiTransition);
			Assets.screenManager.drawmanager.Draw(Sprites.menu.arrow, new Vector2(arrowX, arrowY), lineColor, rotation * -1, 1f);
			Assets.screenManager.drawmanager.Draw(Sprites.menu.circle24, new Vector2(numberX, numberY), lineColor, 0f, 1.1f);
			Assets.screenManager.drawmanager.Draw(Sprites.menu.skull, new Vector2(numberX, numberY), lineAlpha, 0f, skullAlpha);

			if (showLabel)
			{
				// A black copy offset by 2 pixels is drawn first as a shadow behind the outlined
				// label.
				Assets.screenManager.drawmanager.DrawString(Assets.Fonts.accid027, "Zed", new Vector2(numberX, numberY + 20) + new Vector2(2, 2), Color.Black, 0f, TextAlign.CenterCenter, 0.9f);
				Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid027, "Zed", new Vector2(numberX, numberY + 20), Helpers.Lerp(Constants.ZOMBIECOLOR, Color.White, 0.2f), Color.Black, 0f, TextAlign.CenterCenter, 0.9f);
			}
		}

		void UpdateUITransition(float elapsedTime)
		{
			// Arrows fade in while in any state other than dormant and fade out more slowly once
			// dormant.
			if (spawnManagerState != SpawnManagerState.dormant)
				uiTransition = Helpers.Clamp(uiTransition + Helpers.GetDelta(elapsedTime, 0.8f));
			else
				uiTransition = Helpers.Clamp(uiTransition - Helpers.GetDelta(elapsedTime, 0.5f));
		}
	}
}
