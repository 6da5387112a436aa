/*
 * Tests of the city mission: city generation, infection, path finding, the helicopter, and the
 * states a mission ends in. Enter resets shared state and seeds Helpers.random with 7, so runs
 * repeat. Small worlds come from OpenWorld, where every tile is road; whole missions come from
 * OpenCity, which runs Initialize and then StartAction on a fresh CityScape. Nightfall and
 * KillAllZed force the two ways a mission ends, and private members such as OnLiftoff and MoveLZ
 * are called by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace TalnoNo.Tests
{
    /// <summary>
    /// The city mission: the generated city, infection, paths, the helicopter and the ends.
    /// </summary>
    [Collection("game")]
    public class CityTests
    {
        static void Enter()
        {
            TestWorld.Enter();
            Constants.InitializeVariables();
            // Fresh audio and particle managers go on the shared screen manager each time, and the
            // fixed seed makes random choices repeat between runs.
            Assets.screenManager.audiomanager = new AudioManager();
            Assets.screenManager.particlemanager = new ParticleManager();
            Helpers.random = new Random(7);
        }

        /// <summary>
        /// Marks every tile as road so nothing but explicitly marked positions blocks movement;
        /// index i maps to (i % w, i / w), so with w = 5 index 7 is (2, 1).
        /// </summary>
        static World OpenWorld(int w, int h)
        {
            World world = new World(w, h);
            Point[] roads = new Point[w * h];
            for (int i = 0; i < roads.Length; i++)
                roads[i] = new Point(i % w, i / w);
            world.SetRoads(roads);
            return world;
        }

        [Fact]
        public void TheSameSeedBuildsTheSameCityWithGatesOnItsEdges()
        {
            Enter();
            World a = CityGenerator.GenerateCity(33, 30, 42, new Player());
            World b = CityGenerator.GenerateCity(33, 30, 42, new Player());
            // Road tiles are compared as X * 100 + Y keys, unique here because the city is only 30
            // tiles high.
            Assert.Equal(a.roadTiles.Select(p => p.X * 100 + p.Y), b.roadTiles.Select(p => p.X * 100 + p.Y));
            Assert.True(a.Buildings.Count > 0);
            // Top gate tiles sit on row Height - 1 and left ones on column 0.
            Assert.All(a.bordertop, p => Assert.Equal(a.Height - 1, p.Y));
            Assert.All(a.borderleft, p => Assert.Equal(0, p.X));
            Assert.True(a.bordertop.Length + a.borderbottom.Length + a.borderleft.Length + a.borderright.Length > 0);
        }

        [Fact]
        public void AZedOnACiviliansTileTurnsItAndCountsTheInfection()
        {
            Enter();
            World world = OpenWorld(5, 5);
            Person civilian = new Person(2, 2);
            world.persons.Add(civilian);
            Person zed = new Person(2, 2);
            zed.MakeZombie(world);
            world.persons.Add(zed);
            Assert.Equal(0, world.InfectionCounter);

            // A single 0.01 s update with no modifiers set is enough for the zed to turn the
            // civilian on the same tile and raise the counter to 1.
            world.Update(0.01f, new bool[Constants.MAXMODIFIERS]);

            Assert.Equal(PersonType.zombie, civilian.personType);
            Assert.Equal(1, world.InfectionCounter);
        }

        [Fact]
        public void APathGoesAroundBlockedTilesAndNoneLeadsIntoAWalledArea()
        {
            Enter();
            World world = OpenWorld(5, 5);
            // A wall on column 2 from row 0 to 3 leaves (2, 4) as the only gap between the two
            // halves.
            for (int y = 0; y < 4; y++)
                world.MarkPosition(2, y, true);

            Person walker = new Person(0, 0);
            Assert.True(walker.GeneratePath(world, new Point(4, 0)));
            Assert.All(walker.pathPoints, p => Assert.True(world.PositionIsFree(p)));
            Assert.Contains(walker.pathPoints, p => p.X == 2 && p.Y == 4);
            Assert.Equal(4, walker.pathPoints.Last().X);

            world.MarkPosition(2, 4, true);
            // With the gap closed, FindPath returns null instead of a partial path.
            Assert.Null(PathFinder.FindPath(world, new Point(0, 0), new Point(4, 0), true));
        }

        [Fact]
        public void TheHelicopterLoadsUpToItsCapacityAndCarriesThemOff()
        {
            Enter();
            World world = OpenWorld(9, 9);
            Player player = new Player();
            Helicopter heli = new Helicopter();
            heli.Reset();
            heli.SetStats(0.1f, 0.2f, player);
            int capacity = Constants.HELICARRYCAPACITIES[0];
            // Five more people than the capacity stand on the landing tile (4, 4), so the load
            // limit is tested.
            for (int i = 0; i < capacity + 5; i++)
                world.persons.Add(new Person(4, 4));
            int rescued = -1;
            // The liftoff event reports the number of people carried off in int01; -1 means it has
            // not fired yet.
            heli.SetLiftoffEvent((s, e) => rescued = e.int01);
            GameMessageManager messages = new GameMessageManager();

            // Runs frames of 0.05 s until liftoff, with a cap of 100000 frames; tile buckets are
            // refreshed before every helicopter update, and each frame must keep the load within
            // capacity.
            for (int frame = 0; frame < 100000 && rescued < 0; frame++)
            {
                world.UpdateTileBuckets();
                heli.Update(0.05f, 0.05f, world, 4, 4, CityScape.CityScapeState.action, messages, 1f);
                Assert.True(heli.PassengersLoaded <= capacity);
            }

            Assert.Equal(capacity, rescued);
            Assert.Equal(capacity, world.persons.Count(p => p.IsEvacuated));
            Assert.Equal(5, world.persons.Count(p => !p.IsEvacuated));
            // After liftoff exactly capacity people are evacuated, the other five stay, and the
            // helicopter is empty.
            Assert.Equal(0, heli.PassengersLoaded);
        }

        /// <summary>
        /// Builds a campaign with no modifiers and a mission on territory 0; Initialize must come
        /// before StartAction.
        /// </summary>
        static CityScape OpenCity(MissionType type, int population)
        {
            Enter();
            GeoScape geo = new GeoScape(null, Constants.VICTORYPOINTS_SHORT, new bool[Constants.CAMPAIGNMODIFIERNAMES.Length]);
            CityScape city = new CityScape(geo, 0, type, population, 2f);
            city.Initialize();
            city.StartAction();
            return city;
        }

        /// <summary>
        /// Setting the day timer to zero and running one update lets the mission see that the day
        /// is over.
        /// </summary>
        static void Nightfall(CityScape city)
        {
            city.citytimer.SetTime(0);
            city.UpdateWorld(0.01f, 0.01f);
        }

        [Fact]
        public void NightfallAfterEnoughRescuedIsAnEvacuationSuccess()
        {
            CityScape city = OpenCity(MissionType.rescue, 40);
            MethodInfo liftoff = typeof(CityScape).GetMethod("OnLiftoff", BindingFlags.NonPublic | BindingFlags.Instance);
            // Calls the private liftoff handler as if exactly RescueThreshold people had been
            // flown out.
            liftoff.Invoke(city, new object[] { null, new GenericArgs { int01 = city.RescueThreshold } });
            Nightfall(city);
            Assert.True(city.levelIsDone);
            // A rescue that meets its threshold ends in the scorchedEarthSuccess state, whose
            // title is EVACUATION SUCCESS.
            Assert.Equal(CityScape.VictoryState.scorchedEarthSuccess, city.victorystate);
            Assert.Equal("EVACUATION SUCCESS", CityScape.GetResultTitle(city.victorystate));
        }

        [Fact]
        public void NightfallWithTooFewRescuedFailsTheRescue()
        {
            CityScape city = OpenCity(MissionType.rescue, 40);
            Assert.True(city.RescueThreshold > 0);
            Nightfall(city);
            Assert.Equal(CityScape.VictoryState.insufficientRescued, city.victorystate);
        }

        [Fact]
        public void NightfallOnAnAssaultFailsIt()
        {
            CityScape city = OpenCity(MissionType.scorchedEarth, 40);
            Nightfall(city);
            Assert.Equal(CityScape.VictoryState.scorchedEarthFail, city.victorystate);
        }

        [Fact]
        public void TheHelicopterRescuesNobodyOnceTheMissionHasEnded()
        {
            CityScape city = OpenCity(MissionType.rescue, 40);
            Point pad = city.gameworld.roadTiles[0];
            ControlMode heli = city.OwnerGeoscape.player1.controlmodes.First(m => m.GetType().Name == "HeliMode");
            // Moves the helicopter's landing zone to the first road tile by reflection, then puts
            // five people there.
            heli.GetType().GetMethod("MoveLZ", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(heli, new object[] { pad.X, pad.Y });
            for (int i = 0; i < 5; i++)
                city.gameworld.persons.Add(new Person(pad.X, pad.Y));
            Nightfall(city);
            int shown = city.PeopleRescued;

            // 600 more frames (30 simulated seconds) after the end must not change the rescued
            // count.
            for (int frame = 0; frame < 600; frame++)
                city.UpdateWorld(0.05f, 0.05f);

            Assert.Equal(shown, city.PeopleRescued);
        }

        /// <summary>
        /// Spawning is stopped first so no new zed appear, then each zombie is killed.
        /// </summary>
        static void KillAllZed(CityScape city)
        {
            city.spawnmanager.Kill();
            foreach (Person p in city.gameworld.persons.Where(p => p.personType == PersonType.zombie))
                p.Kill(city.gameworld, false);
        }

        [Fact]
        public void NoZedLeftOnceSpawningIsDoneEndsTheMission()
        {
            CityScape city = OpenCity(MissionType.rescue, 40);
            // One update with zed still present leaves the mission running, so the end below comes
            // from killing them.
            city.UpdateWorld(0.01f, 0.01f);
            Assert.False(city.levelIsDone);
            KillAllZed(city);
            city.UpdateWorld(0.01f, 0.01f);
            Assert.True(city.levelIsDone);
            Assert.Equal(CityScape.VictoryState.allZombiesGone, city.victorystate);

            city = OpenCity(MissionType.scorchedEarth, 40);
            KillAllZed(city);
            city.UpdateWorld(0.01f, 0.01f);
            Assert.Equal(CityScape.VictoryState.scorchedEarthVictory, city.victorystate);
        }

        [Fact]
        public void TheMonthsCardAndTheModifiersSetTheLengthOfTheDay()
        {
            Enter();
            bool[] hardcore = new bool[Constants.CAMPAIGNMODIFIERNAMES.Length];
            hardcore[(int)CampaignModifier.hardcore] = true;
            GeoScape geo = new GeoScape(null, Constants.VICTORYPOINTS_SHORT, hardcore);
            geo.player1.SetActiveCard((Card)Activator.CreateInstance(typeof(Card).Assembly.GetType("TalnoNo.EV_Aurora")));
            CityScape city = new CityScape(geo, 0, MissionType.rescue, 100, 2f);
            city.Initialize();

            // Hardcore and the Aurora card both shorten the day: DAYTIME_SECONDS times 0.5 times
            // DAYTIME_MODIFIER_HARDCORE, truncated on both sides; with 600 seconds and a 0.75
            // modifier that would be 225.
            Assert.Equal((int)(Constants.DAYTIME_SECONDS * 0.5f * Constants.DAYTIME_MODIFIER_HARDCORE), (int)city.citytimer.GetTimeFloat());
        }
    }
}
