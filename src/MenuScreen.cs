using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// A screen with a row of menu buttons, updated and drawn together.
    /// </summary>
    public abstract class MenuScreen : Screen
    {
        protected MenuButton[] menubuttons = new MenuButton[0];

        /// <summary>
        /// The same array as menubuttons.
        /// </summary>
        protected MenuButton[] menuButtons
        {
            get { return menubuttons; }
            set { menubuttons = value; }
        }

        public void SetButtons(MenuButton[] buttons)
        {
            menubuttons = buttons;
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            if (Transition < 1 || IsExiting)
                return;
            // Every hover is brought up to date before a click is handled, as a click handler may
            // read which button is hovered.
            for (int i = 0; i < menubuttons.Length; i++)
                menubuttons[i].UpdateHover(elapsedTime, inputManager);
            for (int i = 0; i < menubuttons.Length; i++)
                menubuttons[i].UpdateClick(inputManager);
        }

        public void DrawButtons(float elapsedTime, Vector2 offset)
        {
            for (int i = 0; i < menubuttons.Length; i++)
                menubuttons[i].Draw(offset, Transition);
        }
    }
}
