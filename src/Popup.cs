/*
 * Shows a modal message on paper and closes it on OK, Enter or Esc. The constructor wraps the text
 * to a fixed width, sizes the window height to the wrapped text and places one OK button near the
 * bottom edge. Closing goes through OnClickOK, which starts the fade out; once the screen manager
 * has removed the screen, Exited raises doneEvent. Dragging keeps a running dragOffset and shifts
 * the buttons by the same amount, so the paper drawn around the screen centre plus dragOffset
 * stays under the buttons. Subclasses can call BaseConstructor themselves and override OnClickOK.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// A modal message on paper with a title, wrapped text and an OK button. It can be dragged by
    /// its paper, and fires doneEvent once it has closed.
    /// </summary>
    public class Popup : Screen
    {
        const int WINDOWWIDTH = 500;
        /// <summary>
        /// Text is wrapped at this width, which leaves 30 pixels of margin on each side of the
        /// 500-pixel window.
        /// </summary>
        const int TEXTWIDTH = 440;
        const float TEXTSCALE = 0.6f;

        public EventHandler<EventArgs> doneEvent;

        protected bool draggable = true;
        /// <summary>
        /// Pixels the window has moved from the screen centre; both the hit test and Draw add it to
        /// the centre.
        /// </summary>
        protected Vector2 dragOffset = new Vector2(0, 0);
        protected int windowWidth;
        protected int windowHeight;
        protected string displayTitle;
        protected string displayText;
        protected MenuButton[] buttons;

        /// <summary>
        /// Set by a left click on the paper and cleared when the left button is up; dragStart is
        /// the mouse position from the previous dragged frame.
        /// </summary>
        bool dragging;
        Point dragStart;

        public Popup(string title, string text)
        {
            BaseConstructor(title, text);
        }

        /// <summary>
        /// Sets the title and text, sizes the window to the text and makes the OK button.
        /// </summary>
        protected void BaseConstructor(string title, string text)
        {
            displayTitle = title;
            displayText = Assets.screenManager.drawmanager.StringWrap(text, TEXTWIDTH, Assets.Fonts.share018, TEXTSCALE);
            windowWidth = WINDOWWIDTH;
            // The 170 pixels make room for the title and the button, and the wrapped text's height
            // is added to that, so text 100 pixels tall gives a 270-pixel window.
            windowHeight = 170 + (int)Assets.screenManager.drawmanager.GetStringHeight(displayText, Assets.Fonts.share018, TEXTSCALE);
            Vector2 center = Helpers.GetScreenCenter();
            // The button is centred horizontally, 40 pixels above the bottom edge (270 / 2 - 40 =
            // 95 below the centre for a 270-high window). It uses the undragged centre, so
            // dragging must move it separately.
            MenuButton ok = new MenuButton((int)center.X, (int)center.Y + windowHeight / 2 - 40, 120, 40, OnClickOK);
            ok.name = "OK";
            buttons = new MenuButton[] { ok };
        }

        /// <summary>
        /// The default only starts the fade out; doneEvent follows later, from Exited.
        /// </summary>
        protected virtual void OnClickOK(object sender, EventArgs e)
        {
            ExitScreen();
        }

        public override void Exited()
        {
            if (doneEvent != null)
                doneEvent(this, EventArgs.Empty);
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            // Once exiting, input is ignored, so OK is not acted on a second time during the fade.
            if (IsExiting)
                return;
            if (inputManager.PressEnter || inputManager.PressEsc)
            {
                OnClickOK(this, EventArgs.Empty);
                return;
            }

            Point mouse = inputManager.MousePos;
            // The buttons update before the drag test so that ButtonHovered sees this frame's
            // hover state.
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].UpdateInput(elapsedTime, inputManager);

            if (draggable)
            {
                Vector2 center = Helpers.GetScreenCenter() + dragOffset;
                // Hit test against the paper rectangle around the dragged centre, using half
                // sizes.
                bool onWindow = Math.Abs(mouse.X - center.X) <= windowWidth / 2 && Math.Abs(mouse.Y - center.Y) <= windowHeight / 2;
                // A click on a button never starts a drag.
                if (inputManager.MouseLeftClick && onWindow && !ButtonHovered())
                {
                    dragging = true;
                    dragStart = mouse;
                }
                // This is checked before moving, so the frame on which the button is released does
                // not move the window.
                if (!inputManager.MouseLeftHeld)
                    dragging = false;
                if (dragging)
                {
                    // Only this frame's mouse motion is applied. Resetting dragStart below stops
                    // the same motion from being added twice.
                    Vector2 move = new Vector2(mouse.X - dragStart.X, mouse.Y - dragStart.Y);
                    dragOffset += move;
                    for (int i = 0; i < buttons.Length; i++)
                        buttons[i].SetPosition(buttons[i].PositionX + (int)move.X, buttons[i].PositionY + (int)move.Y);
                    dragStart = mouse;
                }
            }
        }

        bool ButtonHovered()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                if (buttons[i].IsHovering)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The wrapped text, centred under the position.
        /// </summary>
        protected void DrawText(Vector2 pos)
        {
            ScreenManager.drawmanager.DrawString(Assets.Fonts.share018, displayText, pos, Helpers.fadeColor(Color.Black, Transition), 0, TextAlign.CenterTop, TEXTSCALE);
        }

        public override void Draw(float elapsedTime)
        {
            Vector2 center = Helpers.GetScreenCenter() + dragOffset;
            // Darkens the screens underneath with half-transparent black that fades with
            // Transition.
            ScreenManager.drawmanager.DrawFade(Helpers.fadeColor(new Color(0, 0, 0, 128), Transition));
            Color paper = Helpers.fadeColor(Constants.PAPERCOLOR, Transition);
            ScreenManager.drawmanager.DrawPaper(center.X - windowWidth / 2, center.Y - windowHeight / 2, windowWidth, windowHeight, paper);

            // The title sits 35 pixels below the top edge, and the text starts 35 pixels below the
            // title.
            Vector2 pos = new Vector2(center.X, center.Y - windowHeight / 2 + 35);
            ScreenManager.drawmanager.DrawString(Assets.Fonts.din018, displayTitle, pos, Helpers.fadeColor(Color.Black, Transition), 0, TextAlign.CenterCenter, 0.8f);
            DrawText(pos + new Vector2(0, 35));

            for (int i = 0; i < buttons.Length; i++)
                buttons[i].Draw(new Vector2(0, 0), Transition);
        }
    }
}
