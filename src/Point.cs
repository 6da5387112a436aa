using System;

namespace TalnoNo
{
    /// <summary>
    /// A tile or pixel position. A class, so "no position" is null.
    /// </summary>
    [Serializable]
    public class Point
    {
        public int X;
        public int Y;

        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static Point operator +(Point a, Point b)
        {
            return new Point(a.X + b.X, a.Y + b.Y);
        }
    }
}
