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

    

        #region World map and 3D forms
        const float NEARPLANE = 10f;
        const float FARPLANE = 20000f;
        const float FRUSTUMRIGHT = 1.0f;

        /// <summary>
        /// The projection and camera matrices of the last 3D scene, read by
        /// Helpers.GetCoordsFromWorld and GetWorldFromMouse.
        /// </summary>
        public static float[] lastProjection = Identity();
        public static float[] lastModelview = Identity();

        static float[] Identity()
        {
            return new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
        }

        /// <summary>
        /// A perspective view looking down the -z axis with y growing down the screen, and an
        /// identity camera the caller then moves. Flat colours: the sheets are not bound.
        /// </summary>
        public void Start3D()
        {
            int w = Constants.optionsData.VideoWidth;
            int h = Constants.optionsData.VideoHeight;
            float aspect = (float)h / w;
            Tao.OpenGl.Gl.glViewport(0, 0, w, h);
            Tao.OpenGl.Gl.glMatrixMode(Tao.OpenGl.Gl.GL_PROJECTION);
            Tao.OpenGl.Gl.glLoadIdentity();
            Tao.OpenGl.Gl.glFrustum(-NEARPLANE * FRUSTUMRIGHT, NEARPLANE * FRUSTUMRIGHT, NEARPLANE * FRUSTUMRIGHT * aspect, -NEARPLANE * FRUSTUMRIGHT * aspect, NEARPLANE, FARPLANE);
            Tao.OpenGl.Gl.glMatrixMode(Tao.OpenGl.Gl.GL_MODELVIEW);
            Tao.OpenGl.Gl.glLoadIdentity();
            Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_TEXTURE_2D);
            Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_DEPTH_TEST);
            Tao.OpenGl.Gl.glDisable(Tao.OpenGl.Gl.GL_CULL_FACE);
            Tao.OpenGl.Gl.glEnable(Tao.OpenGl.Gl.GL_BLEND);
            Tao.OpenGl.Gl.glBlendFunc(Tao.OpenGl.Gl.GL_SRC_ALPHA, Tao.OpenGl.Gl.GL_ONE_MINUS_SRC_ALPHA);
        }

        /// <summary>
        /// Keeps the 3D scene's matrices for the screen-coordinate helpers and hands the window
        /// back to 2D drawing (SFML resets its own states on its next draw).
        /// </summary>
        public void Start2D()
        {
            float[] projection = new float[16];
            float[] modelview = new float[16];
            Tao.OpenGl.Gl.glGetFloatv(Tao.OpenGl.Gl.GL_PROJECTION_MATRIX, projection);
            Tao.OpenGl.Gl.glGetFloatv(Tao.OpenGl.Gl.GL_MODELVIEW_MATRIX, modelview);
            lastProjection = projection;
            lastModelview = modelview;
            Tao.OpenGl.Gl.glDepthMask(true);
            Tao.OpenGl.Gl.glLineWidth(1);
        }

        static void Vertex(float x, float y, float z, Color color)
        {
            Tao.OpenGl.Gl.glColor4ub(color.R, color.G, color.B, color.A);
            Tao.OpenGl.Gl.glVertex3f(x, y, z);
        }

        /// <summary>
        /// A quad of width by height world pixels at height z, turned by the angle (radians) and
        /// the facing about (x, y); the offset is its origin, so before turning its centre lies at
        /// (x - offsetX, y - offsetY). Emitted inside the caller's GL_QUADS.
        /// </summary>
        public void DrawPoly(float x, float y, float z, float offsetX, float offsetY, float width, float height, float angle, SpriteData image, Cardinal facing, Color color)
        {
            float turn = angle + CardinalTurn(facing);
            float cos = (float)Math.Cos(turn);
            float sin = (float)Math.Sin(turn);
            float[] cornersX = { -width / 2 - offsetX, width / 2 - offsetX, width / 2 - offsetX, -width / 2 - offsetX };
            float[] cornersY = { -height / 2 - offsetY, -height / 2 - offsetY, height / 2 - offsetY, height / 2 - offsetY };
            for (int i = 0; i < 4; i++)
                Vertex(x + cornersX[i] * cos - cornersY[i] * sin, y + cornersX[i] * sin + cornersY[i] * cos, z, color);
        }

        /// <summary>
        /// Quarter turns from north, clockwise.
        /// </summary>
        static float CardinalTurn(Cardinal facing)
        {
            switch (facing)
            {
                case Cardinal.east: return (float)Math.PI / 2;
                case Cardinal.south: return (float)Math.PI;
                case Cardinal.west: return 3 * (float)Math.PI / 2;
                default: return 0f;
            }
        }

        /// <summary>
        /// One map tile centred on (x, y), emitted inside the caller's GL_QUADS.
        /// </summary>
        public void DrawTile(int x, int y, int z, SpriteData image, Cardinal facing, Color color)
        {
            DrawPoly(x, y, z, 0, 0, Constants.TILESIZE, Constants.TILESIZE, 0, image, facing, color);
        }

        /// <summary>
        /// The ground far around the table, emitted inside the caller's GL_QUADS.
        /// </summary>
        public void DrawFloor(Color color, int z)
        {
            float extent = FARPLANE;
            Vertex(-extent, -extent, -z * 40, color);
            Vertex(extent, -extent, -z * 40, color);
            Vertex(extent, extent, -z * 40, color);
            Vertex(-extent, extent, -z * 40, color);
        }

        /// <summary>
        /// The wooden table under a width x height tile map with a border in pixels, emitted inside
        /// the caller's GL_QUADS.
        /// </summary>
        public void DrawTable(int width, int height, int border, SpriteData wood, SpriteData corner)
        {
            float half = Constants.TILESIZE / 2f;
            float left = -half - border;
            float top = -half - border;
            float right = width * Constants.TILESIZE - half + border;
            float bottom = height * Constants.TILESIZE - half + border;
            Color woodColor = new Color(120, 80, 45);
            Vertex(left, top, -1, woodColor);
            Vertex(right, top, -1, woodColor);
            Vertex(right, bottom, -1, woodColor);
            Vertex(left, bottom, -1, woodColor);
        }

        /// <summary>
        /// A line in the world, emitted inside the caller's GL_LINES.
        /// </summary>
        public void DrawLine(float x1, float y1, float z1, float x2, float y2, float z2, Color color1, Color color2)
        {
            Vertex(x1, y1, z1, color1);
            Vertex(x2, y2, z2, color2);
        }

        /// <summary>
        /// A circle of line segments at height z, emitted inside the caller's GL_LINES.
        /// </summary>
        public void DrawLineCircle(float x, float y, float z, float radius, float segments, Color color)
        {
            int count = Math.Max(3, (int)segments);
            for (int i = 0; i < count; i++)
            {
                double a1 = Math.PI * 2 * i / count;
                double a2 = Math.PI * 2 * (i + 1) / count;
                Vertex(x + radius * (float)Math.Cos(a1), y + radius * (float)Math.Sin(a1), z, color);
                Vertex(x + radius * (float)Math.Cos(a2), y + radius * (float)Math.Sin(a2), z, color);
            }
        }

        /// <summary>
        /// A dashed line with dashes dashLength long and gaps between them, emitted inside the
        /// caller's GL_LINES.
        /// </summary>
        public void DrawDottedLine(float x1, float y1, float z1, float x2, float y2, float z2, float dashLength, float gaps, Color color)
        {
            float dx = x2 - x1, dy = y2 - y1, dz = z2 - z1;
            float length = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
            if (length <= 0 || dashLength <= 0)
                return;
            float step = length / Math.Max(1, (int)(length / dashLength));
            for (float d = 0; d < length; d += step)
            {
                float t1 = d / length;
                float t2 = Math.Min(1, (d + step * 0.5f) / length);
                Vertex(x1 + dx * t1, y1 + dy * t1, z1 + dz * t1, color);
                Vertex(x1 + dx * t2, y1 + dy * t2, z1 + dz * t2, color);
            }
        }
        #endregion

        #region World map panels
        public void DrawSupplies(int amount)
        {
            DrawSupplies(amount, 1);
        }

        /// <summary>
        /// The supplies counter, faded by the transition.
        /// </summary>
        public void DrawSupplies(int amount, float transition)
        {
            Vector2 pos = new Vector2(20, 20);
            Draw(Sprites.geoscape.supplyIcon, pos + new Vector2(12, 12), Helpers.fadeColor(Constants.SUPPLYCOLOR, transition), 0, 0.8f);
            DrawStringOutline(Assets.Fonts.accid036, amount.ToString(), pos + new Vector2(30, 12), Helpers.fadeColor(Color.White, transition), Helpers.fadeColor(Color.Black, transition), 0, TextAlign.leftCenter, 1.0f);
        }

        public void DrawScientistIcon(Vector2 pos)
        {
            Draw(Sprites.civilianIconFull, pos, new Color(120, 200, 255), 0, 0.8f);
        }

        /// <summary>
        /// The scientist count in the top corner of the world map.
        /// </summary>
        public void DrawScientists(int amount)
        {
            Vector2 pos = new Vector2(Constants.optionsData.VideoWidth - 120, 24);
            DrawScientistIcon(pos);
            DrawStringOutline(Assets.Fonts.accid036, amount.ToString(), pos + new Vector2(20, 0), Color.White, Color.Black, 0, TextAlign.leftCenter, 1.0f);
        }

        public void DrawRing(Vector2 pos, float scale, Color color)
        {
            Draw(Sprites.menu.hollowCircle40, pos, color, 0, scale);
        }

        /// <summary>
        /// A pulsing ring on a territory that can be chosen.
        /// </summary>
        public void DrawAvailableTerritory(Vector2 pos, float alpha, Color color)
        {
            DrawRing(pos, 0.8f + Helpers.Pulse(0.1f, 3), Helpers.fadeColor(color, 0.4f + 0.6f * alpha));
        }

        /// <summary>
        /// A struck-through ring where the cursor cannot go.
        /// </summary>
        public void DrawNegativeSign(Vector2 pos, float alpha)
        {
            Color red = Helpers.fadeColor(new Color(200, 0, 0), alpha);
            DrawRing(pos, 0.6f, red);
            Draw(Sprites.blank, pos, red, (float)Math.PI / 4, new Vector2(Sprites.blank.rectangle.Width / 2f, Sprites.blank.rectangle.Height / 2f), new Vector2(24, 4));
        }

        /// <summary>
        /// Darkens the screen's edges.
        /// </summary>
        public void DrawVignette()
        {
            int w = Constants.optionsData.VideoWidth;
            int h = Constants.optionsData.VideoHeight;
            Color shade = new Color(0, 0, 0, 40);
            DrawRectangle(0, 0, w, 24, shade);
            DrawRectangle(0, h - 24, w, 24, shade);
            DrawRectangle(0, 24, 24, h - 48, shade);
            DrawRectangle(w - 24, 24, 24, h - 48, shade);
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
        /// A person standing on the ground: a box of the person's height; emits the quads'
        /// vertices inside the caller's GL_QUADS.
        /// </summary>
        public void DrawPerson(int width, float x, float y, byte r, byte g, byte b)
        {
            DrawPerson(width, x, y, 0, Constants.PERSONHEIGHT, r, g, b);
        }

        /// <summary>
        /// A person's box standing at height z (a rooftop): the top in the colour, the sides darker.
        /// </summary>
        public void DrawPerson(int width, float x, float y, float z, int height, byte r, byte g, byte b)
        {
            float hw = width / 2f;
            float top = z + height;
            Color color = new Color(r, g, b);
            Color side = new Color((byte)(r * 0.7f), (byte)(g * 0.7f), (byte)(b * 0.7f));
            float[] xs = { x - hw, x + hw, x + hw, x - hw };
            float[] ys = { y - hw, y - hw, y + hw, y + hw };
            for (int i = 0; i < 4; i++)
            {
                int j = (i + 1) % 4;
                Vertex(xs[i], ys[i], z, side);
                Vertex(xs[j], ys[j], z, side);
                Vertex(xs[j], ys[j], top, side);
                Vertex(xs[i], ys[i], top, side);
            }
            for (int i = 0; i < 4; i++)
                Vertex(xs[i], ys[i], top, color);
        }

        /// <summary>
        /// A line in world pixels; emits its two vertices inside the caller's GL_LINES.
        /// </summary>
        public void DrawLine(float x1, float y1, float x2, float y2, Color color1, Color color2)
        {
            Vertex(x1, y1, 4, color1);
            Vertex(x2, y2, 4, color2);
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

        /// <summary>
        /// A line to sign on, its top-left at the position, with no signature yet.
        /// </summary>
        public void DrawSignatureLine(Vector2 pos, bool hover, float transition)
        {
            DrawSignatureLine(pos, hover, 0, transition, null);
        }

        /// <summary>
        /// A line to sign on, lit while hovered; the signature (the profile's name when none is
        /// given) is written out as signatureTransition runs to 1.
        /// </summary>
        public void DrawSignatureLine(Vector2 pos, bool hover, float signatureTransition, float transition, string signature)
        {
            const int WIDTH = 250;
            Color ink = Helpers.fadeColor(hover ? Constants.DONECOLORHOVER : Color.Black, transition);
            DrawRectangle(pos.X, pos.Y + 50, WIDTH, 2, ink);
            DrawString(Assets.Fonts.din018, "X", pos + new Vector2(4, 48), ink, 0, TextAlign.leftBottom, 0.8f);
            DrawString(Assets.Fonts.share018, "Signature", pos + new Vector2(0, 54), Helpers.fadeColor(Color.Black, transition * 0.6f), 0, TextAlign.leftTop, 0.5f);
            if (signatureTransition <= 0)
                return;
            if (signature == null)
                signature = Constants.profileData != null ? Constants.profileData.name : string.Empty;
            if (string.IsNullOrEmpty(signature))
                return;
            int shown = (int)Math.Ceiling(signature.Length * Helpers.Clamp(signatureTransition));
            DrawString(Assets.Fonts.dustismoi036, signature.Substring(0, shown), pos + new Vector2(30, 46), Helpers.fadeColor(new Color(20, 40, 120), transition), -0.05f, TextAlign.leftBottom, 1.1f);
        }
        #endregion

        #region Mission results
        const int NUMBERBOXWIDTH = 84;
        const int NUMBERBOXHEIGHT = 32;

        /// <summary>
        /// A box of NUMBERBOXWIDTH by NUMBERBOXHEIGHT centred on the position, holding a value in
        /// the colour; it fades in with the transition.
        /// </summary>
        public void DrawGenericNumberBox(Vector2 pos, string text, float transition, Color color)
        {
            DrawNumberBox(pos, text, transition, color, null, color);
        }

        /// <summary>
        /// A rescue count beside a civilian; the number runs up as the transition goes to 1.
        /// </summary>
        public void DrawCivilianRescueBox(Vector2 pos, int value, float transition)
        {
            DrawNumberBox(pos, ((int)(value * Helpers.Clamp(transition))).ToString(), transition, Constants.UICOLOR, Sprites.civilianIconFull, Constants.GEOHUMANCOLOR);
        }

        /// <summary>
        /// A rescue count beside a scientist.
        /// </summary>
        public void DrawScientistRescueBox(Vector2 pos, int value, float transition)
        {
            Color scientist = Helpers.Lerp(Constants.RESEARCHCOLOR, Color.White, 0.2f);
            DrawNumberBox(pos, ((int)(value * Helpers.Clamp(transition))).ToString(), transition, scientist, Sprites.civilianIconFull, scientist);
        }

        void DrawNumberBox(Vector2 pos, string text, float transition, Color color, SpriteData icon, Color iconColor)
        {
            float x = pos.X - NUMBERBOXWIDTH / 2;
            float y = pos.Y - NUMBERBOXHEIGHT / 2;
            DrawRectangle(x, y, NUMBERBOXWIDTH, NUMBERBOXHEIGHT, Helpers.fadeColor(new Color(0, 0, 0, 200), transition));
            DrawBorder((int)x, (int)y, NUMBERBOXWIDTH, NUMBERBOXHEIGHT, Helpers.fadeColor(color, transition));
            Vector2 textPos = pos;
            if (icon != null)
            {
                Draw(icon, new Vector2(x + 14, pos.Y), Helpers.fadeColor(iconColor, transition), 0, 1);
                textPos.X += 10;
            }
            DrawString(Assets.Fonts.din018, text, textPos, Helpers.fadeColor(color, transition), 0, TextAlign.CenterCenter, 0.7f);
        }

        /// <summary>
        /// The medal's colour: gold, silver, bronze, or grey for none.
        /// </summary>
        public static Color GetMedalColor(Medal medal)
        {
            switch (medal)
            {
                case Medal.Gold: return new Color(255, 200, 40);
                case Medal.Silver: return new Color(200, 205, 215);
                case Medal.Bronze: return new Color(205, 127, 50);
                default: return new Color(96, 96, 96);
            }
        }

        /// <summary>
        /// A medal centred on the position with its name beside it.
        /// </summary>
        public void DrawMedal(Medal medal, Vector2 pos)
        {
            Color color = GetMedalColor(medal);
            Draw(Sprites.menu.circle40, pos + new Vector2(2, 2), new Color(0, 0, 0, 128), 0, 1);
            Draw(Sprites.menu.circle40, pos, color, 0, 1);
            Draw(Sprites.menu.circle24, pos, Helpers.Lerp(color, Color.White, 0.4f), 0, 1);
            string label = medal == Medal.NoMedal ? "NONE" : medal.ToString().ToUpper();
            DrawString(Assets.Fonts.din018, label, pos + new Vector2(23, -2), Helpers.Lerp(color, Color.Black, 0.5f), 0, TextAlign.leftCenter, 0.5f);
        }

        #endregion
    }
}
