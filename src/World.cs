using System;
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The city's grid: which tiles block movement, each tile's texture and rotation, the roads,
    /// borders and buildings, and every person in the mission. Persons are never removed from the
    /// list, because units keep indices into it; the dead stay in place.
    /// </summary>
    public class World
    {
        /// <summary>
        /// The persons standing on one tile this frame: their indices into persons and their
        /// positions in pixels. The arrays hold exactly maxIndex entries.
        /// </summary>
        public class CharacterTile
        {
            public int maxIndex;
            public int[] characterIndex = new int[0];
            public Vector2[] characterPosition = new Vector2[0];

            List<int> indices = new List<int>();
            List<Vector2> positions = new List<Vector2>();

            public void Clear()
            {
                if (maxIndex == 0 && indices.Count == 0)
                    return;
                indices.Clear();
                positions.Clear();
                maxIndex = 0;
                characterIndex = new int[0];
                characterPosition = new Vector2[0];
            }

            public void Add(int index, Vector2 position)
            {
                if (indices.Count >= Constants.MAXPERSONSPERTILE)
                    return;
                indices.Add(index);
                positions.Add(position);
            }

            public void Close()
            {
                if (indices.Count == 0)
                    return;
                maxIndex = indices.Count;
                characterIndex = indices.ToArray();
                characterPosition = positions.ToArray();
            }
        }

        int width;
        int height;
        bool[,] blocked;
        SpriteData[,] textures;
        Cardinal[,] directions;
        int[,] buildingTiles;

        public List<Person> persons = new List<Person>();
        public CharacterTile[,] zombietile;
        public CharacterTile[,] persontile;
        public Point[] bordertop = new Point[0];
        public Point[] borderbottom = new Point[0];
        public Point[] borderleft = new Point[0];
        public Point[] borderright = new Point[0];
        public Point[] roadTiles = new Point[0];
        public List<Building> Buildings = new List<Building>();

        /// <summary>
        /// How many persons have turned into zed during the mission.
        /// </summary>
        public int InfectionCounter;

        /// <summary>
        /// Where deaths and bites leave blood; set by the city.
        /// </summary>
        public AnimManager blood;

        public int Width { get { return width; } }
        public int Height { get { return height; } }

        public World(int w, int h)
        {
            width = w;
            height = h;
            blocked = new bool[w, h];
            textures = new SpriteData[w, h];
            directions = new Cardinal[w, h];
            buildingTiles = new int[w, h];
            zombietile = new CharacterTile[w, h];
            persontile = new CharacterTile[w, h];
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    textures[x, y] = Sprites.grass1;
                    directions[x, y] = Cardinal.north;
                    buildingTiles[x, y] = -1;
                    zombietile[x, y] = new CharacterTile();
                    persontile[x, y] = new CharacterTile();
                }
            }
        }

        public bool InBounds(int x, int y)
        {
            return x >= 0 && y >= 0 && x < width && y < height;
        }

        /// <summary>
        /// true blocks the tile (a building, a barricade); false frees it.
        /// </summary>
        public void MarkPosition(int x, int y, bool isBlocked)
        {
            if (InBounds(x, y))
                blocked[x, y] = isBlocked;
        }

        /// <summary>
        /// Tiles off the map are never free.
        /// </summary>
        public bool PositionIsFree(int x, int y)
        {
            return InBounds(x, y) && !blocked[x, y];
        }

        public bool PositionIsFree(Point p)
        {
            return p != null && PositionIsFree(p.X, p.Y);
        }

        public void SetDirection(int x, int y, Cardinal dir)
        {
            if (InBounds(x, y))
                directions[x, y] = dir;
        }

        public void SetTexture(int x, int y, SpriteData sprite)
        {
            if (InBounds(x, y))
                textures[x, y] = sprite;
        }

        /// <summary>
        /// The roads, and from them the road tiles on each edge of the map: the gates zed enter by.
        /// North is up the Y axis, so the top border is the last row (BarricadeMode walks inward
        /// from it toward lower Y).
        /// </summary>
        public void SetRoads(Point[] roads)
        {
            roadTiles = roads;
            List<Point> top = new List<Point>(), bottom = new List<Point>(), left = new List<Point>(), right = new List<Point>();
            for (int i = 0; i < roads.Length; i++)
            {
                if (roads[i].Y == height - 1) top.Add(roads[i]);
                if (roads[i].Y == 0) bottom.Add(roads[i]);
                if (roads[i].X == 0) left.Add(roads[i]);
                if (roads[i].X == width - 1) right.Add(roads[i]);
            }
            bordertop = top.ToArray();
            borderbottom = bottom.ToArray();
            borderleft = left.ToArray();
            borderright = right.ToArray();
        }

        public void AddBuilding(Point[] points)
        {
            Buildings.Add(new Building(points));
        }

        /// <summary>
        /// Records which building stands on each tile.
        /// </summary>
        public void GenerateBuildingTilesData()
        {
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    buildingTiles[x, y] = -1;
            for (int i = 0; i < Buildings.Count; i++)
            {
                for (int j = 0; j < Buildings[i].Points.Length; j++)
                {
                    Point p = Buildings[i].Points[j];
                    if (InBounds(p.X, p.Y))
                        buildingTiles[p.X, p.Y] = i;
                }
            }
        }

        /// <summary>
        /// The tile nearest a world point (pixels), kept on the map.
        /// </summary>
        public Point GetTileAt(int x, int y)
        {
            return new Point(Helpers.Clamp((int)Math.Round((float)x / Constants.TILESIZE), 0, width - 1),
                Helpers.Clamp((int)Math.Round((float)y / Constants.TILESIZE), 0, height - 1));
        }

        /// <summary>
        /// The index of the building on a tile, or -1.
        /// </summary>
        public int GetBuildingIndex(int x, int y)
        {
            return InBounds(x, y) ? buildingTiles[x, y] : -1;
        }

        /// <summary>
        /// Kills every living person on the footprint's tiles around (x, y) and returns how many
        /// died. damage is the blast's strength; each tile takes it whole.
        /// </summary>
        public int Detonate(int x, int y, Point[] footprint, int damage)
        {
            int killed = 0;
            List<int> hitBuildings = new List<int>();
            for (int i = 0; i < footprint.Length; i++)
            {
                int tx = x + footprint[i].X;
                int ty = y + footprint[i].Y;
                int building = GetBuildingIndex(tx, ty);
                if (building >= 0 && !hitBuildings.Contains(building))
                    hitBuildings.Add(building);
                for (int p = 0; p < persons.Count; p++)
                {
                    Person person = persons[p];
                    if (person.IsDead || person.TilePosition.X != tx || person.TilePosition.Y != ty)
                        continue;
                    if (damage <= 0)
                        continue;
                    person.Kill(this, true);
                    killed++;
                }
            }
            for (int i = 0; i < hitBuildings.Count; i++)
            {
                if (Buildings[hitBuildings[i]].Damage(damage))
                    killed += DestroyBuilding(hitBuildings[i]);
            }
            return killed;
        }

        /// <summary>
        /// Tells whoever owns the units that a building came down (int01 is its index).
        /// </summary>
        public EventHandler<GenericArgs> BuildingDestroyedEvent;

        /// <summary>
        /// Leaves rubble where the building stood; an explosive one blows up in turn, with
        /// GAME_EXPLOSIVEBUILDING_RADIUS and _DAMAGE. Returns the persons that blast killed.
        /// </summary>
        int DestroyBuilding(int index)
        {
            Building building = Buildings[index];
            building.Delete(this);
            for (int i = 0; i < building.Points.Length; i++)
            {
                if (InBounds(building.Points[i].X, building.Points[i].Y))
                    buildingTiles[building.Points[i].X, building.Points[i].Y] = -1;
            }
            if (BuildingDestroyedEvent != null)
                BuildingDestroyedEvent(this, new GenericArgs { int01 = index });
            if (!building.IsExplosive)
                return 0;

            int cx = (building.MinX + building.MaxX) / 2;
            int cy = (building.MinY + building.MaxY) / 2;
            Assets.screenManager.particlemanager.DoBombExplosion(cx * Constants.TILESIZE, cy * Constants.TILESIZE);
            Assets.screenManager.audiomanager.PlaySound("explosion");
            int r = Constants.GAME_EXPLOSIVEBUILDING_RADIUS;
            List<Point> circle = new List<Point>();
            for (int j = -r; j <= r; j++)
            {
                for (int i = -r; i <= r; i++)
                {
                    if (i * i + j * j <= r * r)
                        circle.Add(new Point(i, j));
                }
            }
            return Detonate(cx, cy, circle.ToArray(), Constants.GAME_EXPLOSIVEBUILDING_DAMAGE);
        }

        /// <summary>
        /// Refills the per-tile buckets of zed and of humans from the persons' tiles.
        /// </summary>
        public void UpdateTileBuckets()
        {
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    zombietile[x, y].Clear();
                    persontile[x, y].Clear();
                }
            }
            for (int i = 0; i < persons.Count; i++)
            {
                Person p = persons[i];
                if (p.IsDead || p.IsEvacuated)
                    continue;
                Point t = p.TilePosition;
                if (!InBounds(t.X, t.Y))
                    continue;
                if (p.personType == PersonType.zombie)
                    zombietile[t.X, t.Y].Add(i, p.Position);
                else
                    persontile[t.X, t.Y].Add(i, p.Position);
            }
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    zombietile[x, y].Close();
                    persontile[x, y].Close();
                }
            }
        }

        /// <summary>
        /// Moves and updates every person, then the buckets; humans are also told the game's
        /// modifiers.
        /// </summary>
        public void Update(float gameTime, bool[] gameModifiers)
        {
            UpdateTileBuckets();
            for (int i = 0; i < persons.Count; i++)
            {
                Person p = persons[i];
                if (p.IsDead || p.IsEvacuated)
                    continue;
                p.Update(gameTime, this);
                if (p.personType != PersonType.zombie && !p.IsDead)
                    p.UpdateHuman(gameTime, this, gameModifiers);
            }
        }

        public int CountLiving(PersonType type)
        {
            int count = 0;
            for (int i = 0; i < persons.Count; i++)
                if (!persons[i].IsDead && !persons[i].IsEvacuated && persons[i].personType == type)
                    count++;
            return count;
        }

        /// <summary>
        /// The floor, roads and building blocks, drawn inside Start3D.
        /// </summary>
        public void Draw3D()
        {
            DrawManager dm = Assets.screenManager.drawmanager;
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    Color c;
                    if (!blocked[x, y])
                        c = new Color(70, 70, 75);
                    else if (buildingTiles[x, y] >= 0 && Buildings[buildingTiles[x, y]].IsExplosive)
                        c = new Color(150, 70, 50);
                    else if (buildingTiles[x, y] >= 0)
                        c = new Color(120, 115, 100);
                    else
                        c = new Color(60, 110, 50);
                    dm.DrawTile(x * Constants.TILESIZE, y * Constants.TILESIZE, blocked[x, y] && buildingTiles[x, y] >= 0 ? 2 : 0, textures[x, y], directions[x, y], c);
                }
            }
        }
    }
}
