using System;
using System.Collections.Generic;

namespace TalnoNo
{
    /// <summary>
    /// Breadth-first search over the free tiles of a world.
    /// </summary>
    public static class PathFinder
    {
        static readonly Point[] STRAIGHT = { new Point(0, -1), new Point(1, 0), new Point(0, 1), new Point(-1, 0) };
        static readonly Point[] DIAGONAL = { new Point(1, -1), new Point(1, 1), new Point(-1, 1), new Point(-1, -1) };

        /// <summary>
        /// The path from start to end as a chain of crumbs beginning at start, or null when end
        /// cannot be reached. Diagonal steps never cut the corner of a blocked tile.
        /// </summary>
        public static BreadCrumb FindPath(World world, Point start, Point end, bool useDiagonals)
        {
            if (start == null || end == null || !world.PositionIsFree(end) || !world.InBounds(start.X, start.Y))
                return null;
            int w = world.Width, h = world.Height;
            BreadCrumb[,] visited = new BreadCrumb[w, h];
            // Searched from the end, so following next from the start's crumb walks to the end.
            Queue<BreadCrumb> open = new Queue<BreadCrumb>();
            BreadCrumb first = new BreadCrumb(new Point(end.X, end.Y));
            visited[end.X, end.Y] = first;
            open.Enqueue(first);
            while (open.Count > 0)
            {
                BreadCrumb current = open.Dequeue();
                if (current.position.X == start.X && current.position.Y == start.Y)
                    return current;
                for (int d = 0; d < (useDiagonals ? 8 : 4); d++)
                {
                    Point step = d < 4 ? STRAIGHT[d] : DIAGONAL[d - 4];
                    int nx = current.position.X + step.X, ny = current.position.Y + step.Y;
                    if (!world.InBounds(nx, ny) || visited[nx, ny] != null)
                        continue;
                    bool isStart = nx == start.X && ny == start.Y;
                    if (!isStart && !world.PositionIsFree(nx, ny))
                        continue;
                    if (d >= 4 && (!world.PositionIsFree(current.position.X + step.X, current.position.Y) || !world.PositionIsFree(current.position.X, current.position.Y + step.Y)))
                        continue;
                    BreadCrumb crumb = new BreadCrumb(new Point(nx, ny));
                    crumb.next = current;
                    crumb.cost = current.cost + 1;
                    visited[nx, ny] = crumb;
                    open.Enqueue(crumb);
                }
            }
            return null;
        }
    }
}
