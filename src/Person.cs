using System;
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// Someone in the city: a civilian or scientist who wanders, panics near zed and walks to the
    /// landed helicopter, or a zed that heads into the city, chases humans and turns those it
    /// bites. Position is in pixels with tile (x, y) centred on (x, y) * TILESIZE; movement goes
    /// tile by tile along pathPoints, one step taking GetMoveSpeed() seconds.
    /// </summary>
    public class Person
    {
        /// <summary>
        /// Tiles within which a human sees zed and flees.
        /// </summary>
        const int PANICRANGE = 3;
        /// <summary>
        /// Tiles within which a zed may pick a human to chase.
        /// </summary>
        const int CHASERANGE = 5;

        public PersonType personType = PersonType.civilian;
        public bool useDiagonals;
        public Color skinColor = Constants.HUMANCOLOR;
        public List<Point> pathPoints = new List<Point>();
        public int pathIndex;
        public int finalDestinationX = -1;
        public int finalDestinationY = -1;

        Vector2 position;
        Vector2 stepStart;
        Vector2 randomOffset;
        Point tilePosition = new Point(0, 0);
        float stepTransition;
        bool isDead;
        bool isEvacuated;
        bool isPanicking;
        bool isEvacuating;
        float zombieSpeedModifier = 1f;
        float thinkTimer;
        World lastWorld;

        public Vector2 Position { get { return position; } }
        public Point TilePosition { get { return new Point(tilePosition.X, tilePosition.Y); } }
        public bool IsDead { get { return isDead; } }
        /// <summary>
        /// Carried off by the helicopter: no longer on the map.
        /// </summary>
        public bool IsEvacuated { get { return isEvacuated; } }
        public bool IsEvacuating { get { return isEvacuating; } }
        public bool IsHuman { get { return personType == PersonType.civilian || personType == PersonType.scientist; } }

        public Person(int tileX, int tileY)
        {
            SetPosition(tileX, tileY);
            thinkTimer = Helpers.RandFloat();
        }

        public virtual void Initialize()
        {
            pathPoints.Clear();
            pathIndex = 0;
            stepTransition = 0f;
        }

        /// <summary>
        /// Puts the person on a tile and drops any path.
        /// </summary>
        public void SetPosition(int tileX, int tileY)
        {
            tilePosition = new Point(tileX, tileY);
            position = new Vector2(tileX * Constants.TILESIZE, tileY * Constants.TILESIZE) + randomOffset;
            stepStart = position;
            stepTransition = 0f;
            pathPoints.Clear();
            pathIndex = 0;
        }

        public void SetRandomOffset()
        {
            float r = Constants.TILESIZE * 0.3f;
            position -= randomOffset;
            randomOffset = new Vector2(Helpers.RandFloat(-r, r), Helpers.RandFloat(-r, r));
            position += randomOffset;
            stepStart = position;
        }

        /// <summary>
        /// A multiplier on the zed's time per tile: 0.7 is faster.
        /// </summary>
        public void SetZombieMovespeedModifier(float modifier)
        {
            zombieSpeedModifier = modifier > 0f ? modifier : 1f;
        }

        public virtual void SetStats(Player player)
        {
        }

        /// <summary>
        /// Seconds per tile, by what the person is doing.
        /// </summary>
        protected virtual float GetMoveSpeed()
        {
            if (personType == PersonType.zombie)
                return Constants.ZOMBIESPEED * zombieSpeedModifier;
            if (isEvacuating)
                return Constants.HUMANEVACUATIONSPEED;
            if (isPanicking)
                return Constants.HUMANPANICSPEED;
            return Constants.HUMANSPEED;
        }

        /// <summary>
        /// Finds a path to the tile; false (and no path) when it cannot be reached.
        /// </summary>
        public bool GeneratePath(World world, Point destination)
        {
            BreadCrumb crumb = PathFinder.FindPath(world, tilePosition, destination, useDiagonals);
            pathPoints.Clear();
            pathIndex = 0;
            if (crumb == null)
                return false;
            // The first crumb is the tile the person stands on.
            for (crumb = crumb.next; crumb != null; crumb = crumb.next)
                pathPoints.Add(crumb.position);
            finalDestinationX = destination.X;
            finalDestinationY = destination.Y;
            return true;
        }

        /// <summary>
        /// Walks to a random free tile a few tiles away.
        /// </summary>
        public void DoRandomWander(World world)
        {
            for (int tries = 0; tries < 8; tries++)
            {
                Point target = new Point(tilePosition.X + Helpers.RandInt(-6, 7), tilePosition.Y + Helpers.RandInt(-6, 7));
                if (world.PositionIsFree(target) && GeneratePath(world, target))
                    return;
            }
        }

        /// <summary>
        /// Moves a person who stands on a blocked tile to the nearest free one.
        /// </summary>
        public void WarpToValidSpot()
        {
            if (lastWorld == null || lastWorld.PositionIsFree(tilePosition))
                return;
            Point spot = Helpers.GetClosestValidSpot(tilePosition.X, tilePosition.Y, lastWorld);
            if (spot.X >= 0 && spot.Y >= 0)
                SetPosition(spot.X, spot.Y);
        }

        public virtual void Update(float elapsedTime, World world)
        {
            lastWorld = world;
            if (isDead || isEvacuated)
                return;
            if (personType == PersonType.zombie)
                UpdateZombie(elapsedTime, world);
            Move(elapsedTime, world);
        }

        void Move(float elapsedTime, World world)
        {
            if (pathIndex >= pathPoints.Count)
                return;
            Point next = pathPoints[pathIndex];
            // A tile blocked since the path was found (a barricade) ends the walk here.
            if (!world.PositionIsFree(next) && world.PositionIsFree(tilePosition))
            {
                pathPoints.Clear();
                pathIndex = 0;
                ReachedEndOfPath(world);
                return;
            }
            Vector2 target = new Vector2(next.X * Constants.TILESIZE, next.Y * Constants.TILESIZE) + randomOffset;
            stepTransition = Helpers.Clamp(stepTransition + Helpers.GetDelta(elapsedTime, Math.Max(0.05f, GetMoveSpeed())));
            position = Helpers.Lerp(stepStart, target, stepTransition);
            if (stepTransition >= 0.5f)
                tilePosition = new Point(next.X, next.Y);
            if (stepTransition >= 1f)
            {
                stepTransition = 0f;
                stepStart = target;
                pathIndex++;
                if (pathIndex >= pathPoints.Count)
                {
                    pathPoints.Clear();
                    pathIndex = 0;
                    ReachedEndOfPath(world);
                }
            }
        }

        /// <summary>
        /// Called when the last tile of a path is reached.
        /// </summary>
        public virtual void ReachedEndOfPath(World world)
        {
            if (personType == PersonType.zombie || isEvacuating)
                return;
            isPanicking = false;
        }

        /// <summary>
        /// Zed bite every human on their tile, then pick a human to chase or head further into
        /// the city.
        /// </summary>
        void UpdateZombie(float elapsedTime, World world)
        {
            World.CharacterTile here = world.persontile[tilePosition.X, tilePosition.Y];
            for (int i = 0; i < here.maxIndex; i++)
            {
                Person victim = world.persons[here.characterIndex[i]];
                if (victim.IsDead || victim.isEvacuated || victim == this)
                    continue;
                if (victim.IsHuman)
                    victim.MakeZombie(world);
                else if (victim.personType == PersonType.infantry)
                    victim.Kill(world, true);
            }

            thinkTimer -= elapsedTime;
            if (thinkTimer > 0f)
                return;
            thinkTimer = 1f;
            if (Helpers.RandInt(0, 100) < Constants.ZOMBIE_CHASECHANCE || pathIndex >= pathPoints.Count)
            {
                Point prey = FindClosest(world.persontile, world, CHASERANGE);
                if (prey != null && GeneratePath(world, prey))
                    return;
            }
            if (pathIndex >= pathPoints.Count && world.roadTiles.Length > 0)
                GeneratePath(world, world.roadTiles[Helpers.RandInt(0, world.roadTiles.Length)]);
        }

        /// <summary>
        /// The nearest tile within range whose bucket holds someone, or null.
        /// </summary>
        Point FindClosest(World.CharacterTile[,] buckets, World world, int range)
        {
            Point best = null;
            int bestDist = int.MaxValue;
            for (int y = tilePosition.Y - range; y <= tilePosition.Y + range; y++)
            {
                for (int x = tilePosition.X - range; x <= tilePosition.X + range; x++)
                {
                    if (!world.InBounds(x, y) || buckets[x, y].maxIndex <= 0)
                        continue;
                    int d = Helpers.GetDistanceSquared(x, y, tilePosition.X, tilePosition.Y);
                    if (d < bestDist)
                    {
                        bestDist = d;
                        best = new Point(x, y);
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Civilians idle and wander, and flee from zed they see close by.
        /// </summary>
        public virtual void UpdateHuman(float elapsedTime, World world, bool[] gameModifiers)
        {
            if (isEvacuating)
                return;
            thinkTimer -= elapsedTime;
            if (thinkTimer > 0f)
                return;
            thinkTimer = 0.5f;
            Point zed = FindClosest(world.zombietile, world, PANICRANGE);
            if (zed != null)
            {
                isPanicking = true;
                int dx = Math.Sign(tilePosition.X - zed.X), dy = Math.Sign(tilePosition.Y - zed.Y);
                if (dx == 0 && dy == 0)
                    dx = Helpers.RandInt(0, 2) * 2 - 1;
                for (int tries = 0; tries < 6; tries++)
                {
                    Point away = new Point(tilePosition.X + dx * Helpers.RandInt(3, 7) + Helpers.RandInt(-2, 3), tilePosition.Y + dy * Helpers.RandInt(3, 7) + Helpers.RandInt(-2, 3));
                    if (world.PositionIsFree(away) && GeneratePath(world, away))
                        return;
                }
                return;
            }
            if (pathIndex >= pathPoints.Count && Helpers.RandInt(0, 10) == 0)
                DoRandomWander(world);
        }

        /// <summary>
        /// Sends the person to the landed helicopter's tile.
        /// </summary>
        public void Evacuate(World world, int tileX, int tileY)
        {
            if (isEvacuating && finalDestinationX == tileX && finalDestinationY == tileY)
                return;
            if (GeneratePath(world, new Point(tileX, tileY)) || (tilePosition.X == tileX && tilePosition.Y == tileY))
            {
                isEvacuating = true;
                finalDestinationX = tileX;
                finalDestinationY = tileY;
            }
        }

        /// <summary>
        /// Stops walking to a helicopter that has left.
        /// </summary>
        public void CancelEvacuation()
        {
            isEvacuating = false;
        }

        /// <summary>
        /// Taken aboard: off the map for good.
        /// </summary>
        public void Board()
        {
            isEvacuated = true;
            isEvacuating = false;
            pathPoints.Clear();
        }

        /// <summary>
        /// Turns the person into a zed; a human bitten in the city counts as an infection.
        /// </summary>
        public void MakeZombie(World world)
        {
            if (IsHuman && world.persons.Contains(this))
            {
                world.InfectionCounter++;
                if (world.blood != null)
                    world.blood.AddBloodAnim(position.X, position.Y, 1f, Constants.HUMANBLOODSPURTCOLOR);
            }
            personType = PersonType.zombie;
            skinColor = Constants.ZOMBIECOLOR;
            isPanicking = false;
            isEvacuating = false;
            useDiagonals = false;
            pathPoints.Clear();
            pathIndex = 0;
            thinkTimer = Helpers.RandFloat(0.5f, 1.5f);
        }

        public virtual void HitByBullet(World world)
        {
            Kill(world, true);
        }

        public void Kill(World world, bool raiseEvent)
        {
            if (isDead)
                return;
            isDead = true;
            pathPoints.Clear();
            if (world != null && world.blood != null)
                world.blood.AddBloodAnim(position.X, position.Y, 1f, personType == PersonType.zombie ? Constants.ZOMBIEBLOODCOLOR : Constants.HUMANBLOODCOLOR);
            if (raiseEvent)
                OnDeath();
        }

        public virtual void OnDeath()
        {
        }

        /// <summary>
        /// Emits the body's quad; the caller has opened GL_QUADS.
        /// </summary>
        public virtual void Draw3D(float elapsedTime)
        {
            if (isDead || isEvacuated)
                return;
            Assets.screenManager.drawmanager.DrawPerson(Constants.PERSONWIDTH, position.X, position.Y, skinColor.R, skinColor.G, skinColor.B);
        }
    }
}
