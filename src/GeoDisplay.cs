using System;
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The borders between territories, drawn as thin strips on the map inside its GL_QUADS. The
    /// edges are found once from the region grid.
    /// </summary>
    public class GeoDisplay
    {
        const float BORDERWIDTH = 3f;

        /// <summary>
        /// Each edge: x, y (the edge's centre in world units), horizontal flag, and the two
        /// territories it divides.
        /// </summary>
        struct Edge
        {
            public float x;
            public float y;
            public bool horizontal;
            public int first;
            public int second;
        }

        Edge[] edges;

        public GeoDisplay(int[,] regions, int territoryCount)
        {
            List<Edge> found = new List<Edge>();
            int w = regions.GetLength(0);
            int h = regions.GetLength(1);
            float half = Constants.TILESIZE / 2f;
            for (int x = 0; x < w; x++)
            {
                for (int y = 0; y < h; y++)
                {
                    if (x + 1 < w && regions[x, y] != regions[x + 1, y])
                        found.Add(new Edge { x = x * Constants.TILESIZE + half, y = y * Constants.TILESIZE, horizontal = false, first = regions[x, y], second = regions[x + 1, y] });
                    if (y + 1 < h && regions[x, y] != regions[x, y + 1])
                        found.Add(new Edge { x = x * Constants.TILESIZE, y = y * Constants.TILESIZE + half, horizontal = true, first = regions[x, y], second = regions[x, y + 1] });
                }
            }
            edges = found.ToArray();
        }

        public void Draw()
        {
            Color color = new Color(60, 50, 40, 150);
            for (int i = 0; i < edges.Length; i++)
                DrawEdge(edges[i], color, 1);
        }

        /// <summary>
        /// The hovered territory's borders, brighter and wider.
        /// </summary>
        public void DrawHover(int territory)
        {
            if (territory < 0)
                return;
            Color color = new Color(255, 255, 255, 220);
            for (int i = 0; i < edges.Length; i++)
            {
                if (edges[i].first == territory || edges[i].second == territory)
                    DrawEdge(edges[i], color, 2);
            }
        }

        void DrawEdge(Edge edge, Color color, float widthScale)
        {
            float thickness = BORDERWIDTH * widthScale;
            float length = Constants.TILESIZE;
            if (edge.horizontal)
                Assets.screenManager.drawmanager.DrawPoly(edge.x, edge.y, 1, 0, 0, length, thickness, 0, Sprites.blank, Cardinal.north, color);
            else
                Assets.screenManager.drawmanager.DrawPoly(edge.x, edge.y, 1, 0, 0, thickness, length, 0, Sprites.blank, Cardinal.north, color);
        }
    }
}
