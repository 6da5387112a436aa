/*
 * Builds a random city grid. Every tile starts blocked, random roads are carved through it, and
 * oversized blocks are split by extra roads. Road tiles then get street textures, and the
 * remaining blocked area is packed with rectangular buildings. Afterwards the free tiles are
 * stored as the world's roads, some large buildings become grass parks, and, if the player has the
 * explosive-buildings milestone, a few buildings are marked explosive. All randomness comes from
 * the shared Helpers.random, which GenerateCity reseeds at the start; GenerateSize separately maps
 * a population to grid dimensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalnoNo
{
    public static class CityGenerator
    {
        /// <summary>
        /// Seed points are kept at least MINSIZE tiles from the border, and a run of blocked tiles
        /// reaching MAXSIZE gets split by a new road.
        /// </summary>
        private const int MINSIZE = 4;
        private const int MAXSIZE = 16;

        /// <summary>
        /// The number of random road attempts, which also caps the steps of a single carve or block
        /// measurement.
        /// </summary>
        private const int INITIALCARVES = 8192;

        public static void GenerateSize(int population, out int width, out int height)
        {
            // Guards against a zero or negative clamp constant before dividing.
            int narrow = Math.Max(Constants.GAME_CITYPOPULATIONCLAMP, 1);

            int x0 = Constants.GAME_CITYMINWIDTH;
            int x1 = Constants.GAME_CITYMAXWIDTH;

            int y0 = Constants.GAME_CITYMINHEIGHT;
            int y1 = Constants.GAME_CITYMAXHEIGHT;

            // The ratio is not clamped here. A population equal to the clamp gives 1, half of it
            // gives 0.5, and a larger population gives a value above 1 that goes straight into
            // Lerp.
            float ratio = (float)population / narrow;

            width = (int)Helpers.Lerp(x0, x1, ratio);
            height = (int)Helpers.Lerp(y0, y1, ratio);
        }

        public static World GenerateCity(int sizeX, int sizeY, int randomSeed, Player player)
        {
            // Reseeding the shared generator makes the same seed and size reproduce the same
            // layout, provided later calls draw random numbers in the same order.
            Helpers.random = new Random(randomSeed);
            World localWorld = new World(sizeX, sizeY);

            // Clear the world
            int x, y;
            for (y = 0; y < localWorld.Height; y++)
            {
                for (x = 0; x < localWorld.Width; x++)
                {
                    // The grid starts fully blocked. MarkPosition with false opens a tile, and
                    // open tiles are what PositionIsFree later reports as road.
                    localWorld.MarkPosition(x, y, true);
                }
            }

            // Perform road carving
            bool toggle = false;
            int carveCount;
            int randX, randY;
            // Each attempt picks a point at least MINSIZE from the edges and carves only if the
            // 6x6 window around it holds no road, so roads keep some spacing. The toggle flips
            // only on a successful carve, so accepted roads alternate between horizontal and
            // vertical.
            for (carveCount = 0; carveCount < INITIALCARVES; carveCount++)
            {
                randX = Helpers.RandInt(MINSIZE, localWorld.Width - MINSIZE);
                randY = Helpers.RandInt(MINSIZE, localWorld.Height - MINSIZE);

                if (CheckSurrounding(randX, randY, localWorld))
                {
                    if (toggle) { CarveVerticalRoad(randX, randY, localWorld); }
                    else { CarveHorizontalRoad(randX, randY, localWorld); }

                    toggle = !toggle;
                }
            }

            // Parse for 16 size lanes (we carve oversized with the previous step)
            // This gives us LANES in the city, but now we can make our buildings pretty big!
            int checkX, checkY;
            // Second pass: from each blocked tile, measure the run of blocked tiles to the right
            // and downward. A run of MAXSIZE or more gets a perpendicular road at a random offset
            // between MINSIZE and the run length minus MINSIZE; for a run of 20, the road lands 4
            // to 16 tiles along. Carving changes the grid during the scan, so later tiles see the
            // new roads.
            for (checkY = 0; checkY < localWorld.Height; checkY++)
            {
                for (checkX = 0; checkX < localWorld.Width; checkX++)
                {
                    if (!localWorld.PositionIsFree(checkX, checkY))
                    {
                        int sizeCheck1 = CheckBlockSize(checkX, checkY, 1, 0, localWorld);
                        if (sizeCheck1 >= MAXSIZE)
                        {
                            int randSize1 = Helpers.RandInt(MINSIZE, sizeCheck1 - MINSIZE);
                            CarveVerticalRoad(checkX + randSize1, checkY, localWorld);
                        }

                        int sizeCheck2 = CheckBlockSize(checkX, checkY, 0, 1, localWorld);
                        if (sizeCheck2 >= MAXSIZE)
                        {
                            int randSize2 = Helpers.RandInt(MINSIZE, sizeCheck2 - MINSIZE);
                            CarveHorizontalRoad(checkX, checkY + randSize2, localWorld);
                        }
                    }
                }
            }

            // Everything is created, now we need to add in the displayable textures
            AssignTextures(localWorld);
            // Buildings fill the tiles still blocked after carving; the road tiles have already
            // been textured.
            GenerateBuildings(localWorld);

            // Gather all free roads
            List<Point> pts = new List<Point>();

            // Every tile still free after building placement is a road, and these are gathered row
            // by row for SetRoads.
            for (int i = 0; i < localWorld.Height; i++)
            {
                for (int j = 0; j < localWorld.Width; j++)
                {
                    if (localWorld.PositionIsFree(j, i))
                    {
                        pts.Add(new Point(j, i));
                    }
                }
            }

            localWorld.SetRoads(pts.ToArray());

            // Parks replace whole buildings, so this must run after GenerateBuildings. Explosive
            // selection runs after parks, so a building removed for a park cannot be picked.
            MakeParks(localWorld);

            if (player.MilestoneFlag(MilestoneTypes.VM_ExplosiveBuildings))
            {
                MakeExplosiveBuildings(localWorld);
            }

            // Tile data is generated last, after every building has been added, removed or
            // flagged.
            localWorld.GenerateBuildingTilesData();
            return localWorld;
        }

        /// <summary>
        /// Marks a random number of distinct buildings as explosive, each spanning at least 2 on
        /// both axes. A count of zero or less does nothing.
        /// </summary>
        private static void MakeExplosiveBuildings(World world)
        {
            int amount = Helpers.RandInt(Constants.GAME_EXPLOSIVEBUILDING_MIN, Constants.GAME_EXPLOSIVEBUILDING_MAX);
            if (amount <= 0) { return; }

            int[] indices = GetRandomBuildings(world, amount, 2);
            for (int i = 0; i < indices.Length; i++)
            {
                world.Buildings[indices[i]].SetExplosive(true);
            }
        }

        /// <summary>
        /// Returns up to amount distinct indices into world.Buildings whose X and Y spans are both
        /// at least minSize. Each pick removes its candidate, so no index repeats. Once the
        /// candidates run out, indexing the empty list throws, the empty catch skips that round,
        /// and the array comes back shorter than amount.
        /// </summary>
        private static int[] GetRandomBuildings(World world, int amount, int minSize)
        {
            List<int> availableBuildings = new List<int>();
            for (int i = 0; i < world.Buildings.Count; i++)
            {
                if (world.Buildings[i].MaxX - world.Buildings[i].MinX >= minSize &&
                    world.Buildings[i].MaxY - world.Buildings[i].MinY >= minSize)
                {
                    availableBuildings.Add(i);
                }
            }

            List<int> buildingIndices = new List<int>();
            for (int i = 0; i < amount; i++)
            {
                try
                {
                    // Grab a random available building (within our window)
                    int randIndex = Helpers.RandInt(0, availableBuildings.Count);
                    int randBuilding = availableBuildings[randIndex];

                    buildingIndices.Add(randBuilding);

                    // Remove our random building so we don't repeat
                    availableBuildings.RemoveAt(randIndex);
                }
                catch
                {
                }
            }

            return buildingIndices.ToArray();
        }

        /// <summary>
        /// Turns random large buildings into parks: every tile of a chosen building gets a random
        /// grass sprite and a random direction, and the building is then deleted. If there are
        /// fewer candidates than the park count, the extra rounds do nothing.
        /// </summary>
        private static void MakeParks(World world)
        {
            // Buildings should be clumped into large blocks, so we have plenty of room to make parks!
            int amount = Helpers.RandInt(Constants.GAME_CITYPARKS_MIN, Constants.GAME_CITYPARKS_MAX);
            int minsize = Constants.PARK_MINSIZE;

            //   alright, let's pick big blocks to make parks out of ..
            List<int> availableBuildings = new List<int>();

            // Loop through our buildings to find only large ones that are good candidates for park spawning
            for (int i = 0; i < world.Buildings.Count; i++)
            {
                if (world.Buildings[i].MaxX - world.Buildings[i].MinX >= minsize &&
                    world.Buildings[i].MaxY - world.Buildings[i].MinY >= minsize)
                {
                    availableBuildings.Add(i);
                }
            }

            // List of buildings to delete (later)
            List<Building> toDelete = new List<Building>();

            // Create our amount of parks ..
            for (int i = 0; i < amount; i++)
            {
                if (availableBuildings.Count > 0)
                {
                    // Grab a random building (within our windows) for our own selfish purposes ..
                    int randIndex = Helpers.RandInt(0, availableBuildings.Count);
                    // availableBuildings holds indices into world.Buildings. These stay valid
                    // because no building is removed until the selection loop has finished.
                    int parkBuilding = availableBuildings[randIndex];

                    // Convert all tiles for the occupying building into parks!
                    for (int j = 0; j < world.Buildings[parkBuilding].Points.Length; j++)
                    {
                        SpriteData grassSprite = (Helpers.RandInt(0, 2) <= 0) ? Sprites.grass1 : Sprites.grass2;

                        world.SetDirection(world.Buildings[parkBuilding].Points[j].X, world.Buildings[parkBuilding].Points[j].Y, Helpers.GetRandomCardinal());
                        world.SetTexture(world.Buildings[parkBuilding].Points[j].X, world.Buildings[parkBuilding].Points[j].Y, grassSprite);
                    }

                    try
                    {
                        // This building needs to be deleted ..
                        toDelete.Add(world.Buildings[parkBuilding]);

                        // Remove our random building so we don't repeat
                        availableBuildings.Remove(parkBuilding);
                    }
                    catch
                    {
                    }
                }
            }

            // For each building we've made A Park Out Of, delete them from our buildings list
            for (int i = toDelete.Count - 1; i >= 0; i--)
            {
                try
                {
                    // Each building is first removed from the world through Delete, then dropped
                    // from the Buildings list by reference.
                    toDelete[i].Delete(world);
                    world.Buildings.Remove(toDelete[i]);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// A true entry here means the tile is taken, either as a road or by a building already
        /// placed; false means the tile is still open for a building.
        /// </summary>
        private static void GenerateBuildings(World world)
        {
            // availableSpots will be an ARRAY tied TO world
            bool[,] availableSpots = new bool[world.Width, world.Height];

            // Parse up our available spots
            for (int i = 0; i < world.Height; i++)
            {
                for (int j = 0; j < world.Width; j++)
                {
                    if (world.PositionIsFree(j, i))
                    {
                        availableSpots[j, i] = true;
                    }
                }
            }

            // Three passes from large to small: big buildings first, then sizes 1 to 3 and 1 to 2,
            // which fill gaps the larger sizes could not fit. All passes share the same claim
            // grid.
            SpawnBuildings(availableSpots, world, Constants.MINBUILDINGSIZE, Constants.MAXBUILDINGSIZE);
            SpawnBuildings(availableSpots, world, 1, 3);
            SpawnBuildings(availableSpots, world, 1, 2);
        }

        /// <summary>
        /// Scans rows from top to bottom and left to right. At each open tile it tries up to four
        /// random sizes anchored there, extending right and down, and claims the first rectangle
        /// that fits. Setting x to 99 ends the tries after a success; a tile where all four tries
        /// fail stays open for a later pass.
        /// </summary>
        private static void SpawnBuildings(bool[,] availableSpots, World world, int minSize, int maxSize)
        {
            for (int i = 0; i < availableSpots.GetLength(1); i++)
            {
                for (int j = 0; j < availableSpots.GetLength(0); j++)
                {
                    if (!availableSpots[j, i])
                    {
                        for (int x = 0; x < 4; x++)
                        {
                            // Determine a building XY size (random)
                            Point buildingSize = GetRandomBuildingSize(minSize, maxSize);

                            // Check if we can, and make, a building of this size at our location
                            if (CheckSpot(availableSpots, j, i, buildingSize))
                            {
                                List<Point> collectedPoints = new List<Point>();

                                for (int y = i; y < i + buildingSize.Y; y++)
                                {
                                    for (int z = j; z < j + buildingSize.X; z++)
                                    {
                                        availableSpots[z, y] = true;
                                        collectedPoints.Add(new Point(z, y));
                                    }
                                }

                                world.AddBuilding(collectedPoints.ToArray());
                                x = 99;
                            }
                        }
                    }
                }
            }
        }

        private static Point GetRandomBuildingSize(int minsize, int maxsize)
        {
            // Grab random XY size for our building
            int randX = Helpers.RandInt(minsize, maxsize);
            int randY = Helpers.RandInt(minsize, maxsize);

            // Return this built size
            return new Point(randX, randY);
        }

        /// <summary>
        /// A size fits only if the whole rectangle lies inside the grid and none of its tiles is
        /// taken. For example, a 3x2 size at (5,7) checks columns 5 to 7 on rows 7 and 8.
        /// </summary>
        private static bool CheckSpot(bool[,] availableSpots, int spotX, int spotY, Point buildingSize)
        {
            for (int j = spotY; j < spotY + buildingSize.Y; j++)
            {
                for (int i = spotX; i < spotX + buildingSize.X; i++)
                {
                    if(i > availableSpots.GetLength(0)-1 || j > availableSpots.GetLength(1)-1){ return false; }
                    if (availableSpots[i, j]) { return false; }
                }
            }

            return true;
        }

        /// <summary>
        /// Gives road tiles a street sprite and rotation. Free tiles on the border become
        /// straights: the top and bottom rows face north and the left and right columns face east,
        /// and corner tiles end up east because the column loop runs second. Interior tiles are
        /// classified from their four neighbours only. Free left and right with blocked up and down
        /// gives an east straight, and the reverse gives a north straight. All four free gives an
        /// intersection, and exactly one blocked side gives a T-junction whose direction depends on
        /// that side. Other patterns, such as dead ends or bends, get no texture here.
        /// </summary>
        private static void AssignTextures(World world)
        {
            // Loop through our horizontal straits, assigning straights ..
            for (int i = 0; i < world.Width; i++)
            {
                // Check up 
                if (world.PositionIsFree(i, 0))
                {
                    world.SetDirection(i, 0, Cardinal.north);
                    world.SetTexture(i, 0, Sprites.streetStraight);
                }

                // Check down
                if (world.PositionIsFree(i, world.Height - 1))
                {
                    world.SetDirection(i, world.Height - 1, Cardinal.north);
                    world.SetTexture(i, world.Height - 1, Sprites.streetStraight);
                }
            }

            for (int i = 0; i < world.Height; i++)
            {
                // Check left
                if (world.PositionIsFree(0, i))
                {
                    world.SetDirection(0, i, Cardinal.east);
                    world.SetTexture(0, i, Sprites.streetStraight);
                }

                // Check right
                if (world.PositionIsFree(world.Width - 1, i))
                {
                    world.SetDirection(world.Width - 1, i, Cardinal.east);
                    world.SetTexture(world.Width - 1, i, Sprites.streetStraight);
                }
            }

            for (int j = 1; j < world.Height - 1; j++)
            {
                for (int i = 1; i < world.Width - 1; i++)
                {
                    if (world.PositionIsFree(i - 1, j) && world.PositionIsFree(i + 1, j) && !world.PositionIsFree(i, j - 1) && !world.PositionIsFree(i, j + 1))
                    {
                        // Horizontal Block
                        world.SetDirection(i, j, Cardinal.east);
                        world.SetTexture(i, j, Sprites.streetStraight);
                    }
                    else if (!world.PositionIsFree(i - 1, j) && !world.PositionIsFree(i + 1, j) && world.PositionIsFree(i, j - 1) && world.PositionIsFree(i, j + 1))
                    {
                        // Vertical Block
                        world.SetDirection(i, j, Cardinal.north);
                        world.SetTexture(i, j, Sprites.streetStraight);
                    }
                    else if (world.PositionIsFree(i - 1, j) && world.PositionIsFree(i + 1, j) && world.PositionIsFree(i, j - 1) && world.PositionIsFree(i, j + 1))
                    {
                        world.SetTexture(i, j, Sprites.streetIntersection);
                    }
                    else if (world.PositionIsFree(i - 1, j) && world.PositionIsFree(i + 1, j) && !world.PositionIsFree(i, j - 1) && world.PositionIsFree(i, j + 1))
                    {
                        world.SetTexture(i, j, Sprites.streetTIntersection);
                        world.SetDirection(i, j, Cardinal.north);
                    }
                    else if (world.PositionIsFree(i - 1, j) && world.PositionIsFree(i + 1, j) && world.PositionIsFree(i, j - 1) && !world.PositionIsFree(i, j + 1))
                    {
                        world.SetTexture(i, j, Sprites.streetTIntersection);
                        world.SetDirection(i, j, Cardinal.south);
                    }
                    else if (!world.PositionIsFree(i - 1, j) && world.PositionIsFree(i + 1, j) && world.PositionIsFree(i, j - 1) && world.PositionIsFree(i, j + 1))
                    {
                        world.SetTexture(i, j, Sprites.streetTIntersection);
                        world.SetDirection(i, j, Cardinal.east);
                    }
                    else if (world.PositionIsFree(i - 1, j) && !world.PositionIsFree(i + 1, j) && world.PositionIsFree(i, j - 1) && world.PositionIsFree(i, j + 1))
                    {
                        world.SetTexture(i, j, Sprites.streetTIntersection);
                        world.SetDirection(i, j, Cardinal.west);
                    }
                }
            }
        }

        /// <summary>
        /// Carves left from x and right from x+1, so the road passes through x. In each direction
        /// it stops at the grid edge or at the first road it meets.
        /// </summary>
        private static void CarveHorizontalRoad(int x, int y, World world)
        {
            CarveRoad(x, y, -1, 0, world);
            CarveRoad(x + 1, y, 1, 0, world);
        }

        /// <summary>
        /// The vertical counterpart: carves upward from y and downward from y+1.
        /// </summary>
        private static void CarveVerticalRoad(int x, int y, World world)
        {
            CarveRoad(x, y, 0, -1, world);
            CarveRoad(x, y + 1, 0, 1, world);
        }

        /// <summary>
        /// Counts consecutive blocked tiles from the start in the given direction, stopping at the
        /// grid edge or the first free tile. A free starting tile gives 0.
        /// </summary>
        private static int CheckBlockSize(int checkPosX, int checkPosY, int checkDirX, int checkDirY, World world)
        {
            int size = 0;

            Point posCheck = new Point(checkPosX, checkPosY);
            for (int i = 0; i < INITIALCARVES; i++)
            {
                if (posCheck.X < 0 || posCheck.X > world.Width - 1 || posCheck.Y < 0 || posCheck.Y > world.Height - 1)
                {
                    return size;
                }
                else if (world.PositionIsFree(posCheck))
                {
                    return size;
                }
                else
                {
                    size++;

                    posCheck.X += checkDirX;
                    posCheck.Y += checkDirY;
                }
            }

            return size;
        }

        /// <summary>
        /// Opens tiles one step at a time until it leaves the grid or reaches a tile that is
        /// already free, so a new road ends where it joins an existing one. The break and return
        /// branches end the method the same way.
        /// </summary>
        private static void CarveRoad(int randX, int randY, int carveDirX, int carveDirY, World world)
        {
            Point posCheck = new Point(randX, randY);

            for (int i = 0; i < INITIALCARVES; i++)
            {
                if (posCheck.X < 0 || posCheck.X > world.Width - 1)
                {
                    break;
                }
                else if (posCheck.Y < 0)
                {
                    break;
                }
                else if (posCheck.Y > world.Height - 1)
                {
                    return;
                }
                else if (world.PositionIsFree(posCheck))
                {
                    return;
                }
                else
                {
                    world.MarkPosition(posCheck.X, posCheck.Y, false);
                }

                posCheck.X += carveDirX;
                posCheck.Y += carveDirY;
            }
        }

        /// <summary>
        /// Scans the 6x6 window that runs from 3 before to 2 after the point on each axis. Any free
        /// tile in the window rejects the spot.
        /// </summary>
        private static bool CheckSurrounding(int randX, int randY, World world)
        {
            for (int j = randY - 3; j < randY + 3; j++)
            {
                for (int i = randX - 3; i < randX + 3; i++)
                {
                    if (world.PositionIsFree(i, j))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
