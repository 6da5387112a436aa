/*
 * Shows one word-wrapped tip from Constants.TIPS inside a bordered black box, with previous and
 * next buttons that cycle through the tips. Activate places the box and buttons, wraps every tip
 * to the box width and picks a random starting tip. If TIPS is null or empty it leaves the system
 * inactive, and then UpdateInput and Draw do nothing. Draw slides the box and its buttons in from
 * the east or south according to the transition value it receives.
 */
namespace TalnoNo
{
    using System;
    using SFML.Graphics;

    /// <summary>
    /// Tip system for the smasher.
    /// </summary>
    public class TipSystem
    {
        /// <summary>
        /// Side length of each square arrow button, and the margin kept free for them when wrapping
        /// tip text.
        /// </summary>
        private const int BUTTONWIDTH = 20;

        private int width;

        private int height;

        private int posX;

        private int posY;

        private MenuButton[] buttons;

        /// <summary>
        /// Tips already wrapped to the box width, filled by Activate.
        /// </summary>
        private string[] tipArray;

        private int tipIndex;

        private bool isActive;

        /// <summary>
        /// Side the box slides in from; only east and south produce an offset.
        /// </summary>
        private Cardinal transitionDirection;

        /// <summary>
        /// Initializes an instance of the TipSystem class.
        /// </summary>
        public TipSystem()
        {
            // Both buttons start at 0,0 and are placed by Activate.
            MenuButton prevTip = new MenuButton(0, 0, TipSystem.BUTTONWIDTH, TipSystem.BUTTONWIDTH, this.OnClickPrev);
            prevTip.playClickSound = true;

            MenuButton nextTip = new MenuButton(0, 0, TipSystem.BUTTONWIDTH, TipSystem.BUTTONWIDTH, this.OnClickNext);
            nextTip.playClickSound = true;

            this.buttons = new MenuButton[] { prevTip, nextTip };
        }

        /// <summary>
        /// Called when the tip system is selected.
        /// </summary>
        /// <param name="PosX">X position.</param>
        /// <param name="PosY">Y position.</param>
        /// <param name="Width">how wide.</param>
        /// <param name="Height">how tall.</param>
        /// <param name="dir">Direction of transition from.</param>
        public void Activate(int PosX, int PosY, int Width, int Height, Cardinal dir)
        {
            this.posX = PosX;
            this.posY = PosY;
            this.width = Width;
            this.height = Height;

            // position buttons
            this.buttons[0].SetPosition(this.posX + 5 + this.width - 40, this.posY + TipSystem.BUTTONWIDTH - 3);
            // With posX 100 and width 300, the previous button sits at X 365 and this one at X
            // 385, both at posY + 17, so they sit side by side near the top right of the box.
            this.buttons[1].SetPosition(this.posX + 5 + this.width - TipSystem.BUTTONWIDTH, this.posY + TipSystem.BUTTONWIDTH - 3);

            // Without tips the method returns with isActive unchanged, so a system that was never
            // active stays hidden.
            if (Constants.TIPS != null)
            {
                if (Constants.TIPS.Length > 0)
                {
                    // wrap tips
                    this.tipArray = new string[Constants.TIPS.Length];
                    for (int i = 0; i < this.tipArray.Length; i++)
                    {
                        // Each tip is wrapped to the box width minus one button width, in the same
                        // font and 0.6 scale that Draw uses.
                        this.tipArray[i] = Assets.screenManager.drawmanager.StringWrap(Constants.TIPS[i], this.width - TipSystem.BUTTONWIDTH, Assets.Fonts.share018, 0.6f);
                    }

                    this.isActive = true;
                    this.transitionDirection = dir;

                    // The starting tip is chosen by Helpers.RandInt with the tip count as its
                    // upper argument.
                    this.tipIndex = Helpers.RandInt(0, this.tipArray.Length);
                }
            }
        }

