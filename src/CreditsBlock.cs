using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// A block of centred credit lines 20 pixels apart. With a title the first line is opaque and
    /// the rest at half alpha; a link block draws its last line blue, orange while the mouse is
    /// over the block, and a click there opens the address in the browser.
    /// </summary>
    public class CreditsBlock
    {
        const int LINEHEIGHT = 20;
        const int HALFWIDTH = 200;

        string[] lines;
        Vector2 position;
        bool hasTitle;
        bool isLink;
        string url;

        /// <summary>
        /// True while the block is a link and the mouse is over it.
        /// </summary>
        public bool isHovering;

        public CreditsBlock(string[] lines, Vector2 position)
            : this(lines, position, true, false, null)
        {
        }

        public CreditsBlock(string[] lines, Vector2 position, bool hasTitle, bool isLink, string url)
        {
            this.lines = lines;
            this.position = position;
            this.hasTitle = hasTitle;
            this.isLink = isLink;
            this.url = url;
        }

        /// <summary>
        /// The hit box runs 200 pixels either side of the centre and one line height per line down
        /// from the position.
        /// </summary>
        public void UpdateInput()
        {
            InputManager input = Assets.screenManager.inputmanager;
            Point mouse = input.MousePos;
            isHovering = isLink &&
                mouse.Y > position.Y && mouse.Y < position.Y + lines.Length * LINEHEIGHT &&
                mouse.X > position.X - HALFWIDTH && mouse.X < position.X + HALFWIDTH;

            if (isHovering && input.MouseLeftClick)
            {
                Assets.screenManager.audiomanager.PlaySound("click");
                Helpers.OpenBrowser(url);
            }
        }

        public void Draw(Vector2 offset)
        {
            Vector2 pos = position + offset;
            for (int i = 0; i < lines.Length; i++)
            {
                Color color = new Color(0, 0, 0, 128);
                if (hasTitle && i <= 0)
                    color = new Color(0, 0, 0, 255);

                if (isLink && i >= lines.Length - 1)
                    color = isHovering ? new Color(255, 130, 0) : new Color(0, 135, 255);

                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din018, lines[i], pos, color, 0f, TextAlign.CenterCenter, 0.6f);
                pos.Y += LINEHEIGHT;
            }
        }
    }
}
