/*
 * Plays the geoscape sequence that follows a rescued territory: it credits supplies, clears the
 * origin's zombies, collects the territories refugees may go to, and steps through a timed state
 * machine. SetupData must run first; it resets every timer, fills neighborTerritories and starts
 * the camera move. UpdateInput advances one state per frame, each state filling stateTransition
 * from 0 to 1 and resetting it when it hands over. Choosing a destination fixes the start and end
 * populations that the tickingUp state interpolates, and the zoomingOut state calls
 * geoscape.RefugeemodeDone. Draw shows a reward banner while the fanfare transitions are below 1.
 */
using System;
using SFML.Graphics;
using SFML.Window;
using Tao.OpenGl;
using System.Collections.Generic;

namespace TalnoNo
{
	class RefugeeMode : ControlMode
	{
		/// <summary>
		/// States roughly in play order; UpdateInput moves from preOrders straight to zoomingOut,
		/// and the selection path runs zoomingIn, premoveWait, boxMoving, tickingUp, waiting,
		/// zoomingOut.
		/// </summary>
		enum RefugeeModeState
		{
			preOrders,
			orders,
			zoomingIn,
			premoveWait,
			boxMoving,
			tickingUp,
			waiting,
			zoomingOut,
			done
		}
		
		/// <summary>
		/// Durations in the same units that GetDelta, Transition and ChoreoMoveTo take, one per
		/// state or animation.
		/// </summary>
		const float ZOOMINTIME = 0.5f;
		const float PREMOVEWAITTIME = 0.5f;
		const float BOXMOVETIME = 0.5f;
		const float TICKUPTIME = 1.0f;
		const float WAITTIME = 0.1f;
		const float MERCFANFARESPAWNTIME = 0.4f;
		const float MERCFANFARELIFETIME = 1.5f;
		const float MERCCONTRACTDELAY = 1.5f;
		const float ZOOMOUTTIME = 2.0f;
		
		/// <summary>
		/// Progress of the current state, 0..1, reset to 0 on each state change.
		/// </summary>
		float stateTransition;
		/// <summary>
		/// Slide-in progress of the people box, advanced alongside stateTransition during
		/// boxMoving.
		/// </summary>
		float boxMoveTransition;
		/// <summary>
		/// Fade of the title, rising while in orders and falling otherwise.
		/// </summary>
		float titleTransition;
		/// <summary>
		/// Countdown between tick sounds; it is set to 1 after each sound and runs down to 0.
		/// </summary>
		float ticksoundTimer;
		
		/// <summary>
		/// Starting at 1 hides the fanfare; SetupData sets both to 0 when a goodie is available.
		/// </summary>
		float mercfanfareSpawnTransition = 1.0f;
		float mercfanfareLifeTransition = 1.0f;
		
		RefugeeModeState refugeeModeState;
		GeoScape geoscape;
		
		/// <summary>
		/// Territories the player may send refugees to, as built by FindNeighborsOfNeighbors.
		/// </summary>
		int[] neighborTerritories;
		int originTerritory;
		int refugeeAmount;
		int targetTerritory;
		/// <summary>
		/// Populations at the start and end of the tick-up, set by SelectedTerritory.
		/// </summary>
		int startPopulation;
		int endPopulation;
		bool shouldGiveTerritory;
		
		
		public RefugeeMode(GeoScape geo)
		{
			geoscape = geo;
		}
		
		/// <summary>
		/// A human base has its zombie level set to 0 and any other territory has it cleared. With
		/// no destinations RefugeemodeDone is called, yet the rest of setup still runs.
		/// </summary>
		public void SetupData(int territoryIndex, int amountOfPeople, bool giveTerritory)
		{
			if (geoscape.player1.IsGoodieAvailable())
			{
				mercfanfareSpawnTransition = 0.0f;
				mercfanfareLifeTransition = 0.0f;
			}
			geoscape.player1.AddSupplies(amountOfPeople);
			
			if (geoscape.Territories[territoryIndex].IsHumanBase == true)
				geoscape.Territories[territoryIndex].SetZombieLevel(0);
			else
				geoscape.Territories[territoryIndex].ClearZombieLevel();
			
			stateTransition = 0.0f;
			shouldGiveTerritory = giveTerritory;
			ticksoundTimer = 0.0f;
			boxMoveTransition = 0.0f;
			refugeeModeState = RefugeeModeState.preOrders;
			refugeeAmount = amountOfPeople;
			originTerritory = territoryIndex;
			titleTransition = 0.0f;
			
			neighborTerritories = FindNeighborsOfNeighbors(territoryIndex);
			
			if (neighborTerritories == null || neighborTerritories.Length <= 0)
			{
				geoscape.RefugeemodeDone();
			}
			
			// Integer division happens before the multiply, so a map 15 regions wide centres on
			// column 7 times TILESIZE.
			geoscape.camera1.ChoreoMoveTo(geoscape.Regions.GetLength(0)/2 * Constants.TILESIZE,
			                              geoscape.Regions.GetLength(1)/2 * Constants.TILESIZE,
			                              ZOOMOUTTIME);
		}
		