        /// <summary>
        /// Called when the prev button is pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">event argument.</param>
        private void OnClickPrev(object sender, EventArgs e)
        {
            Assets.screenManager.audiomanager.PlaySound("clickselect", 0.9f);

            // Stepping back from the first tip wraps to the last one.
            if (this.tipIndex <= 0)
            {
                this.tipIndex = this.tipArray.Length - 1;
            }
            else
            {
                this.tipIndex--;
            }
        }

        /// <summary>
        /// Called when the next button is pressed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">event argument.</param>
        private void OnClickNext(object sender, EventArgs e)
        {
            Assets.screenManager.audiomanager.PlaySound("clickselect", 1.1f);

            // Stepping past the last tip wraps to the first one.
            if (this.tipIndex >= this.tipArray.Length - 1)
            {
                this.tipIndex = 0;
            }
            else
            {
                this.tipIndex++;
            }
        }

        /// <summary>
        /// Processes mouse input.
        /// </summary>
        /// <param name="elapsedTime">Time past since last call.</param>
        /// <param name="inputManager">Gives access to mouse position.</param>
        public void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            if (!this.isActive)
            {
                return;
            }

            for (int i = 0; i < this.buttons.Length; i++)
            {
                this.buttons[i].UpdateInput(elapsedTime, inputManager);
            }
        }

        /// <summary>
        /// Renders the tip system.
        /// </summary>
        /// <param name="transition">Transition status.</param>
        public void Draw(float transition)
        {
            if (!this.isActive)
            {
                return;
            }

            Vector2 pos = new Vector2(this.posX, this.posY);

            Vector2 offset = new Vector2(0.0f, 0.0f);

            if (this.transitionDirection == Cardinal.east)
            {
                // The horizontal offset is PopLerp of the distance from the box to the right
                // screen edge, driven by transition.
                offset.X = Helpers.PopLerp(Constants.optionsData.VideoWidth - this.posX, -30.0f, 0.0f, transition);
            }
            else if (this.transitionDirection == Cardinal.south)
            {
                // The vertical offset is PopLerp of the distance from the box to the bottom screen
                // edge, driven by transition.
                offset.Y = Helpers.PopLerp(Constants.optionsData.VideoHeight - this.posY, -30.0f, 0.0f, transition);
            }

            pos += offset;            

            Assets.screenManager.drawmanager.Draw(Sprites.blank, pos, Color.Black, 0.0f, new Vector2(0.0f, 0.0f), new Vector2(this.width, this.height));
            Assets.screenManager.drawmanager.DrawBorder((int)pos.X, (int)pos.Y, this.width, this.height, Constants.UI_BUTTONIDLEGLOW);

            // Tip numbers shown to the player are one-based, so index 0 shows as #1.
            string head = string.Format("Asa Willingdon's Smasher Tip #{0}", this.tipIndex + 1);

            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.share018, head, new Vector2(pos.X + 10, pos.Y + 5), new Color(212, 212, 212), 0.0f, TextAlign.leftTop, 0.6f);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.share018, this.tipArray[this.tipIndex], new Vector2(pos.X + 10, pos.Y + 25), new Color(160, 160, 160), 0.0f, TextAlign.leftTop, 0.6f);

            // The buttons get the same offset so they slide together with the box.
            this.DrawButtons(offset);
        }

        /// <summary>
        /// Draws the buttons.
        /// </summary>
        /// <param name="offset">Activation transition offset.</param>
        private void DrawButtons(Vector2 offset)
        {
            for (int i = 0; i < this.buttons.Length; i++)
            {
                // Hovered buttons draw white and at scale 0.9 instead of 0.8.
                Color glowColor = this.buttons[i].IsHovering ? Color.White : Constants.UI_BUTTONIDLE;
                float scale = this.buttons[i].IsHovering ? 0.9f : 0.8f;

                float rotation = 0.0f;

                // The first (previous) button's play sprite is turned by about pi radians so it
                // points the other way.
                if (i <= 0)
                {
                    rotation = 3.14f;
                }

                Assets.screenManager.drawmanager.Draw(
                    Sprites.helicopter.play,
                    new Vector2(this.buttons[i].PositionX, this.buttons[i].PositionY) + offset,
                    glowColor,
                    rotation,
                    scale);
            }
        }
    }
}
