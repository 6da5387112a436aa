/*
 * Tests of the campaign layer, each building its campaign on the shared static game state set up
 * by EnterCampaignWorld. Most tests make a GeoScape through NewCampaign and then drive it through
 * the player's score, card and save methods. Others reach private parts by reflection: the
 * geoControlbox field to start a phase of the monthly cycle, the screen manager's screens list to
 * read the top screen, and ZombieMode, which is looked up by name. Saves go through AutosaveGame
 * and are read back with StorageManager.LoadCampaignData under SaveFilename plus AUTOSAVEPREFIX.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using SFML.Graphics;
using Xunit;

namespace TalnoNo.Tests
{
    /// <summary>
    /// The campaign: the world map made by GeoScape, the month's card, outbreaks, scoring,
    /// milestones, saving and the campaign's end.
    /// </summary>
    [Collection("game")]
    public class CampaignTests
    {
        /// <summary>
        /// Every test calls this first, so the test world and the Constants tables exist before any
        /// GeoScape or Player is made; the two Constants calls run after TestWorld.Enter.
        /// </summary>
        static void EnterCampaignWorld()
        {
            TestWorld.Enter();
            Constants.GetManifestDictionary(string.Empty);
            Constants.InitializeVariables();
        }

        /// <summary>
        /// Sets one flag per requested modifier, indexed by its enum value, in an array as long as
        /// the modifier name table; a repeated modifier just sets the same slot again. The null
        /// first argument makes a new campaign rather than one resumed from CampaignData (compare
        /// the resumed GeoScape in the save test).
        /// </summary>
        static GeoScape NewCampaign(params CampaignModifier[] modifiers)
        {
            bool[] flags = new bool[Constants.CAMPAIGNMODIFIERNAMES.Length];
            foreach (CampaignModifier modifier in modifiers)
                flags[(int)modifier] = true;
            return new GeoScape(null, Constants.VICTORYPOINTS_SHORT, flags);
        }

        [Fact]
        public void NewCampaignMakesTheMapWithTheModifiersAndStartsTheFirstMonth()
        {
            EnterCampaignWorld();
            GeoScape geo = NewCampaign(CampaignModifier.hardcore, CampaignModifier.llamas);

            // A fresh map has more than ten territories, exactly one human base owned by the human
            // side, and no territory without neighbours.
            Assert.True(geo.Territories.Length > 10);
            Assert.Single(geo.Territories, t => t.IsHumanBase);
            Assert.Equal(Faction.human, geo.Territories.First(t => t.IsHumanBase).Owner);
            Assert.All(geo.Territories, t => Assert.NotEmpty(t.Neighbors));
            // PopulateArtillery and PopulateGoodies ran on the new map.
            Assert.Contains(geo.Territories, t => t.ArtyLocations != null);
            Assert.Contains(geo.Territories, t => t.goodie1 != null);
            // The llamas modifier both shows in the player's game modifiers and switches on the
            // llama-bomb milestone, and its note is the first log entry.
            Assert.True(Helpers.GameFlag(CampaignModifier.llamas, geo.player1.GameModifiers));
            Assert.True(geo.player1.MilestoneFlag(MilestoneTypes.VM_LlamaBomb));
            Assert.Equal(Constants.VICTORYPOINTS_SHORT, geo.player1.MaxVictoryPoints);
            Assert.Contains("Llama Pile", geo.player1.Log[0]);
            Assert.IsType<AssaultZeppelin>(geo.player1.Zeppelins[0]);
            Assert.False(String.IsNullOrEmpty(geo.player1.ActiveCard.Name));
            Assert.Equal(0, geo.DateMonth);
        }

        /// <summary>
        /// Before any mission, only cards with a minimum mission count of 0 can be drawn, which 50
        /// draws check; after nine missions all 13 generated cards are eligible.
        /// </summary>
        [Fact]
        public void CardsAreDrawnOnlyOnceTheirMissionCountIsReached()
        {
            EnterCampaignWorld();
            Player player = new Player(null);
            player.cards = player.GenerateCards();
            Assert.Equal(13, player.cards.Length);

            for (int i = 0; i < 50; i++)
                Assert.Equal(0, CardMode.DrawCard(player).MinimumMissionCount);
            Assert.Equal(new[] { "AURORA AUSTRALIS.", "SEVEN SISTERS PETROLEUM." }, player.GetEligibleCards().Select(c => c.Name).OrderBy(n => n).ToArray());

            for (int i = 0; i < 9; i++)
                player.AddMission();
            Assert.Equal(13, player.GetEligibleCards().Count);

            // LEVEE BREAKS gives 5 outbreaks at index 0, while a plain Card falls back to the
            // GAME_NEWOUTBREAKAMOUNTS entry for the index it is given, here 4.
            Assert.Equal(5, CardMode.GetOutbreakCount(player.cards.Single(c => c.Name == "LEVEE BREAKS."), 0));
            Assert.Equal(Constants.GAME_NEWOUTBREAKAMOUNTS[4], CardMode.GetOutbreakCount(new Card(), 4));
        }

        [Fact]
        public void MaxedTerritoriesSpreadToTheirNeighbours()
        {
            EnterCampaignWorld();
            GeoScape geo = NewCampaign();
            foreach (Territory t in geo.Territories)
                t.ClearZombieLevel();
            // The source needs at least one non-human neighbour so there is somewhere for the
            // spread to go.
            Territory source = geo.Territories.First(t => !t.IsHumanBase && t.Neighbors.Any(n => geo.Territories[n].Owner != Faction.human));
            // Levels above the maximum are clamped: asking for max + 3 leaves exactly
            // GAME_MAXZOMBIELEVEL.
            source.SetZombieLevel(Constants.GAME_MAXZOMBIELEVEL + 3);
            Assert.Equal(Constants.GAME_MAXZOMBIELEVEL, source.ZombieLevel);

            bool done = false;
            EventHandler<GenericArgs> onDone = (s, e) => done = true;
            // ZombieMode is created by name through reflection with the map and the done callback;
            // Activate(-1, ...) finishes within the call, since done is checked right after.
            ControlMode zombies = (ControlMode)Activator.CreateInstance(typeof(GeoScape).Assembly.GetType("TalnoNo.ZombieMode"), geo, onDone);
            zombies.Activate(-1, new GenericArgs { int01 = 0 });

            Assert.True(done);
            int infected = geo.Territories.Count(t => t != source && t.ZombieLevel > 0);
            // Equal to Math.Min(limit, infected) means infected never exceeds GAME_ASSAULTSPREAD;
            // the next two asserts require at least one infection and only among the source's
            // neighbours.
            Assert.Equal(Math.Min(Constants.GAME_ASSAULTSPREAD, infected), infected);
            Assert.True(infected >= 1);
            Assert.All(geo.Territories.Where(t => t != source && t.ZombieLevel > 0), t => Assert.Contains(Array.IndexOf(geo.Territories, t), source.Neighbors));
        }

        [Fact]
        public void TheZeppelinTakesOnlyATerritoryWithZedAndPeopleToEvacuate()
        {
            EnterCampaignWorld();
            GeoScape geo = NewCampaign();
            int index = Array.FindIndex(geo.Territories, t => !t.IsHumanBase);
            Territory territory = geo.Territories[index];
            territory.ClearZombieLevel();
            // A territory with no zed is no target; one zed makes it valid; at the maximum level
            // with population set to CITYPOPULATIONS at that level it is invalid again.
            Assert.False(AssaultZeppelin.IsValidTarget(geo, index));
            territory.SetZombieLevel(1);
            Assert.True(AssaultZeppelin.IsValidTarget(geo, index));

            territory.SetZombieLevel(Constants.GAME_MAXZOMBIELEVEL);
            territory.SetPopulation(Constants.CITYPOPULATIONS[Constants.GAME_MAXZOMBIELEVEL]);
            Assert.False(AssaultZeppelin.IsValidTarget(geo, index));
        }

        [Fact]
        public void MonthlyScoringAddsEachSidesTallyAndHandsOnTheTrack()
        {
            EnterCampaignWorld();
            GeoScape geo = NewCampaign();
            Assets.screenManager.AddScreen(geo);
            Player player = geo.player1;
            geo.Territories.First(t => !t.IsHumanBase).SetZombieLevel(2);
            // The expected tallies: clean human-owned territories times HUMAN_TERRITORYSCORE, and
            // the sum of all zombie levels times GAME_ZOMBIETERRITORY_MULTIPLIER; with 3 clean
            // territories at 10 points each the human tally would be 30.
            int humanTally = geo.Territories.Count(t => t.Owner == Faction.human && t.ZombieLevel <= 0) * Constants.HUMAN_TERRITORYSCORE;
            int zedTally = geo.Territories.Sum(t => t.ZombieLevel) * Constants.GAME_ZOMBIETERRITORY_MULTIPLIER;
            int human = player.HumanScore + humanTally, zed = player.ZombieScore + zedTally;
            Assert.True(humanTally > 0 && zedTally > 0);

            // The scoring phase, as the month's cycle reaches it.
            object box = typeof(GeoScape).GetField("geoControlbox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(geo);
            // Mode 4 of the private control box is started by reflection with no arguments.
            box.GetType().GetMethod("ActivateMode").Invoke(box, new object[] { 4, null });
            // The scores arrive over frames, so the screen manager is stepped at 0.05 s per frame
            // until both targets are met; the 4000-frame cap (200 simulated seconds) ends the loop
            // if they never are, and the exact asserts below also catch overshoot.
            for (int i = 0; i < 4000 && (player.HumanScore < human || player.ZombieScore < zed); i++)
                Assets.screenManager.Update(0.05f);

            Assert.Equal(human, player.HumanScore);
            Assert.Equal(zed, player.ZombieScore);
        }

        [Fact]
        public void MilestonesUnlockAsTheScorePassesTheirThresholds()
        {
            EnterCampaignWorld();
            Player player = new Player(null);
            // A large victory-point total keeps the campaign from ending while the scores climb.
            player.SetVictoryPoints(100000);
            Assert.False(player.MilestoneFlag(MilestoneTypes.VM_BigOutbreaks));

            // The threshold counts both scores together: MS_BIGOUTBREAKS - 1 human points leave
            // the milestone off, and one zombie point then turns it on.
            player.AddHumanScore(Constants.MS_BIGOUTBREAKS - 1);
            Assert.False(player.MilestoneFlag(MilestoneTypes.VM_BigOutbreaks));
            player.AddZombieScore(1);
            Assert.True(player.MilestoneFlag(MilestoneTypes.VM_BigOutbreaks));
            Assert.False(player.MilestoneFlag(MilestoneTypes.VM_Research));

            player.AddHumanScore(50000);
            Assert.True(player.MilestoneFlag(MilestoneTypes.VM_Cabin));
            // A threshold of -1 keeps the milestone off.
            Assert.Equal(-1, Constants.MS_LLAMAPURCHASEABLE);
            Assert.False(player.MilestoneFlag(MilestoneTypes.VM_LlamaPurchaseable));
        }

        [Fact]
        public void ASavedCampaignIsReadBackEqual()
        {
            EnterCampaignWorld();
            GeoScape geo = NewCampaign(CampaignModifier.noQuarter);
            // Year 1, month 5, as the dateYear and dateMonth asserts below read it back.
            geo.MP_SetDate(1, 5);
            geo.Territories[3].SetZombieLevel(2);
            geo.player1.AddHumanScore(120);
            geo.player1.AddZombieScore(40);
            geo.player1.AddSupplies(7);
            geo.player1.SetActiveCard(geo.player1.cards[2]);
            geo.currentAssaultTerritory = 3;
            geo.player1.AddMaxBombs(2, "Gunners");
            geo.player1.AddMaxDynamite(3, "Sappers");
            // The two null arguments fill the event-handler signature; the autosave is what
            // LoadCampaignData reads below.
            geo.AutosaveGame(null, null);

            CampaignData data = StorageManager.LoadCampaignData(geo.SaveFilename + StorageManager.AUTOSAVEPREFIX);
            Assert.NotNull(data);
            Assert.Equal(geo.Regions.Cast<int>(), data.regions.Cast<int>());
            Assert.Equal(5, data.dateMonth);
            Assert.Equal(1, data.dateYear);
            Assert.Equal(3, data.currentAssaultTerritory);
            // Each territory is reduced to one string of name, zombie level, population, owner and
            // goodie type, so the map compares in order without a territory equality.
            Assert.Equal(geo.Territories.Select(t => t.Name + t.ZombieLevel + t.Population + t.Owner + (t.goodie1 == null ? "" : t.goodie1.GetType().Name)),
                data.territories.Select(t => t.Name + t.ZombieLevel + t.Population + t.Owner + (t.goodie1 == null ? "" : t.goodie1.GetType().Name)));
            Assert.Equal(120, data.player.HumanScore);
            Assert.Equal(40, data.player.ZombieScore);
            Assert.Equal(7, data.player.Supplies);
            Assert.Equal(geo.player1.ActiveCard.Name, data.player.ActiveCard.Name);
            Assert.Equal(geo.player1.GameModifiers, data.player.GameModifiers);
            Assert.Equal(geo.player1.ZeppelinName, data.player.Zeppelins[0].Name);
            // Each control mode must come back with its squad name and its progress list.
            Assert.Equal(geo.player1.controlmodes.Select(m => m.SquadName + string.Join(",", m.GetProgress())),
                data.player.controlmodes.Select(m => m.SquadName + string.Join(",", m.GetProgress())));

            // A GeoScape built from the loaded data keeps the month and territory levels, and its
            // first zeppelin resumes in the MoveToDestination state.
            GeoScape resumed = new GeoScape(data, data.player.MaxVictoryPoints, data.player.GameModifiers);
            Assert.Equal(5, resumed.DateMonth);
            Assert.Equal(2, resumed.Territories[3].ZombieLevel);
            Assert.Equal(Zeppelin.ZeppelinState.MoveToDestination, resumed.player1.Zeppelins[0].ZepState);
        }

        [Fact]
        public void TheCampaignEndsWhenASideReachesTheVictoryPoints()
        {
            EnterCampaignWorld();
            // The profile is loaded so the campaign's end has a profile to mark as completed.
            Constants.profileData = StorageManager.LoadProfile();
            Player lost = new Player(null);
            // A side that reaches the victory points ends the campaign; here the zombies do, so it
            // is over but not won.
            lost.SetVictoryPoints(200);
            lost.AddZombieScore(200);
            Assert.True(lost.IsCampaignOver);
            Assert.False(lost.HasWon);

            GeoScape geo = NewCampaign();
            Player player = geo.player1;
            // One point short of MaxVictoryPoints is not the end; the next point is.
            player.AddHumanScore(player.MaxVictoryPoints - 1);
            Assert.False(player.IsCampaignOver);
            player.AddHumanScore(1);
            // Saved now so the test can show that winning removes the autosave.
            geo.AutosaveGame(null, null);

            // The next month's card finds the campaign over.
            object box = typeof(GeoScape).GetField("geoControlbox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(geo);
            box.GetType().GetMethod("ActivateMode").Invoke(box, new object[] { 0, null });

            // The screen manager's private list is read by reflection; the last screen in it is
            // the one on top.
            System.Collections.Generic.List<Screen> screens = (System.Collections.Generic.List<Screen>)typeof(ScreenManager).GetField("screens", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Assets.screenManager);
            Popup popup = Assert.IsType<Popup>(screens[screens.Count - 1]);
            Assert.Equal("VICTORY", typeof(Popup).GetField("displayTitle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup));
            Assert.True(StorageManager.LoadProfile().hasCompletedCampaign);
            Assert.Null(StorageManager.LoadCampaignData(geo.SaveFilename + StorageManager.AUTOSAVEPREFIX));
        }
    }
}