		/// <summary>
		/// Takes the origin's free neighbors plus their own zombie-free neighbors, then drops any
		/// zombie territory. Example: origin A has free neighbors B and C; C yields D with zombie
		/// level 0, so the list is B, C, D unless the final pass removes one.
		/// </summary>
		int[] FindNeighborsOfNeighbors(int territoryIndex)
		{
			//grab all free neighboring territories to the origin
			int[] freeNeighbors = Helpers.GetAllFreeNeighbors(geoscape, territoryIndex);
			
			//create a list to hold all neighbors of the originterritory
			List<int> neighborsOfNeighbors = new List<int>();
			
			//copy this data to a new list
			for (int i = 0; i < freeNeighbors.Length; i++)
			{
				neighborsOfNeighbors.Add(freeNeighbors[i]);
			}
			
			//find the "free" neighbors of all NEIGHBORS
			for (int i = 0; i < freeNeighbors.Length; i++)
			{
				//this is a list of all free neighbors of a neighbor
				int[] freeNeighborsOfFreeNeighbor = Helpers.GetAllFreeNeighbors(geoscape, freeNeighbors[i], new Faction[] { Faction.zombie });
                // Contains stops a territory reached through two neighbors from being added twice;
                // first-ring entries are copied without this check.
                foreach (int j in freeNeighborsOfFreeNeighbor)
                {
                    if (geoscape.Territories[j].ZombieLevel <= 0 && !neighborsOfNeighbors.Contains(j))
                        neighborsOfNeighbors.Add(j);
                }
			}
			
			//after that, remove all zombie territories
			for (int i = neighborsOfNeighbors.Count-1; i >= 0; i--)
			{
				if (geoscape.Territories[neighborsOfNeighbors[i]].ZombieLevel > 0 ||
				    geoscape.Territories[neighborsOfNeighbors[i]].Owner == Faction.zombie)
				{
					//this is a zombie base, remove it
					neighborsOfNeighbors.RemoveAt(i);
				}
			}
			
			return neighborsOfNeighbors.ToArray();
		}
		
		protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
		{
			//fade in
			if (refugeeModeState == RefugeeModeState.orders)
			{
				titleTransition = Helpers.Clamp(titleTransition + Helpers.GetDelta(elapsedTime, 1.0f));	
			}
			else
			{
				titleTransition = Helpers.Clamp(titleTransition - Helpers.GetDelta(elapsedTime, 0.2f));	
			}
			
			//EXPLOSION ANIM
			if (mercfanfareLifeTransition < 1.0f)
			{
				mercfanfareSpawnTransition = Helpers.Transition(elapsedTime, mercfanfareSpawnTransition, MERCFANFARESPAWNTIME);
				mercfanfareLifeTransition = Helpers.Transition(elapsedTime, mercfanfareLifeTransition, MERCFANFARELIFETIME);
			}
			
			// After the contract delay the sequence goes straight to zoomingOut, captures the
			// origin if asked, and opens a contract screen when a random goodie exists; the return
			// skips every other state this frame.
			if (refugeeModeState == RefugeeModeState.preOrders)
			{
				stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, MERCCONTRACTDELAY));
				if (stateTransition >= 1.0f)
				{
					stateTransition = 0.0f;
					refugeeModeState = RefugeeModeState.zoomingOut;
					if (shouldGiveTerritory == true)
						geoscape.Territories[originTerritory].HumanCapture();
					
					Goodie goodie = geoscape.player1.GetRandomGoodie();
					if (goodie != null)
						Assets.screenManager.AddScreen(new MercContract(goodie, geoscape.player1));
				}
				return;
			}
			
