using System;

namespace TalnoNo
{
    /// <summary>
    /// One building: the tiles it stands on, their bounds, and whether it explodes.
    /// </summary>
    public class Building
    {
        Point[] points;
        int minX, maxX, minY, maxY;
        bool isExplosive;

        public Point[] Points { get { return points; } }
        public int MinX { get { return minX; } }
        public int MaxX { get { return maxX; } }
        public int MinY { get { return minY; } }
        public int MaxY { get { return maxY; } }
        public bool IsExplosive { get { return isExplosive; } }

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
        }

        public void SetExplosive(bool explosive)
        {
            isExplosive = explosive;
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
