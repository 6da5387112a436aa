using System;
using System.Collections.Generic;
using System.Text;
using SFML.Graphics;
using Tao.OpenGl;

namespace TalnoNo
{
    /// <summary>
    /// Draws sprites from the sheets, text in the game's fonts, and the panels the screens share.
    /// Angles are in radians; a font's size in pixels is 30 times the scale a caller gives.
    /// </summary>
    public class DrawManager
    {
        const float FONTSCALE = 30f;
        const int TOOLTIPMARGIN = 8;

        RenderWindow app;
        Sprite sprite = new Sprite();
        String2D text = new String2D();

        public DrawManager(RenderWindow app)
        {
            this.app = app;
        }

        /// <summary>
        /// Puts the sprite's frame, colour and blend on the reusable sprite.
        /// </summary>
        Sprite Prepare(SpriteData data, Color color, float rotation, BlendMode blend)
        {
            System.Drawing.Rectangle r = data.rectangle;
            sprite.Image = Assets.GetImage(data.imageSheet);
            sprite.SubRect = new IntRect(r.Left, r.Top, r.Right, r.Bottom);
            sprite.Color = color;
            sprite.Rotation = rotation * 180f / (float)Math.PI;
            sprite.BlendMode = blend;
            return sprite;
        }

        public void Draw(SpriteData data, Vector2 pos, Color color)
        {
            Draw(data, pos, color, 0, 1);
        }

        /// <summary>
        /// Draws the sprite centred on the position.
        /// </summary>
        public void Draw(SpriteData data, Vector2 pos, Color color, float rotation, float scale)
        {
            Draw(data, pos, color, rotation, scale, BlendMode.Alpha);
        }

        public void Draw(SpriteData data, Vector2 pos, Color color, float rotation, float scale, BlendMode blend)
        {
            Sprite s = Prepare(data, color, rotation, blend);
            s.Center = new Vector2(data.rectangle.Width / 2f, data.rectangle.Height / 2f);
            s.Scale = new Vector2(scale, scale);
            s.Position = pos;
            app.Draw(s);
        }

        /// <summary>
        /// Stretches the sprite to the size in pixels; origin is the point of the unstretched
        /// sprite that lies on the position.
        /// </summary>
        public void Draw(SpriteData data, Vector2 pos, Color color, float rotation, Vector2 origin, Vector2 size)
        {
            Draw(data, pos, color, rotation, origin, size, BlendMode.Alpha);
        }

        public void Draw(SpriteData data, Vector2 pos, Color color, float rotation, Vector2 origin, Vector2 size, BlendMode blend)
        {
            Sprite s = Prepare(data, color, rotation, blend);
            s.Center = origin;
            s.Scale = new Vector2(size.X / data.rectangle.Width, size.Y / data.rectangle.Height);
            s.Position = pos;
            app.Draw(s);
        }

        /// <summary>
        /// Draws the sprite with the corner or edge named by the alignment on the position, moved
        /// by the offset.
        /// </summary>
        public void Draw(SpriteData data, Vector2 pos, Color color, float rotation, float scale, TextAlign align, Vector2 offset)
        {
            Sprite s = Prepare(data, color, rotation, BlendMode.Alpha);
            s.Center = AlignOrigin(align, data.rectangle.Width, data.rectangle.Height) - offset;
            s.Scale = new Vector2(scale, scale);
            s.Position = pos;
            app.Draw(s);
        }

        static Vector2 AlignOrigin(TextAlign align, float width, float height)
        {
            switch (align)
            {
                case TextAlign.leftTop: return new Vector2(0, 0);
                case TextAlign.leftCenter: return new Vector2(0, height / 2);
                case TextAlign.leftBottom: return new Vector2(0, height);
                case TextAlign.CenterTop: return new Vector2(width / 2, 0);
                case TextAlign.CenterBottom: return new Vector2(width / 2, height);
                case TextAlign.RightTop: return new Vector2(width, 0);
                case TextAlign.RightCenter: return new Vector2(width, height / 2);
                default: return new Vector2(width / 2, height / 2);
            }
        }

        /// <summary>
        /// Puts the string, font and size on the reusable text.
        /// </summary>
        String2D PrepareText(Assets.Fonts font, string s, float scale)
        {
            text.Font = Assets.GetFont(font);
            text.Size = Math.Max(1, (float)Math.Round(FONTSCALE * scale));
            text.Text = s ?? string.Empty;
            text.Rotation = 0;
            text.Scale = new Vector2(1, 1);
            text.Center = new Vector2(0, 0);
            text.Position = new Vector2(0, 0);
            return text;
        }

        public void DrawString(Assets.Fonts font, string s, Vector2 pos, Color color, float rotation, TextAlign align, float scale)
        {
            DrawString(font, s, pos, color, rotation, align, scale, new Vector2(0, 0));
        }

