/*
 * Keeps a button's box as a centre point plus a width and height, driven from the input manager
 * each frame. UpdateHover must run before UpdateClick in the same frame, since a click is taken
 * only while isHovering is set; UpdateInput calls them in that order. The hover fade value colours
 * the box and text in Draw and fades the tooltip, so a button that is drawn but never updated
 * stays unlit.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// A clickable box around a centre point: hover fades in, a click plays the click sound and
    /// fires the handler.
    /// </summary>
    public class MenuButton
    {
        /// <summary>
        /// Hover fade time, passed to Helpers.Transition as a positive value while hovered and a
        /// negative one when not.
        /// </summary>
        const float HOVERTIME = 0.15f;

        /// <summary>
        /// Centre coordinates, not a corner; Contains and the draw methods subtract half the width
        /// and height.
        /// </summary>
        int positionX;
        int positionY;
        int width;
        int height;
        bool isHovering;
        float hoverTransition;
        string[] tooltip;
        EventHandler<EventArgs> onClick;

        public string name = string.Empty;

        /// <summary>
        /// An inactive button neither hovers nor clicks.
        /// </summary>
        public bool active = true;

        public bool playClickSound = true;

        public MenuButton(int centreX, int centreY, int width, int height, EventHandler<EventArgs> onClick)
        {
            this.positionX = centreX;
            this.positionY = centreY;
            this.width = width;
            this.height = height;
            this.onClick = onClick;
        }

        public int PositionX { get { return positionX; } }
        public int PositionY { get { return positionY; } }
        public int Width { get { return width; } }
        public int Height { get { return height; } }
        public bool IsHovering { get { return isHovering; } }
        public float HoverTransition { get { return hoverTransition; } }

        public void SetPosition(int centreX, int centreY)
        {
            positionX = centreX;
            positionY = centreY;
        }

        public void SetTooltip(string[] lines)
        {
            tooltip = lines;
        }

        public bool Contains(Point p)
        {
            // Half sizes use integer division, so an odd size loses a pixel. With a width of 45,
            // the box reaches 22 either side of the centre, and points on the edge count as
            // inside.
            return Math.Abs(p.X - positionX) <= width / 2 && Math.Abs(p.Y - positionY) <= height / 2;
        }

        public void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            UpdateHover(elapsedTime, inputManager);
            UpdateClick(inputManager);
        }

        public void UpdateHover(float elapsedTime, InputManager inputManager)
        {
            // An inactive button never hovers, which also blocks UpdateClick and lets its
            // highlight fade out.
            isHovering = active && Contains(inputManager.MousePos);
            hoverTransition = Helpers.Transition(elapsedTime, hoverTransition, isHovering ? HOVERTIME : -HOVERTIME);
        }

        public void UpdateClick(InputManager inputManager)
        {
            if (isHovering && inputManager.MouseLeftClick)
            {
                if (playClickSound)
                    Assets.screenManager.audiomanager.PlaySound("click");
                // A null handler still lets the click sound play.
                if (onClick != null)
                    onClick(this, EventArgs.Empty);
            }
        }

        public void Draw(Vector2 offset)
        {
            Draw(offset, 1);
        }

        /// <summary>
        /// The button's box and name, lit while hovered.
        /// </summary>
        public void Draw(Vector2 offset, float transition)
        {
            Vector2 topLeft = new Vector2(positionX - width / 2, positionY - height / 2) + offset;
            // A disabled button ignores hoverTransition and gets a fixed dim box. An active one
            // blends from near-black to grey as the hover fades in.
            Color boxColor = active ? Helpers.Lerp(new Color(0, 0, 0, 140), new Color(60, 60, 60, 200), hoverTransition) : new Color(0, 0, 0, 80);
            Assets.screenManager.drawmanager.DrawRectangle(topLeft.X, topLeft.Y, width, height, Helpers.fadeColor(boxColor, transition));
            Color textColor = active ? Helpers.Lerp(Color.White, Constants.UICOLOR, hoverTransition) : Constants.UI_DISABLEDBUTTONCOLOR;
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din018, name, new Vector2(positionX, positionY) + offset, Helpers.fadeColor(textColor, transition), 0, TextAlign.CenterCenter, 0.6f);
        }

        public void DrawTooltip()
        {
            // Drawn whenever hoverTransition is above zero, including while it fades out after the
            // mouse leaves.
            if (tooltip != null && hoverTransition > 0)
                Assets.screenManager.drawmanager.DrawTooltip(tooltip, Constants.TOOLTIPCOLOR, hoverTransition);
        }

        /// <summary>
        /// The button's hit box outlined.
        /// </summary>
        public void DrawDebug(Color color, Vector2 offset)
        {
            Assets.screenManager.drawmanager.DrawBorder((int)(positionX - width / 2 + offset.X), (int)(positionY - height / 2 + offset.Y), width, height, color);
        }
    }
}
