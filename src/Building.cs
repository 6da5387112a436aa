using System;

namespace TalnoNo
{
    /// <summary>
    /// One building: the tiles it stands on, their bounds, its health, and whether it explodes.
    /// </summary>
    public class Building
    {
        Point[] points;
        int minX, maxX, minY, maxY;
        bool isExplosive;
        int health;
        bool isDestroyed;

        public Point[] Points { get { return points; } }
        public int MinX { get { return minX; } }
        public int MaxX { get { return maxX; } }
        public int MinY { get { return minY; } }
        public int MaxY { get { return maxY; } }
        public bool IsExplosive { get { return isExplosive; } }
        public bool IsDestroyed { get { return isDestroyed; } }

        public Building(Point[] pts)
        {
            points = pts;
            minX = int.MaxValue; minY = int.MaxValue;
            maxX = int.MinValue; maxY = int.MinValue;
            for (int i = 0; i < pts.Length; i++)
            {
                minX = Math.Min(minX, pts[i].X);
                maxX = Math.Max(maxX, pts[i].X);
                minY = Math.Min(minY, pts[i].Y);
                maxY = Math.Max(maxY, pts[i].Y);
            }
            health = Helpers.RandInt(Constants.GAME_BLD_MINHEALTH, Constants.GAME_BLD_MAXHEALTH + 1);
        }

        /// <summary>
        /// An explosive building holds GAME_EXPLOSIVEBUILDING_HEALTHMOD of its health.
        /// </summary>
        public void SetExplosive(bool explosive)
        {
            if (explosive && !isExplosive)
                health = Math.Max(1, (int)(health * Constants.GAME_EXPLOSIVEBUILDING_HEALTHMOD));
            isExplosive = explosive;
        }

        /// <summary>
        /// Takes a blast's damage; true when this blast brings the building down.
        /// </summary>
        public bool Damage(int amount)
        {
            if (isDestroyed || amount <= 0)
                return false;
            health -= amount;
            isDestroyed = health <= 0;
            return isDestroyed;
        }

        /// <summary>
        /// Frees the building's tiles as street-level rubble.
        /// </summary>
        public void Delete(World world)
        {
            for (int i = 0; i < points.Length; i++)
            {
                world.MarkPosition(points[i].X, points[i].Y, false);
                world.SetTexture(points[i].X, points[i].Y, Sprites.grass2);
            }
        }
    }
}
