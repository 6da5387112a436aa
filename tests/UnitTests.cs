/*
 * Exercises the city units one at a time on small hand-built worlds. The units are landmines,
 * dynamite, the shell battery, barricades and the gate rule behind them, snipers on a roof, the
 * nectar bait, the catbird, upgrades and building blasts. OpenWorld makes every tile a road except
 * the blocked ones, and Zed adds a zombie that stays on its tile. OpenCity buys the goodies into a
 * fresh campaign and swaps the given world in before resetting the modes. Internal types and
 * private members are built and driven through New, Call and Get, and time passes in UpdateWorld
 * steps of 0.05 s.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using SFML.Graphics;
using Xunit;

namespace TalnoNo.Tests
{
    /// <summary>
    /// The city units: a unit through its mode, and the rules they rest on.
    /// </summary>
    [Collection("game")]
    public class UnitTests
    {
        /// <summary>
        /// Instance members of any visibility, for the reflection helpers below.
        /// </summary>
        const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Sets up the shared state each unit test needs, with the random seeded so any random
        /// choice repeats between runs.
        /// </summary>
        static void Enter()
        {
            TestWorld.Enter();
            Constants.InitializeVariables();
            Assets.screenManager.audiomanager = new AudioManager();
            Assets.screenManager.particlemanager = new ParticleManager();
            Helpers.random = new Random(7);
        }

        static object New(string type, params object[] args)
        {
            // This overload accepts non-public constructors, so internal types and private
            // constructors can be built with the given arguments.
            return Activator.CreateInstance(typeof(ControlMode).Assembly.GetType("TalnoNo." + type), ANY, null, args, null);
        }

        static object Call(object target, string method, Type[] types, params object[] args)
        {
            // Explicit parameter types pick the right overload, as for the battery's Update.
            return target.GetType().GetMethod(method, ANY, null, types, null).Invoke(target, args);
        }

        static object Call(object target, string method, params object[] args)
        {
            // Parameter types are taken from each argument's runtime type, so a null argument
            // throws here before any lookup.
            return Call(target, method, args.Select(a => a.GetType()).ToArray(), args);
        }

        static object Get(object target, string member)
        {
            // A property is tried first, then a field, so members of either kind can be read by
            // name.
            PropertyInfo property = target.GetType().GetProperty(member, ANY);
            if (property != null)
                return property.GetValue(target, null);
            return target.GetType().GetField(member, ANY).GetValue(target);
        }

        /// <summary>
        /// A world of free road tiles, the given ones blocked.
        /// </summary>
        static World OpenWorld(int w, int h, params Point[] blocked)
        {
            // Blocked tiles are marked and left out of the road list; every other tile becomes a
            // road.
            World world = new World(w, h);
            List<Point> roads = new List<Point>();
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    if (blocked.Any(p => p.X == x && p.Y == y))
                        world.MarkPosition(x, y, true);
                    else
                        roads.Add(new Point(x, y));
                }
            }
            world.SetRoads(roads.ToArray());
            return world;
        }

        /// <summary>
        /// A zed that stands where it is put.
        /// </summary>
        static Person Zed(World world, int x, int y)
        {
            Person zed = new Person(x, y);
            zed.MakeZombie(world);
            zed.SetZombieMovespeedModifier(100000f);
            // Added to the world's persons so updates, mines and blasts can find it.
            world.persons.Add(zed);
            return zed;
        }

        /// <summary>
        /// A mission with the roster the goodies give, played on the world given.
        /// </summary>
        static CityScape OpenCity(World world, bool catbird, params Goodie[] goodies)
        {
            // Enter runs inside, so each city test starts from fresh shared state.
            Enter();
            GeoScape geo = new GeoScape(null, Constants.VICTORYPOINTS_SHORT, new bool[Constants.CAMPAIGNMODIFIERNAMES.Length]);
            for (int i = 0; i < goodies.Length; i++)
                goodies[i].OnPurchase("Squad " + i, geo.player1);
            // Only the catbird test sets this; with it set the catbird is the last mode on the
            // control bar.
            geo.player1.SetMilestone(MilestoneTypes.VM_Catbird, catbird);
            CityScape city = new CityScape(geo, 0, MissionType.rescue, 20, 2f);
            // Initialize builds the city's own world, which is then replaced; Reset comes after
            // the swap so each mode sets itself up against the test's world.
            city.Initialize();
            city.gameworld = world;
            for (int i = 0; i < geo.player1.controlmodes.Length; i++)
                geo.player1.controlmodes[i].Reset();
            return city;
        }

        static void StartAction(CityScape city)
        {
            city.StartAction();
            // The spawn manager is killed so the only Zeds present are the ones a test places.
            city.spawnmanager.Kill();
        }

        static void Play(CityScape city, float seconds)
        {
            // Steps of 0.05 s until the total reaches seconds; 3 s is about 60 steps.
            for (float t = 0; t < seconds; t += 0.05f)
                city.UpdateWorld(0.05f, 0.05f);
        }

        [Fact]
        public void AMineLaidInPlanningBlowsUpTheZedThatStepsOnIt()
        {
            World world = OpenWorld(9, 5);
            CityScape city = OpenCity(world, false, (Goodie)New("GdLandmine"));
            LandmineMode mines = (LandmineMode)city.OwnerGeoscape.player1.controlmodes[1];
            // The mine count the first level gives.
            int amount = (int)Constants.STAT_LANDMINE_AMOUNTS[0];
            Assert.True(mines.PlaceMine(4, 2, true));
            // A laid mine leaves the free count and returns to it once it has blown.
            Assert.Equal(amount - 1, mines.FreeMineCount);
            // ReadyForAction stops naming the mines once one is down.
            Assert.DoesNotContain(mines.Name, city.controlBox.ReadyForAction());

            StartAction(city);
            // Zeds are placed after the action starts: one on the mine, one in the far corner.
            Person onMine = Zed(world, 4, 2);
            Person farAway = Zed(world, 8, 4);
            Play(city, 3f);

            Assert.True(onMine.IsDead);
            Assert.False(farAway.IsDead);
            Assert.Equal(1, mines.MissionKills);
            Assert.Equal(amount, mines.FreeMineCount);
            // The blast left at least one message in the city's manager.
            Assert.True(city.gamemessagemanager.Count > 0);
        }

        [Fact]
        public void AMineLaidAgainWaitsForAZed()
        {
            Enter();
            World world = OpenWorld(5, 5);
            GameMessageManager messages = new GameMessageManager();
            // A bare Landmine with a handler that does nothing, driven by hand without a city.
            object mine = New("Landmine", new EventHandler<GenericArgs>((s, e) => { }));
            Call(mine, "PlaceMine", 2, 2);
            Person zed = Zed(world, 2, 2);
            // Up to 3 s of updates, stopping once the mine goes inactive; the tile buckets are
            // refreshed before each mine update.
            for (int i = 0; i < 60 && (bool)Get(mine, "isactive"); i++)
            {
                world.UpdateTileBuckets();
                Call(mine, "Update", 0.05f, world, messages);
            }
            Assert.True(zed.IsDead);

            // Laid again on the same tile, the mine does not blow for a civilian standing on it
            // for 3 s, and stays active.
            Call(mine, "PlaceMine", 2, 2);
            Person civilian = new Person(2, 2);
            world.persons.Add(civilian);
            for (int i = 0; i < 60; i++)
            {
                world.UpdateTileBuckets();
                Call(mine, "Update", 0.05f, world, messages);
            }
            Assert.False(civilian.IsDead);
            Assert.True((bool)Get(mine, "isactive"));
        }

        [Fact]
        public void DynamiteBlastsItsThreeByThreeTilesOnce()
        {
            Enter();
            World world = OpenWorld(11, 11);
            Dictionary<Point, Person> grid = new Dictionary<Point, Person>();
            for (int y = 2; y <= 8; y++)
                for (int x = 2; x <= 8; x++)
                    world.persons.Add(grid[new Point(x, y)] = new Person(x, y));
            object charge = New("Dynamite");
            Call(charge, "PlaceMine", 5, 5);

            // Detonate returns the dead count: the 3 by 3 around (5,5) gives 9, and every other
            // civilian lives.
            Assert.Equal(9, (int)Call(charge, "Detonate", world, true));
            foreach (KeyValuePair<Point, Person> p in grid)
                Assert.Equal(Math.Abs(p.Key.X - 5) <= 1 && Math.Abs(p.Key.Y - 5) <= 1, p.Value.IsDead);
            // The blast clears the placement, so a second Detonate kills nobody.
            Assert.False((bool)Get(charge, "IsPlaced"));
            Assert.Equal(0, (int)Call(charge, "Detonate", world, true));
        }

        [Fact]
        public void AShellBlastsItsCircleAfterItsFuseAndTheBatteryReloads()
        {
            Enter();
            World world = OpenWorld(11, 11);
            Dictionary<Point, Person> grid = new Dictionary<Point, Person>();
            for (int y = 2; y <= 8; y++)
                for (int x = 2; x <= 8; x++)
                    world.persons.Add(grid[new Point(x, y)] = new Person(x, y));
            int kills = 0;
            // The handler adds each report's int01 to kills; the last constructor argument is
            // null.
            object battery = New("BombManager", new EventHandler<GenericArgs>((s, e) => kills += e.int01), null);
            // Stats passed as given; the checks below time the shell to land between 0.8 s and 1.2
            // s after the request, and the reload to end within 2.1 s.
            Call(battery, "SetStats", 2f, 1f, 0, 0);
            // One bomb, so the first request leaves the battery empty.
            Call(battery, "SetMaxBombs", 1);
            // Update is looked up by these parameter types so the right overload is invoked.
            Type[] update = { typeof(float), typeof(float), typeof(World), typeof(GameMessageManager), typeof(Point) };
            GameMessageManager messages = new GameMessageManager();
            Action<float> run = seconds =>
            {
                for (float t = 0; t < seconds; t += 0.05f)
                    Call(battery, "Update", update, 0.05f, 0.05f, world, messages, new Point(0, 0));
            };

            Assert.True((bool)Call(battery, "PlayerBombRequest", 5, 5));
            run(0.8f);
            // After 0.8 s the shell has not landed and every civilian lives.
            Assert.All(grid.Values, p => Assert.False(p.IsDead));
            run(0.4f);
            // Get5x5Circle holds offsets from the centre; a civilian dies exactly when its offset
            // from (5,5) is among them.
            Point[] circle = Helpers.Get5x5Circle;
            foreach (KeyValuePair<Point, Person> p in grid)
                Assert.Equal(circle.Any(c => c.X == p.Key.X - 5 && c.Y == p.Key.Y - 5), p.Value.IsDead);
            // One kill is reported for each civilian in the circle.
            Assert.Equal(circle.Length, kills);

            // With its one bomb spent the battery is reloading and refuses requests.
            Assert.True((bool)Get(battery, "isReloading"));
            Assert.False((bool)Call(battery, "PlayerBombRequest", 5, 5));
            run(2.1f);
            Assert.False((bool)Get(battery, "isReloading"));
            Assert.True((bool)Call(battery, "PlayerBombRequest", 5, 5));
        }

        /// <summary>
        /// Gates on the middle of each edge lead down corridors into an open square.
        /// </summary>
        static World GatedWorld()
        {
            // Keeps the 5 by 5 square from 2 to 6 open, plus row 4 and column 4; all else is
            // blocked. The gates are therefore (4,0), (0,4), (8,4) and (4,8).
            List<Point> blocked = new List<Point>();
            for (int y = 0; y < 9; y++)
            {
                for (int x = 0; x < 9; x++)
                {
                    bool square = x >= 2 && x <= 6 && y >= 2 && y <= 6;
                    bool corridor = x == 4 || y == 4;
                    if (!square && !corridor)
                        blocked.Add(new Point(x, y));
                }
            }
            return OpenWorld(9, 9, blocked.ToArray());
        }

        [Fact]
        public void ABarricadeThatWouldCloseAGateIsRefused()
        {
            World world = GatedWorld();
            CityScape city = OpenCity(world, false, (Goodie)New("GdBarricade"));
            ControlMode barricades = city.OwnerGeoscape.player1.controlmodes[1];

            // (1,4) is the only tile between gate (0,4) and the square, so a barricade there would
            // close that gate; the tile stays free and its validSpots entry is false.
            Assert.False((bool)Call(barricades, "PlacementCheck", 1, 4));
            Assert.True(world.PositionIsFree(1, 4));
            Assert.False(((bool[,])Get(barricades, "validSpots"))[1, 4]);
            // (3,3) inside the square leaves every gate a way through.
            Assert.True((bool)Call(barricades, "PlacementCheck", 3, 3));
            // The last gate listed counts too.
            Assert.False((bool)Call(barricades, "PlacementCheck", 7, 4));

            // A lane that runs from edge to edge: the walk from its gate ends at the far edge.
            city.gameworld = OpenWorld(9, 3, Enumerable.Range(0, 9).SelectMany(x => new[] { new Point(x, 0), new Point(x, 2) }).ToArray());
            // Reset runs on a background thread with a 20 s limit, so a walk that never ended
            // fails the test instead of hanging it.
            Thread reset = new Thread(barricades.Reset) { IsBackground = true };
            reset.Start();
            Assert.True(reset.Join(20000));
            // (4,1) would cut the lane, so it is not a valid spot.
            Assert.False(((bool[,])Get(barricades, "validSpots"))[4, 1]);
        }

        [Fact]
        public void BarricadesAddedInTheMissionCanAllBePlaced()
        {
            World world = GatedWorld();
            CityScape city = OpenCity(world, false, (Goodie)New("GdBarricade"));
            ControlMode barricades = city.OwnerGeoscape.player1.controlmodes[1];
            // One barricade more than the first level gives is added during the mission.
            int amount = (int)Constants.STAT_BARRICADE_AMOUNTS[0];
            Call(barricades, "AddMaxBarricade", 1);

            // Spots in the square that leave each gate open; amount+1 of them are used, so this
            // holds only while STAT_BARRICADE_AMOUNTS[0] is at most 2.
            Point[] spots = { new Point(3, 3), new Point(5, 5), new Point(3, 5) };
            for (int i = 0; i < amount + 1; i++)
                Call(barricades, "PlaceBarricade", spots[i].X, spots[i].Y, false);

            Assert.Equal(amount + 1, barricades.GetOccupiedTiles().Length);
            Assert.All(spots.Take(amount + 1), p => Assert.False(world.PositionIsFree(p)));
        }

        /// <summary>
        /// One select press with the pointer over a tile, the view drawn so a screen pixel is a
        /// world pixel.
        /// </summary>
        static void ClickTile(CityScape city, int x, int y)
        {
            // The projection maps pixel (0,0) to the top-left and (w,h) to the bottom-right, and
            // the modelview is identity, so pixel x*TILESIZE falls on tile x.
            float w = Constants.optionsData.VideoWidth, h = Constants.optionsData.VideoHeight;
            DrawManager.lastProjection = new float[] { 2 / w, 0, 0, 0, 0, -2 / h, 0, 0, 0, 0, 1, 0, -1, 1, 0, 1 };
            DrawManager.lastModelview = new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
            // The button pressed follows binding (0,0): code 1 gives right, 2 left, anything else
            // middle.
            int code = InputManager.GetBinding(0, 0);
            InputManager input = TestWorld.Pointer(x * Constants.TILESIZE, y * Constants.TILESIZE,
                code == 1 ? SFML.Window.MouseButton.Right : code == 2 ? SFML.Window.MouseButton.Left : SFML.Window.MouseButton.Middle);
            // The control box reads the click as its own input pass would.
            city.controlBox.UpdateInput(0.01f, input, city.gameworld, city.cityState);
        }

        [Fact]
        public void ClickingAPlacedBarricadeTakesItAway()
        {
            World world = GatedWorld();
            CityScape city = OpenCity(world, false, (Goodie)New("GdBarricade"));
            ControlMode barricades = city.OwnerGeoscape.player1.controlmodes[1];
            Assets.screenManager.inputmanager.BeginFrame();
            // Ten half-second updates with nothing pressed, five seconds in all, run before the
            // mode is selected.
            for (int i = 0; i < 10; i++)
                city.controlBox.UpdateInput(0.5f, Assets.screenManager.inputmanager, world, city.cityState);
            // The barricades are selected by their index among the bar's display modes.
            Call(city.controlBox, "SelectMode", Array.IndexOf((ControlMode[])Get(city.controlBox, "displayModes"), barricades), 0);

            // The first click places a barricade; a second on the same tile takes it away.
            ClickTile(city, 3, 3);
            Assert.False(world.PositionIsFree(3, 3));
            ClickTile(city, 3, 3);
            Assert.True(world.PositionIsFree(3, 3));
            Assert.Empty(barricades.GetOccupiedTiles());
        }

        [Fact]
        public void SnipersOnARoofShootTheClosestZedInRange()
        {
            // A 2 by 2 roof, blocked and registered as one building for the snipers to stand on.
            Point[] roof = { new Point(2, 2), new Point(3, 2), new Point(2, 3), new Point(3, 3) };
            World world = OpenWorld(24, 12, roof);
            world.AddBuilding(roof);
            world.GenerateBuildingTilesData();
            CityScape city = OpenCity(world, false, (Goodie)New("GdSnipers"));
            SniperMode snipers = (SniperMode)city.OwnerGeoscape.player1.controlmodes[1];
            // Unstationed snipers are listed as not ready; stationing them at building 0 clears
            // that.
            Assert.Contains(snipers.Name, city.controlBox.ReadyForAction());
            snipers.StationAt(0, world);
            Assert.DoesNotContain(snipers.Name, city.controlBox.ReadyForAction());

            StartAction(city);
            Person near = Zed(world, 6, 4);
            Person nearer = Zed(world, 5, 3);
            Person outOfRange = Zed(world, 22, 10);
            // Time to reposition plus one and a half refires, enough for two shots; (22,10) is out
            // of range.
            Play(city, Constants.STAT_SNIPERS_REPOSITIONTIME[0] + Constants.STAT_SNIPERS_REFIRETIME[0] * 1.5f);

            Assert.True(nearer.IsDead);
            Assert.True(near.IsDead);
            Assert.False(outOfRange.IsDead);
            Assert.Equal(2, snipers.MissionKills);
        }

        [Fact]
        public void BaitDrawsTheZedWithinItsRadius()
        {
            World world = OpenWorld(14, 11);
            CityScape city = OpenCity(world, false);
            int attracted = 0;
            // 8f and 3 are passed as given; attracted counts how often the bait's event fires.
            object bait = New("NectarBomb", 8f, 3, new EventHandler<EventArgs>((s, e) => attracted++));
            Call(bait, "Activate", 5, 5, city);
            Person inside = Zed(world, 7, 5);
            Person outside = Zed(world, 12, 5);
            for (int i = 0; i < 30; i++)
            {
                world.UpdateTileBuckets();
                Call(bait, "Update", 0.05f, world);
            }

            // The Zed two tiles away heads for the bait's tile, the one seven away does not, and
            // the event fires once.
            Assert.Equal(5, inside.finalDestinationX);
            Assert.Equal(5, inside.finalDestinationY);
            Assert.NotEqual(5, outside.finalDestinationX);
            Assert.Equal(1, attracted);
        }

        [Fact]
        public void TheCatbirdFiresOnlyOnceKillsHaveChargedIt()
        {
            World world = OpenWorld(9, 9);
            CityScape city = OpenCity(world, true, (Goodie)New("GdLandmine"));
            StartAction(city);
            ControlMode[] bar = (ControlMode[])Get(city.controlBox, "displayModes");
            CatbirdMode catbird = (CatbirdMode)bar[bar.Length - 1];
            int needed = (int)CatbirdMode.CHARGEPOINTS;

            // One point short of CHARGEPOINTS the catbird refuses to fire; the last point makes it
            // ready.
            city.controlBox.AddCatbirdPoints(needed - 1);
            Assert.False(catbird.Fire(4, 4));
            city.controlBox.AddCatbirdPoints(1);
            Assert.True(catbird.IsReady);
            Person zed = Zed(world, 4, 4);
            // A second Zed is placed far off; only the one on the target is checked.
            Zed(world, 0, 8);
            Assert.True(catbird.Fire(4, 4));
            // Firing uses up the charge, so a second shot is refused.
            Assert.False(catbird.IsReady);
            Assert.False(catbird.Fire(4, 4));
            // Seven seconds for the strike to land.
            Play(city, 7f);
            Assert.True(zed.IsDead);
            Assert.True(catbird.MissionKills >= 1);
        }

        [Fact]
        public void AnUpgradeSpendsItsModesPointAndTheNextMissionUsesIt()
        {
            World world = OpenWorld(9, 5);
            CityScape city = OpenCity(world, false, (Goodie)New("GdLandmine"));
            LandmineMode mines = (LandmineMode)city.OwnerGeoscape.player1.controlmodes[1];
            mines.AddAvailableUpgradePoints(1);
            mines.SetUpgradeablePositions(new Vector2(400, 300), 40);

            Call(mines.Upgradeables[0], "DoUpgrade");
            Assert.Equal(1, mines.Upgradeables[0].CurrentLevel);
            Assert.Equal(0, mines.AvailableUpgradePoints);
            // Reset reads the raised level, so the free count becomes the level-1 amount.
            mines.Reset();
            Assert.Equal((int)Constants.STAT_LANDMINE_AMOUNTS[1], mines.FreeMineCount);
        }

        [Fact]
        public void ABlastBringsDownABuildingWithItsSnipersAndAnExplosiveOneBlowsUpAroundIt()
        {
            Enter();
            // This city keeps the world Initialize generates, with its own buildings.
            GeoScape geo = new GeoScape(null, Constants.VICTORYPOINTS_SHORT, new bool[Constants.CAMPAIGNMODIFIERNAMES.Length]);
            ((Goodie)New("GdSnipers")).OnPurchase("Squad", geo.player1);
            CityScape city = new CityScape(geo, 0, MissionType.rescue, 20, 2f);
            city.Initialize();
            World world = city.gameworld;
            SniperMode snipers = (SniperMode)geo.player1.controlmodes[1];
            // The snipers stand on building 0, the one blasted next.
            snipers.StationAt(0, world);
            Building roof = world.Buildings[0];

            // A single offset of (0,0), so the blast is at the roof's corner; the checks show the
            // building is gone and the snipers left without one.
            world.Detonate(roof.MinX, roof.MinY, new[] { new Point(0, 0) }, 100000);

            Assert.True(world.PositionIsFree(roof.MinX, roof.MinY));
            Assert.Equal(-1, world.GetBuildingIndex(roof.MinX, roof.MinY));
            Assert.Equal(-1, snipers.GetOccupiedBuilding());

            Building explosive = world.Buildings[1];
            explosive.SetExplosive(true);
            int r = Constants.GAME_EXPLOSIVEBUILDING_RADIUS;
            // Integer midpoint of the explosive building; the first road tile within
            // GAME_EXPLOSIVEBUILDING_RADIUS of it and outside every building gets a Zed, and First
            // throws if none exists.
            int cx = (explosive.MinX + explosive.MaxX) / 2, cy = (explosive.MinY + explosive.MaxY) / 2;
            Point near = world.roadTiles.First(p => (p.X - cx) * (p.X - cx) + (p.Y - cy) * (p.Y - cy) <= r * r && world.GetBuildingIndex(p.X, p.Y) < 0);
            Person zed = Zed(world, near.X, near.Y);

            world.Detonate(explosive.MinX, explosive.MinY, new[] { new Point(0, 0) }, 100000);

            Assert.True(explosive.IsDestroyed);
            // The Zed was not on the blast's own tile, so the building's explosion is what kills
            // it.
            Assert.True(zed.IsDead);
        }
    }
}