        public void DrawString(Assets.Fonts font, string s, Vector2 pos, Color color, float rotation, TextAlign align, float scale, Vector2 offset)
        {
            String2D t = PrepareText(font, s, scale);
            FloatRect bounds = t.GetRect();
            // Lines are measured from the text's own origin, so the block's height is its line
            // count times the line height rather than the glyphs' ink.
            float height = Math.Max(bounds.Bottom, t.Size);
            t.Center = AlignOrigin(align, bounds.Right, height) - offset;
            t.Rotation = rotation * 180f / (float)Math.PI;
            t.Position = new Vector2((float)Math.Round(pos.X), (float)Math.Round(pos.Y));
            t.Color = color;
            app.Draw(t);
        }

        /// <summary>
        /// The text with a one-pixel outline in the second colour.
        /// </summary>
        public void DrawStringOutline(Assets.Fonts font, string s, Vector2 pos, Color color, Color outline, float rotation, TextAlign align, float scale)
        {
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (x != 0 || y != 0)
                        DrawString(font, s, pos + new Vector2(x, y), outline, rotation, align, scale);
                }
            }
            DrawString(font, s, pos, color, rotation, align, scale);
        }

        public float GetStringWidth(string s, Assets.Fonts font, float scale)
        {
            return PrepareText(font, s, scale).GetRect().Right;
        }

        public float GetStringHeight(string s, Assets.Fonts font, float scale)
        {
            String2D t = PrepareText(font, s, scale);
            return Math.Max(t.GetRect().Bottom, t.Size);
        }

        /// <summary>
        /// Breaks the text into lines no wider than the width, at spaces; existing line breaks
        /// stay.
        /// </summary>
        public string StringWrap(string s, int width, Assets.Fonts font, float scale)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            StringBuilder result = new StringBuilder();
            foreach (string paragraph in s.Split('\n'))
            {
                string line = string.Empty;
                foreach (string word in paragraph.Split(' '))
                {
                    string candidate = line.Length == 0 ? word : line + " " + word;
                    if (line.Length > 0 && GetStringWidth(candidate, font, scale) > width)
                    {
                        result.Append(line).Append('\n');
                        line = word;
                    }
                    else
                    {
                        line = candidate;
                    }
                }
                result.Append(line).Append('\n');
            }
            return result.ToString().TrimEnd('\n');
        }

        /// <summary>
        /// Covers the whole screen with the colour.
        /// </summary>
        public void DrawFade(Color color)
        {
            DrawRectangle(0, 0, Constants.optionsData.VideoWidth, Constants.optionsData.VideoHeight, color);
        }

        public void DrawRectangle(float x, float y, float width, float height, Color color)
        {
            Draw(Sprites.blank, new Vector2(x, y), color, 0, new Vector2(0, 0), new Vector2(width, height));
        }

        /// <summary>
        /// A sheet of paper: the colour with a darker edge and a soft shadow.
        /// </summary>
        public void DrawPaper(float x, float y, float width, float height, Color color)
        {
            DrawRectangle(x + 4, y + 6, width, height, new Color(0, 0, 0, (byte)(color.A / 3)));
            DrawRectangle(x, y, width, height, Helpers.Lerp(color, new Color(0, 0, 0, color.A), 0.25f));
            DrawRectangle(x + 2, y + 2, width - 4, height - 4, color);
        }

        /// <summary>
        /// A one-pixel frame.
        /// </summary>
        public void DrawBorder(int x, int y, int width, int height, Color color)
        {
            DrawRectangle(x, y, width, 1, color);
            DrawRectangle(x, y + height - 1, width, 1, color);
            DrawRectangle(x, y, 1, height, color);
            DrawRectangle(x + width - 1, y, 1, height, color);
        }

        /// <summary>
        /// A line of help along the bottom of the screen.
        /// </summary>
        public void DrawHelpline(string s)
        {
            DrawHelpline(s, 1);
        }

        public void DrawHelpline(string s, float transition)
        {
            Vector2 pos = new Vector2(Constants.optionsData.VideoWidth / 2, Constants.optionsData.VideoHeight - 110);
            DrawStringOutline(Assets.Fonts.share018, s, pos, Helpers.fadeColor(Color.White, transition), Helpers.fadeColor(Color.Black, transition), 0, TextAlign.CenterCenter, 0.7f);
        }

        /// <summary>
        /// A tooltip box beside the mouse.
        /// </summary>
        public void DrawTooltip(string[] lines)
        {
            DrawTooltip(lines, Constants.TOOLTIPCOLOR, 1);
        }

        public void DrawTooltip(string[] lines, Color color, float transition)
        {
            Point mouse = Assets.screenManager.inputmanager.MousePos;
            DrawTooltip(mouse.X + 20, mouse.Y + 20, lines, null, color, transition);
        }

        /// <summary>
        /// A tooltip box with its corner at the position, kept on screen; the first line is the
        /// title, and icons, where given, stand before the lines.
        /// </summary>
        public void DrawTooltip(float x, float y, string[] lines, SpriteData[] icons, Color color, float transition)
        {
            if (lines == null || lines.Length == 0 || transition <= 0)
                return;
            float width = 0;
            float lineHeight = GetStringHeight("Ag", Assets.Fonts.share018, 0.6f);
            foreach (string line in lines)
                width = Math.Max(width, GetStringWidth(line, Assets.Fonts.share018, 0.6f));
            float iconWidth = icons != null ? 24 : 0;
            float boxWidth = width + iconWidth + TOOLTIPMARGIN * 2;
            float boxHeight = lineHeight * lines.Length + TOOLTIPMARGIN * 2;
            x = Math.Min(x, Constants.optionsData.VideoWidth - boxWidth);
            y = Math.Min(y, Constants.optionsData.VideoHeight - boxHeight);

            DrawRectangle(x, y, boxWidth, boxHeight, Helpers.fadeColor(color, transition * 0.9f));
            Vector2 pos = new Vector2(x + TOOLTIPMARGIN + iconWidth, y + TOOLTIPMARGIN);
            for (int i = 0; i < lines.Length; i++)
            {
                if (icons != null && i < icons.Length && icons[i] != null)
                    Draw(icons[i], new Vector2(x + TOOLTIPMARGIN + 8, pos.Y + lineHeight / 2), Helpers.fadeColor(Color.White, transition), 0, 0.5f);
                DrawString(Assets.Fonts.share018, lines[i], pos, Helpers.fadeColor(i == 0 ? Color.Yellow : Color.White, transition), 0, TextAlign.leftTop, 0.6f);
                pos.Y += lineHeight;
            }
        }

        /// <summary>
        /// Draws a sprite of the caller's own, such as a comic page, turned and scaled about the
        /// centre; the offset is where the sprite's top-left corner lies from the centre, in the
        /// sprite's unscaled pixels.
        /// </summary>
        public void DrawRaw(Sprite raw, Vector2 centre, Color color, float rotation, float scale, Vector2 offset)
        {
            raw.Center = new Vector2(-offset.X, -offset.Y);
            raw.Rotation = rotation * 180f / (float)Math.PI;
            raw.Scale = new Vector2(scale, scale);
            raw.Color = color;
            raw.Position = centre;
            app.Draw(raw);
        }

        /// <summary>
        /// A photo with its top-left corner at the position: the picture in a white border with a
        /// soft shadow.
        /// </summary>
        public void DrawPhoto(Vector2 pos, SpriteData photo)
        {
            const int BORDER = 8;
            float width = photo.rectangle.Width + BORDER * 2;
            float height = photo.rectangle.Height + BORDER * 2;
            DrawRectangle(pos.X + 4, pos.Y + 4, width, height, new Color(0, 0, 0, 64));
            DrawRectangle(pos.X, pos.Y, width, height, Color.White);
            Draw(photo, new Vector2(pos.X + BORDER, pos.Y + BORDER), Color.White, 0, 1, TextAlign.leftTop, new Vector2(0, 0));
        }

        #region City forms

        /// <summary>
        /// Sets up GL to draw in world pixels through the view of Helpers.cameraPosition and
        /// cameraZoom, so a world point lands where Helpers.GetCoordsFromWorld puts it. z is
        /// height above the ground and only orders the drawing.
        /// </summary>
        public void Start3D()
        {
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            Gl.glOrtho(0, Constants.optionsData.VideoWidth, Constants.optionsData.VideoHeight, 0, -10000, 10000);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            Vector2 centre = Helpers.GetScreenCenter();
            Gl.glTranslatef(centre.X, centre.Y, 0);
            Gl.glScalef(Helpers.cameraZoom, Helpers.cameraZoom, 1);
            Gl.glTranslatef(-Helpers.cameraPosition.X, -Helpers.cameraPosition.Y, 0);
            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glDisable(Gl.GL_CULL_FACE);
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);
        }

        /// <summary>
        /// Back to the 2D drawing; the next sprite resets SFML's own GL state.
        /// </summary>
        public void Start2D()
        {
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
        }

        static void Vertex(float x, float y, float z)
        {
            Gl.glVertex3f(x, y, z);
        }

        static void GlColor(Color c)
        {
            Gl.glColor4ub(c.R, c.G, c.B, c.A);
        }

        /// <summary>
        /// A quad of w by h world pixels turned by angle and by the cardinal about (x, y); the
        /// offset is its origin, so before turning its centre lies at (x - offX, y - offY). The
        /// sheets are blank, so only the colour shows.
        /// </summary>
        public void DrawPoly(float x, float y, float z, float offX, float offY, int w, int h, float angle, SpriteData sprite, Cardinal dir, Color color)
        {
            float a = angle + CardinalAngle(dir);
            float cos = (float)Math.Cos(a), sin = (float)Math.Sin(a);
            float hw = w / 2f, hh = h / 2f;
            Gl.glBegin(Gl.GL_QUADS);
            GlColor(color);
            float[] xs = { -hw - offX, hw - offX, hw - offX, -hw - offX };
            float[] ys = { -hh - offY, -hh - offY, hh - offY, hh - offY };
            for (int i = 0; i < 4; i++)
                Vertex(x + xs[i] * cos - ys[i] * sin, y + xs[i] * sin + ys[i] * cos, z);
            Gl.glEnd();
        }

        static float CardinalAngle(Cardinal dir)
        {
            switch (dir)
            {
                case Cardinal.east: return (float)Math.PI / 2;
                case Cardinal.south: return (float)Math.PI;
                case Cardinal.west: return -(float)Math.PI / 2;
                default: return 0f;
            }
        }

        /// <summary>
        /// One tile of the city, centred on (x, y) * TILESIZE.
        /// </summary>
        public void DrawTile(int x, int y, int z, SpriteData sprite, Cardinal dir, Color color)
        {
            int t = Constants.TILESIZE;
            DrawPoly(x * t, y * t, z, 0, 0, t, t, 0f, sprite, dir, color);
        }

        /// <summary>
        /// A translucent overlay on a tile, above the ground.
        /// </summary>
        public void DrawTileOverlay(Point tile, SpriteData sprite, Cardinal dir, Color color)
        {
            int t = Constants.TILESIZE;
            DrawPoly(tile.X * t, tile.Y * t, 3, 0, 0, t, t, 0f, sprite, dir, color);
        }

        /// <summary>
        /// The ground under the whole city: w by h tiles.
        /// </summary>
        public void DrawTable(int w, int h, int z, SpriteData top, SpriteData side)
        {
            int t = Constants.TILESIZE;
            DrawPoly((w - 1) * t / 2f, (h - 1) * t / 2f, z, 0, 0, w * t + t, h * t + t, 0f, top, Cardinal.north, new Color(35, 40, 30));
        }

        /// <summary>
        /// A floor far beyond the city in the colour.
        /// </summary>
        public void DrawFloor(Color color, int z)
        {
            DrawPoly(Helpers.cameraPosition.X, Helpers.cameraPosition.Y, z, 0, 0, 100000, 100000, 0f, Sprites.blank, Cardinal.north, color);
        }

        /// <summary>
        /// A person's square body; emits the quad's vertices inside the caller's GL_QUADS.
        /// </summary>
        public void DrawPerson(int width, float x, float y, byte r, byte g, byte b)
        {
            DrawPerson(width, x, y, 2f, r, g, b, 255);
        }

        public void DrawPerson(int width, float x, float y, float z, byte r, byte g, byte b, byte a)
        {
            float hw = width / 2f;
            Gl.glColor4ub(r, g, b, a);
            Vertex(x - hw, y - hw, z);
            Vertex(x + hw, y - hw, z);
            Vertex(x + hw, y + hw, z);
            Vertex(x - hw, y + hw, z);
        }

        /// <summary>
        /// A person standing at height z (a roof), drawn as a quad of its own.
        /// </summary>
        public void DrawPerson(int width, float x, float y, float z, int height, byte r, byte g, byte b)
        {
            Gl.glBegin(Gl.GL_QUADS);
            DrawPerson(width, x, y, z + height / 2f, r, g, b, 255);
            Gl.glEnd();
        }

        /// <summary>
        /// A line in world pixels; emits its two vertices inside the caller's GL_LINES.
        /// </summary>
        public void DrawLine(float x1, float y1, float x2, float y2, Color color1, Color color2)
        {
            GlColor(color1);
            Vertex(x1, y1, 4);
            GlColor(color2);
            Vertex(x2, y2, 4);
        }

        /// <summary>
        /// A ring of sprites around the position, filled to the share given (0..1).
        /// </summary>
        public void DrawRing(Vector2 pos, Color color, float fill, float radius, float dotScale, float alpha)
        {
            int dots = 16;
            for (int i = 0; i < dots * Helpers.Clamp(fill); i++)
            {
                float angle = i * 6.283f / dots - 1.57f;
                Draw(Sprites.menu.circle24, pos + Helpers.GetAngledVector(radius, angle), Helpers.fadeColor(color, alpha), 0f, dotScale);
            }
        }

        #endregion
    }
}
