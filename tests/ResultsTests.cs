/*
 * Drives a mission in the city screen to its end and checks the results screen. It covers the
 * medal a rescue or an assault earns, and what CONTINUE adds: scores, profile statistics and a log
 * line. It also covers a level-up point that must be spent before CONTINUE goes on, and RESTART
 * putting units back where they stood at DONE. Each test builds a fresh campaign through Enter,
 * opens a city on the shared screen manager, and reaches private handlers and fields through Call
 * and Field. Time passes either by stepping the city's world directly or through Pump, which
 * updates every open screen until a condition holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace TalnoNo.Tests
{
    /// <summary>
    /// A mission's results: the medal, the score the mission adds on CONTINUE, the upgrade a
    /// level buys, and RESTART with the units where they stood at DONE.
    /// </summary>
    [Collection("game")]
    public class ResultsTests
    {
        /// <summary>
        /// Finds public and non-public instance members, so the helpers can invoke handlers and
        /// read fields the game keeps private.
        /// </summary>
        const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Builds the state each test starts from: a fresh folder, constants set from the manifest,
        /// audio and particle managers, a profile, a seeded random and a short campaign.
        /// </summary>
        static GeoScape Enter()
        {
            TestWorld.Enter();
            Constants.GetManifestDictionary(string.Empty);
            // Runs after GetManifestDictionary, since InitializeVariables takes its values from
            // the manifest loaded there, as the mod test in StartTests shows.
            Constants.InitializeVariables();
            Assets.screenManager.audiomanager = new AudioManager();
            Assets.screenManager.particlemanager = new ParticleManager();
            // Loaded inside the fresh folder, so the CONTINUE test can expect stat_missions to
            // reach exactly 1 after one mission.
            Constants.profileData = StorageManager.LoadProfile();
            // A fixed seed, so layouts and random choices repeat from run to run.
            Helpers.random = new Random(7);
            // The bool array has one false entry per campaign modifier, so permadeath and the rest
            // stay off until a test sets one.
            GeoScape geo = new GeoScape(null, Constants.VICTORYPOINTS_SHORT, new bool[Constants.CAMPAIGNMODIFIERNAMES.Length]);
            geo.Territories[0].SetZombieLevel(2);
            // The month's card stays neutral, so day length and speeds are the defaults.
            geo.player1.SetActiveCard(null);
            return geo;
        }

        /// <summary>
        /// GetMethod with a name alone throws AmbiguousMatchException when the name is overloaded,
        /// so this helper only reaches methods with a single overload.
        /// </summary>
        static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, ANY).Invoke(target, args);
        }

        /// <summary>
        /// GetField on the runtime type does not find private fields declared on a base class, and
        /// a value-type field comes back as a boxed copy.
        /// </summary>
        static object Field(object target, string field)
        {
            return target.GetType().GetField(field, ANY).GetValue(target);
        }

        /// <summary>
        /// Activator.CreateInstance(Type) needs a public parameterless constructor; the name is
        /// looked up in the TalnoNo namespace of the game's assembly.
        /// </summary>
        static ControlMode Mode(string typeName)
        {
            return (ControlMode)Activator.CreateInstance(typeof(ControlMode).Assembly.GetType("TalnoNo." + typeName));
        }

        static List<Screen> Screens()
        {
            // Returns the manager's own list object, so each call shows the screens open at that
            // moment.
            return (List<Screen>)Field(Assets.screenManager, "screens");
        }

        /// <summary>
        /// The mission opened as the zeppelin opens it, on the screen stack, in planning.
        /// </summary>
        static CityScape OpenCity(GeoScape geo, MissionType type)
        {
            CityScape city = new CityScape(geo, 0, type, 40, 2f);
            // Pushed on the screen stack so Pump's updates reach it and the CONTINUE test can
            // watch it leave the stack.
            Assets.screenManager.AddScreen(city);
            return city;
        }

        static CityScape OpenCityInAction(GeoScape geo, MissionType type)
        {
            CityScape city = OpenCity(geo, type);
            // Goes straight to the action, skipping the DONE step that the restart test goes
            // through.
            city.StartAction();
            return city;
        }

        static void Rescue(CityScape city, int amount)
        {
            // Invokes the liftoff handler with a null sender; int01 carries the count, which the
            // tests treat as rescued: it sets the medal and becomes stat_rescues.
            Call(city, "OnLiftoff", null, new GenericArgs { int01 = amount });
        }

        static void Nightfall(CityScape city)
        {
            // Puts the clock at zero and takes one small step, which ends the day; the victory
            // state and medal are only read after this.
            city.citytimer.SetTime(0);
            city.UpdateWorld(0.01f, 0.01f);
        }

        static object Results(CityScape city)
        {
            // The city's results screen, whose private fields and handlers the tests use.
            return Field(city, "cityVictoryScreen");
        }

        static Medal MedalOf(CityScape city)
        {
            return (Medal)Field(Results(city), "medalAwarded");
        }

        static void AssertAt(Point expected, Point actual)
        {
            Assert.Equal(expected.X, actual.X);
            Assert.Equal(expected.Y, actual.Y);
        }

        static void Pump(Func<bool> until)
        {
            // Steps of 0.05 s, giving up after 2000 steps (100 s); the final assert fails the test
            // if the condition never came true.
            for (int i = 0; i < 2000 && !until(); i++)
                Assets.screenManager.Update(0.05f);
            Assert.True(until());
        }

        /// <summary>
        /// One press of the right arrow on the results, the key that continues.
        /// </summary>
        static void PressRight(CityScape city)
        {
            // A fresh input frame with the pointer at the corner; the right arrow is then put in
            // its private pressed-key set, as a key event would leave it, before the results
            // screen reads the frame.
            InputManager input = TestWorld.Pointer(0, 0);
            ((HashSet<SFML.Window.KeyCode>)Field(input, "pressedKeys")).Add(SFML.Window.KeyCode.Right);
            Call(Results(city), "UpdateInput", 0.05f, input);
        }

        [Fact]
        public void ARescueEarnsItsMedalByRescuesAboveTheGoalAndAnAssaultByItsTime()
        {
            GeoScape geo = Enter();
            // Amounts above the goal at and just under each threshold, so each medal band is
            // checked at its edges: at least GOLDMEDALTHRESHOLD extra gives gold, at least
            // SILVERMEDALTHRESHOLD silver, anything less bronze.
            int[] aboveGoal = { Constants.GOLDMEDALTHRESHOLD, Constants.GOLDMEDALTHRESHOLD - 1, Constants.SILVERMEDALTHRESHOLD, Constants.SILVERMEDALTHRESHOLD - 1, 0 };
            Medal[] rescueMedals = { Medal.Gold, Medal.Silver, Medal.Silver, Medal.Bronze, Medal.Bronze };
            for (int i = 0; i < aboveGoal.Length; i++)
            {
                // Each round opens its own city on the same campaign map.
                CityScape city = OpenCityInAction(geo, MissionType.rescue);
                Rescue(city, city.RescueThreshold + aboveGoal[i]);
                Nightfall(city);
                // Meeting the goal by nightfall ends a rescue in scorchedEarthSuccess, even with
                // nothing above the goal.
                Assert.Equal(CityScape.VictoryState.scorchedEarthSuccess, city.victorystate);
                Assert.Equal(rescueMedals[i], MedalOf(city));
            }

            // An assault's medal goes by the time the last Zed fell, whatever was rescued.
            float[] times = { Constants.ASSAULTGOLDTIME, Constants.ASSAULTGOLDTIME + 0.5f, Constants.ASSAULTSILVERTIME, Constants.ASSAULTSILVERTIME + 0.5f };
            // The same edges in time: gold at the gold time, silver half a second past it and at
            // the silver time, bronze half a second past that.
            Medal[] assaultMedals = { Medal.Gold, Medal.Silver, Medal.Silver, Medal.Bronze };
            for (int i = 0; i < times.Length; i++)
            {
                CityScape city = OpenCity(geo, MissionType.scorchedEarth);
                city.StartAction();
                // Quarter-second steps stop within half a second of the target, so one last step
                // lands the timer on it; for a 10 s target the loop stops at 9.5 and the final
                // step is 0.5 s.
                while (city.LevelTimer + 0.5f < times[i])
                    city.UpdateWorld(0.25f, 0.25f);
                // The spawn manager is killed and then every zombie, so no Zed is left when the
                // final step runs.
                city.spawnmanager.Kill();
                foreach (Person p in city.gameworld.persons.Where(p => p.personType == PersonType.zombie))
                    p.Kill(city.gameworld, false);
                // The final step brings LevelTimer to times[i], the time the medal is judged by.
                city.UpdateWorld(times[i] - city.LevelTimer, times[i] - city.LevelTimer);
                Assert.Equal(CityScape.VictoryState.scorchedEarthVictory, city.victorystate);
                Assert.Equal(assaultMedals[i], MedalOf(city));
            }
        }

        [Fact]
        public void ContinueScoresTheRescuedAndTheInfectedThenReportsAndReturnsToTheMap()
        {
            GeoScape geo = Enter();
            Player player = geo.player1;
            CityScape city = OpenCityInAction(geo, MissionType.rescue);
            // SILVERMEDALTHRESHOLD over the goal, which the medal test shows earns silver, as the
            // stat_medals and log checks below expect.
            int rescued = city.RescueThreshold + Constants.SILVERMEDALTHRESHOLD;
            Rescue(city, rescued);
            // Every infection is expected to reach the zed score at CONTINUE, so 17 here means 17
            // there.
            city.gameworld.InfectionCounter = 17;
            Nightfall(city);
            // Scores and supplies as they stand before CONTINUE, so the asserts check only what it
            // adds.
            int human = player.HumanScore, zed = player.ZombieScore, supplies = player.Supplies;

            // The key continues only once the CONTINUE button shows.
            PressRight(city);
            Assert.DoesNotContain(Screens(), s => s is VictoryTrack);
            // The handler is called directly, with null sender and args; Pump then waits until the
            // after-action report is open.
            Call(Results(city), "OnClickContinue", null, null);
            Pump(() => Screens().Any(s => s.GetType().Name == "AfteractionReport"));

            // The track: the rescued times the outbreak's modifier (2 x 1.25), and every infection.
            int score = (int)(rescued * 2 * Constants.GAME_OUTBREAK_POINTMOD);
            // The cast truncates after multiplying: 31 rescued would give (int)(31 × 2 × 1.25) =
            // 77.
            Assert.Equal(human + score, player.HumanScore);
            Assert.Equal(zed + 17, player.ZombieScore);
            // Each count rises by this one mission alone, since Enter loaded the profile inside a
            // fresh folder.
            Assert.Equal(1, Constants.profileData.stat_missions);
            Assert.Equal(rescued, Constants.profileData.stat_rescues);
            Assert.Equal(1, Constants.profileData.stat_medals[(int)Medal.Silver]);
            Assert.Contains(player.Log, line => line.Contains("EVACUATION SUCCESS") && line.Contains("Silver medal"));

            // Signing the report returns to the map: one point per ten rescued, and the
            // refugees as supplies.
            Screens().First(s => s.GetType().Name == "AfteractionReport").ExitScreen();
            Pump(() => !Screens().Contains(city));
            // Integer division: 25 rescued would add 2 points, not 2.5.
            Assert.Equal(human + score + rescued / 10, player.HumanScore);
            Assert.Equal(supplies + rescued, player.Supplies);
        }

        [Fact]
        public void ALevelGainedGivesAPointThatMustBeSpentBeforeContinuingAndIsSaved()
        {
            GeoScape geo = Enter();
            Player player = geo.player1;
            ControlMode heli = player.controlmodes[0];
            // Ten experience short of the first milestone, so this mission's experience must carry
            // the unit over it.
            heli.AddMissionExperience(Constants.LEVELMILESTONES[0] - 10);
            Assert.Equal(0, heli.AvailableUpgradePoints);
            CityScape city = OpenCityInAction(geo, MissionType.rescue);
            Rescue(city, city.RescueThreshold + 10);
            Nightfall(city);

            // With a point to spend, CONTINUE goes no further: no VictoryTrack opens and a popup
            // is left on the stack.
            Call(Results(city), "OnClickContinue", null, null);
            // Crossing LEVELMILESTONES[0] brings the unit to level 2 with one point to spend.
            Assert.Equal(2, heli.Level);
            Assert.Equal(1, heli.AvailableUpgradePoints);
            Assert.DoesNotContain(Screens(), s => s is VictoryTrack);

            // The popup leads to the unit's upgrade screen, where the point buys a step.
            Popup popup = Screens().OfType<Popup>().Last();
            popup.ExitScreen();
            Pump(() => Screens().Any(s => s is UpgradeScreen));
            UpgradeScreen upgrades = Screens().OfType<UpgradeScreen>().Single();
            Assert.Same(heli, upgrades.Mode);
            // DoUpgrade is called directly rather than through a click; it spends the point and
            // raises the first upgradeable one step.
            Call(heli.Upgradeables[0], "DoUpgrade");
            Assert.Equal(1, heli.Upgradeables[0].CurrentLevel);
            Assert.Equal(0, heli.AvailableUpgradePoints);
            upgrades.ExitScreen();

            // With no point left, the second CONTINUE goes on to the VictoryTrack.
            Call(Results(city), "OnClickContinue", null, null);
            Assert.Contains(Screens(), s => s is VictoryTrack);

            // The unit's experience and its bought step are kept in the campaign's save.
            MemoryStream stream = new MemoryStream();
            // The whole player goes through BinaryFormatter into memory and back, so experience
            // and the upgrade level are checked after a real round trip.
            new BinaryFormatter().Serialize(stream, player);
            stream.Position = 0;
            ControlMode loaded = ((Player)new BinaryFormatter().Deserialize(stream)).controlmodes[0];
            Assert.Equal(heli.Experience, loaded.Experience);
            Assert.Equal(1, loaded.Upgradeables[0].CurrentLevel);
        }

        [Fact]
        public void RestartRebuildsTheSameCityWithTheUnitsWhereTheyStoodAtDone()
        {
            GeoScape geo = Enter();
            // An infantry mode is added beside the default mode at index 0, so two units have
            // positions to restore.
            ControlMode infantry = Mode("InfantryMode");
            geo.player1.AddMode(infantry);
            ControlMode heli = geo.player1.controlmodes[0];
            CityScape city = OpenCity(geo, MissionType.rescue);
            // Needs at least four road tiles; index 3, the middle and the last are used as
            // distinct spots.
            Point[] roads = city.gameworld.roadTiles;
            Point lz = roads[3], squad = roads[roads.Length / 2];
            Call(heli, "MoveLZ", lz.X, lz.Y);
            Call(infantry, "AddInfantrySquad", squad.X, squad.Y, city.gameworld);

            // DONE: the bar lowers, then the action starts.
            Assert.Null(city.controlBox.ReadyForAction());
            Call(city, "OnDone", null, null);
            // Pump runs screen updates until the state changes, since OnDone does not switch to
            // action at once.
            Pump(() => city.cityState == CityScape.CityScapeState.action);

            // In the action the landing zone and the squad move elsewhere; the mission fails.
            Point elsewhere = roads[roads.Length - 1];
            Call(heli, "MoveLZ", elsewhere.X, elsewhere.Y);
            Call(infantry, "OnMoveOrder", elsewhere.X, elsewhere.Y, city.gameworld);
            // Forty steps of 0.05 s, two seconds of action for the orders to take effect before
            // nightfall.
            for (int i = 0; i < 40; i++)
                city.UpdateWorld(0.05f, 0.05f);
            Nightfall(city);
            // Nothing was rescued, so nightfall ends in insufficientRescued.
            Assert.Equal(CityScape.VictoryState.insufficientRescued, city.victorystate);
            // A failure has no CONTINUE for the key to take.
            PressRight(city);
            Assert.DoesNotContain(Screens(), s => s is VictoryTrack);

            // Permadeath refuses the restart.
            geo.player1.SetGameModifiers(CampaignModifier.permadeath, true);
            Call(Results(city), "OnClickRestart", null, null);
            // Still done: the refused restart left the level as it was.
            Assert.True(city.levelIsDone);
            geo.player1.SetGameModifiers(CampaignModifier.permadeath, false);

            // With permadeath off the same call goes through, reopening the level in planning.
            Call(Results(city), "OnClickRestart", null, null);
            Assert.False(city.levelIsDone);
            Assert.Equal(CityScape.CityScapeState.planning, city.cityState);
            // Each tile becomes X*1000+Y so the two sequences compare by value and in order;
            // (12,7) becomes 12007. Equal sequences mean the same layout was rebuilt.
            Assert.Equal(roads.Select(p => p.X * 1000 + p.Y), city.gameworld.roadTiles.Select(p => p.X * 1000 + p.Y));
            // The landing zone and the squad are back on their DONE tiles, not where they moved in
            // the action.
            AssertAt(lz, heli.GetOccupiedTiles()[0]);
            AssertAt(squad, infantry.GetOccupiedTiles()[0]);
            // The squad's soldier is rebuilt alive on its DONE tile.
            Assert.Contains(city.gameworld.persons, p => p.GetType().Name == "Infantry" && !p.IsDead && p.TilePosition.X == squad.X && p.TilePosition.Y == squad.Y);
            // Every unit is placed again, so DONE can be pressed without new orders.
            Assert.Null(city.controlBox.ReadyForAction());
        }
    }
}