			if (refugeeModeState == RefugeeModeState.orders)
			{
				UpdateOrders(elapsedTime, inputManager);
				return;
			}
			else if (refugeeModeState == RefugeeModeState.zoomingIn)
			{
				//zoom to the target
				stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, ZOOMINTIME));
				if (stateTransition >= 1.0f)
				{
					stateTransition = 0.0f;
					refugeeModeState = RefugeeModeState.premoveWait;
					return;
				}
			}
			else if (refugeeModeState == RefugeeModeState.premoveWait)
			{
				//wait a moment
				stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, PREMOVEWAITTIME));
				if (stateTransition >= 1.0f)
				{
					stateTransition = 0.0f;
					refugeeModeState = RefugeeModeState.boxMoving;
					Assets.screenManager.audiomanager.PlaySound("whoosh");
					return;
				}
			}
			else if (refugeeModeState == RefugeeModeState.boxMoving)
			{
				//the people box movin in
				stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, BOXMOVETIME));
				boxMoveTransition = Helpers.Clamp(boxMoveTransition + Helpers.GetDelta(elapsedTime, BOXMOVETIME));
				if (stateTransition >= 1.0f)
				{
					stateTransition = 0.0f;
					refugeeModeState = RefugeeModeState.tickingUp;
					if (geoscape.Territories[targetTerritory].Owner != Faction.human)
						geoscape.Territories[targetTerritory].HumanCapture();
					return;
				}
			}
			else if (refugeeModeState == RefugeeModeState.tickingUp)
			{
				// Each tick sound is pitched by progress, so at stateTransition 0.5 the pitch is
				// 1.5.
				ticksoundTimer = Helpers.Clamp(ticksoundTimer - Helpers.GetDelta(elapsedTime, 0.2f));
				if (ticksoundTimer <= 0.0f)
				{
					ticksoundTimer = 1.0f;
					float pitch = Helpers.Lerp(1.0f, 2.0f, stateTransition);
					Assets.screenManager.audiomanager.PlaySound("heliload", pitch);
				}
				
				stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, TICKUPTIME));
				// The population is interpolated and truncated; start 100 and end 150 at 0.4 gives
				// 120.
				int popNumber = (int)Helpers.Lerp(startPopulation, endPopulation, stateTransition);
				
				geoscape.Territories[targetTerritory].SetPopulation(popNumber);
				
				if (stateTransition >= 1.0f)
				{
					stateTransition = 0.0f;
					refugeeModeState = RefugeeModeState.waiting;
					return;
				}
			}
			
			else if (refugeeModeState == RefugeeModeState.waiting)
			{
				// After the short wait the camera heads back to the map centre for the zoom out.
				stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, WAITTIME));
				if (stateTransition >= 1.0f)
				{
					stateTransition = 0.0f;
					refugeeModeState = RefugeeModeState.zoomingOut;
					float targetx = geoscape.Regions.GetLength(0)/2 * Constants.TILESIZE;
					float targety = geoscape.Regions.GetLength(1)/2 * Constants.TILESIZE;
					
					geoscape.camera1.ChoreoMoveTo(targetx,
					                              targety,
					                              ZOOMOUTTIME);
					return;
				}
			}
			else if (refugeeModeState == RefugeeModeState.zoomingOut)
			{
				//zoom out to starting location
				stateTransition = Helpers.Clamp(stateTransition + Helpers.GetDelta(elapsedTime, 0.3f));
				if (stateTransition >= 1.0f)
				{
					refugeeModeState = RefugeeModeState.done;
					geoscape.RefugeemodeDone();
					return;
				}
			}
		}
		
		/// <summary>
		/// Below the threshold population nothing happens; at or above it, a territory with no
		/// artillery spot gets one at its capital and the player's bomb limit is recomputed.
		/// </summary>
		void CheckEminentDomain()
		{
			if (geoscape.Territories[targetTerritory].Population < Constants.GAME_EMINENTDOMAINPOPULATION)
				return;
			
			if (geoscape.Territories[targetTerritory].ArtyLocations == null)
			{
				geoscape.Territories[targetTerritory].SetArtyLocation(geoscape.Territories[targetTerritory].CapitalPosition.X, geoscape.Territories[targetTerritory].CapitalPosition.Y);
				geoscape.player1.SetMaxBombs(geoscape);
			}			
		}
		
		/// <summary>
		/// A left click counts only over a valid destination.
		/// </summary>
		void UpdateOrders(float elapsedTime, InputManager inputManager)
		{
			if (geoscape.HoverTerritory < 0)
				return;
			if (territoryIsValid(geoscape.HoverTerritory) == false)
				return;
			if (inputManager.MouseLeftClick)
			{
				SelectedTerritory(geoscape.HoverTerritory);
			}
		}
		
		/// <summary>
		/// Records the populations for the tick-up, sends the camera to the chosen capital, and
		/// starts zoomingIn.
		/// </summary>
		void SelectedTerritory(int index)
		{
			startPopulation = geoscape.Territories[index].Population;
			endPopulation = geoscape.Territories[index].Population + refugeeAmount;
			float x = geoscape.Territories[index].CapitalPosition.X * Constants.TILESIZE;
			float y = geoscape.Territories[index].CapitalPosition.Y * Constants.TILESIZE;
			geoscape.camera1.ChoreoMoveTo(x, y, ZOOMINTIME, WAITTIME, true);
			stateTransition = 0.0f;
			targetTerritory = index;
			refugeeModeState = RefugeeModeState.zoomingIn;
		}
		
		/// <summary>
		/// Linear search of neighborTerritories; null or a negative index is never valid.
		/// </summary>
		bool territoryIsValid(int index)
		{
			if (neighborTerritories == null)
				return false;
			
			if (index < 0)
				return false;
			
			for (int i = 0; i < neighborTerritories.Length; i++)
			{
				if (index == neighborTerritories[i])
					return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Draws a dotted line from the origin capital to the hovered capital, or to the mouse in
		/// the error colour when the hover is not a destination, only while in orders.
		/// </summary>
		public override void DrawLines()
		{
			if (geoscape.HoverTerritory < 0)
				return;
			if (geoscape.HoverTerritory == originTerritory)
				return;
			if (refugeeModeState != RefugeeModeState.orders)
				return;

			float startx = geoscape.Territories[originTerritory].CapitalPosition.X * Constants.TILESIZE;
			float starty = geoscape.Territories[originTerritory].CapitalPosition.Y * Constants.TILESIZE;
			
			float endx;
			float endy;
			Color color;
			
			if (territoryIsValid(geoscape.HoverTerritory) == false)
			{
				//draw line to the mouse cursor
				Gl.glEnd();
				
				double mousex;
				double mousey;
				Helpers.GetWorldFromMouse(Assets.screenManager.inputmanager.MousePos.X,
				                          Assets.screenManager.inputmanager.MousePos.Y,
				                          out mousex,
				                          out mousey);
				Gl.glBegin(Gl.GL_LINES);
				endx = (float)mousex;
				endy = (float)mousey;
				color = Constants.GEOERRORLINECOLOR;
				
			}
			else
			{
				endx = geoscape.Territories[geoscape.HoverTerritory].CapitalPosition.X * Constants.TILESIZE;
				endy = geoscape.Territories[geoscape.HoverTerritory].CapitalPosition.Y * Constants.TILESIZE;
				color = new Color(255, 200, 0);
			}
			
			Assets.screenManager.drawmanager.DrawDottedLine(startx,
			                                        starty,
			                                        2.0f,
			                                        endx,
			                                        endy,
			                                        2.0f,
			                                        Constants.TILESIZE*2,
			                                        4.0f,
			                                        color);
		}
		
		/// <summary>
		/// Each banner word is drawn twice: a black copy offset by (5, 5) as a shadow, then the
		/// outlined copy in the goodie colour.
		/// </summary>
		public override void Draw(float elapsedTime)
		{
			//MERC FANFARE
			if (mercfanfareLifeTransition >= 1.0f)
				return;
			
			// Both scales pop from 0 past their peak to a resting size as the spawn transition
			// runs.
			float backscale = Helpers.PopLerp(0.0f, 1.7f, 1.2f, mercfanfareSpawnTransition);
			float topscale = Helpers.PopLerp(0.0f, 2.3f, 1.8f, mercfanfareSpawnTransition);
			
			Assets.screenManager.drawmanager.DrawString(Assets.Fonts.fette036,
			                                            "REWARD:",
			                                            Helpers.GetScreenCenter() + new Vector2(0.0f, -20.0f) + new Vector2(5.0f, 5.0f),
			                                            Color.Black,
			                                            0.0f,
			                                            TextAlign.CenterBottom,
			                                            backscale);
			
			Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.fette036,
			                                                   "REWARD:",
			                                                   Helpers.GetScreenCenter() + new Vector2(0.0f, -20.0f),
			                                                   Constants.GOODIECOLOR,
			                                                   Color.Black,
			                                                   0.0f,
			                                                   TextAlign.CenterBottom,
			                                                   backscale);
			
			Assets.screenManager.drawmanager.DrawString(Assets.Fonts.fette054,
			                                            "MERCENARY",
			                                            Helpers.GetScreenCenter() + new Vector2(0.0f, -20.0f) + new Vector2(5.0f, 5.0f),
			                                            Color.Black,
			                                            0.0f,
			                                            TextAlign.CenterTop,
			                                            topscale);
			
			Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.fette054,
			                                                   "MERCENARY",
			                                                   Helpers.GetScreenCenter() + new Vector2(0.0f, -20.0f),
			                                                   Constants.GOODIECOLOR,
			                                                   Color.Black,
			                                                   0.0f,
			                                                   TextAlign.CenterTop,
			                                                   topscale);
		}
		
		/// <summary>
		/// Always draws the reward text; the help line is added only in orders with a valid hovered
		/// territory.
		/// </summary>
		void DrawHelpline()
		{
			
			
			Vector2 strposition = Helpers.GetScreenCenter();
			Color strcolor = new Color(50, 220, 70);
			string text = "Reward:\nMercenary";
			Assets.screenManager.drawmanager.DrawString(Assets.Fonts.fette027,
			                                            text,
			                                            strposition,
			                                            strcolor,
			                                            0.0f,
			                                            TextAlign.CenterCenter,
			                                            0.9f);
			
			
			if (refugeeModeState != RefugeeModeState.orders)
				return;
			if (geoscape.HoverTerritory < 0)
				return;
			
			if (territoryIsValid(geoscape.HoverTerritory) == false)
				return;
			
			string helptext = string.Format("Left-click to send refugees to {0}",
			                                geoscape.Territories[geoscape.HoverTerritory].Name);
			
			Assets.screenManager.drawmanager.DrawHelpline(helptext, geoscape.Territories[geoscape.HoverTerritory].HoverTransition);
		}
		
		/// <summary>
		/// Valid territories get a green marker at their capital; for the others a negative sign is
		/// drawn at the mouse centre, faded by each territory's hover transition.
		/// </summary>
		void DrawTerritoryMarkers()
		{
			for (int i = 0; i < geoscape.Territories.Length; i++)
			{
				float alpha = geoscape.Territories[i].HoverTransition;
				float worldx = geoscape.Territories[i].CapitalPosition.X * Constants.TILESIZE;
				float worldy = geoscape.Territories[i].CapitalPosition.Y * Constants.TILESIZE;
				Vector2 screenCoord = Helpers.GetCoordsFromWorld(worldx, worldy);
				
				if (territoryIsValid(i))
				{
					Color validColor = Color.Green;
					Assets.screenManager.drawmanager.DrawAvailableTerritory(screenCoord, alpha, validColor);
				}
				else
				{
					Assets.screenManager.drawmanager.DrawNegativeSign(Helpers.GetMouseCenter(), alpha);
				}
			}
		}
		
		/// <summary>
		/// True when adding the refugees would reach the eminent-domain population, unless the
		/// territory is human-owned and already has artillery spots.
		/// </summary>
		bool TerritoryNearThreshold(int index)
		{
			if (geoscape.Territories[index].Owner == Faction.human &&
			    geoscape.Territories[index].ArtyLocations != null)
				return false;
			if (geoscape.Territories[index].Population + refugeeAmount >= Constants.GAME_EMINENTDOMAINPOPULATION)
				return true;
			return false;
		}
	}
}
