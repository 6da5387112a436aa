/*
 * An action button drawn as a frame, a tinted base and an optional icon, with a hover tooltip that
 * lists its name lines and hotkey. The constructor measures the tooltip once, and SetPosition,
 * SetSprite and SetActive configure the button. Each frame, UpdateBaseInput sets the hover flag
 * and raises Selected on a left click over the button. Draw reads that same flag, so the tooltip
 * reflects the most recent input update.
 */
using System;

using SFML.Graphics;

namespace TalnoNo
{
    public class ActionButton
    {
        private int positionX;
        private int positionY;

        /// <summary>
        /// Tooltip lines: the first is drawn in the UI colour as a title, and later ones are drawn
        /// in white.
        /// </summary>
        private string[] name;

        private SpriteData img;
        public SpriteData image
        {
            get
            {
                return img;
            }
        }

        private bool isHovering;
        private EventHandler<EventArgs> onSelect;

        private bool isActive;
        public bool IsActive
        {
            get
            {
                return isActive;
            }
        }

        // Hovering panel
        int toolboxWidth;
        int toolboxHeight;
        string hotkeyStr;

        /// <summary>
        /// Measures the tooltip box once, with the share018 font at the 0.6 scale that Draw uses.
        /// The width is the widest single line, and the height is measured on all lines joined with
        /// a newline after each one.
        /// </summary>
        public ActionButton(string[] Name, string hotkey)
        {
            name = Name;
            hotkeyStr = hotkey;
            isActive = true;

            string nameString = string.Empty;
            for (int i = 0; i < name.Length; i++)
            {
                nameString += name[i] + "\n";

                int strWidth = (int)Assets.screenManager.drawmanager.GetStringWidth(name[i], Assets.Fonts.share018, 0.6f);
                if (strWidth > toolboxWidth)
                {
                    toolboxWidth = strWidth;
                }
            }
            toolboxHeight = (int)Assets.screenManager.drawmanager.GetStringHeight(nameString, Assets.Fonts.share018, 0.6f);
        }

        public void SetPosition(int x, int y)
        {
            positionX = x;
            positionY = y;
        }

        public void SetSprite(SpriteData spr)
        {
            img = spr;
        }

        public void SetActive(bool active)
        {
            isActive = active;
        }

        public void UpdateBaseInput(InputManager inputManager)
        {
            // The hit box is the frame sprite's rectangle centred on the position, and the bounds
            // are strict, so a pointer exactly on an edge does not count as hovering.
            if (inputManager.MousePos.X > positionX - Sprites.menu.actionButtonFrame.rectangle.Width / 2 && inputManager.MousePos.X < positionX + Sprites.menu.actionButtonFrame.rectangle.Width / 2 &&
                inputManager.MousePos.Y > positionY - Sprites.menu.actionButtonFrame.rectangle.Height / 2 && inputManager.MousePos.Y < positionY + Sprites.menu.actionButtonFrame.rectangle.Height / 2)
            {
                isHovering = true;
            }
            else
            {
                isHovering = false;
            }

            // A click raises Selected only while hovering. IsActive is not consulted here; it only
            // changes the colours in Draw.
            if (inputManager.MouseLeftClick)
            {
                if (isHovering)
                {
                    OnSelectEntry();
                }
            }
        }

        protected internal virtual void OnSelectEntry()
        {
            if (onSelect == null) { return; }
            onSelect.Invoke(this, new EventArgs());
        }

        public void Draw()
        {
            Assets.screenManager.drawmanager.Draw(Sprites.menu.actionButtonFrame, new SFML.Graphics.Vector2(positionX, positionY), SFML.Graphics.Color.White, 0f, 1f);

            // An inactive button draws its base in mid grey instead of the action button colour.
            Color btnColor = isActive ? Constants.ACTIONBUTTONCOLOR : new Color(128, 128, 128);
            Assets.screenManager.drawmanager.Draw(Sprites.menu.actionButton, new SFML.Graphics.Vector2(positionX, positionY), btnColor, 0f, 1f);

            // SHOW HOVERING STATUS IF NECESSARY
            if (isHovering)
            {
                if (name != null)
                {
                    // The box is anchored 14 pixels left of the button and raised by its own
                    // height plus half the bar height plus 20, so a taller tooltip grows upward
                    // instead of covering the button.
                    Vector2 textPos = new Vector2(positionX, positionY);
                    textPos.X -= 14;
                    textPos.Y -= toolboxHeight + Constants.BARHEIGHT / 2 + 20;

                    // The background and border are 10 pixels wider and taller than the text and
                    // start 5 pixels left of it, which leaves a 5-pixel margin around the text.
                    Assets.screenManager.drawmanager.Draw(Sprites.blank, textPos + new Vector2(-5f, 0f), SFML.Graphics.Color.Black,
                        0f, new Vector2(0f, 0f), new Vector2(toolboxWidth + 10, toolboxHeight + 10));
                    Assets.screenManager.drawmanager.DrawBorder((int)textPos.X-5, (int)textPos.Y, toolboxWidth + 10, toolboxHeight + 10, SFML.Graphics.Color.White);

                    if (hotkeyStr != null)
                    {
                        // The hotkey is right-aligned to the end of the widest line, on the first
                        // line's row, in grey.
                        string keyString = string.Format("[{0}]", hotkeyStr);
                        Assets.screenManager.drawmanager.DrawString(Assets.Fonts.share018, keyString, textPos + new Vector2(toolboxWidth, 0f),
                            new Color(128, 128, 128), 0f, TextAlign.RightTop, 0.6f);
                    }

                    for (int i = 0; i < name.Length; i++)
                    {
                        Color col = i > 0 ? Color.White : Constants.UICOLOR;
                        Assets.screenManager.drawmanager.DrawString(Assets.Fonts.share018, name[i], textPos, col,
                            0f, TextAlign.leftTop, 0.6f);
                        // Lines are spaced a fixed 19 pixels apart, not by measured line height.
                        textPos.Y += 19;
                    }
                }
            }

            // The icon is drawn last, on top of the base, in black when active and dark grey when
            // inactive.
            if (img != null)
            {
                Color myColor = isActive ? Color.Black : new Color(64, 64, 64);
                Assets.screenManager.drawmanager.Draw(img, new SFML.Graphics.Vector2(positionX, positionY), myColor, 0f, 1f);
            }
        }

        /// <summary>
        /// OnSelectEntry invokes the handlers added here, passing this button as the sender.
        /// </summary>
        public event EventHandler<EventArgs> Selected
        {
            add { onSelect += value; }
            remove { onSelect -= value; }
        }
    }
}
