using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// One player's column in the control setup: a title and a row per binding. Clicking a row
    /// steps its binding to the next input code, and the setup screen saves the options on exit.
    /// </summary>
    public abstract class ControlPanel
    {
        protected const int WIDTH = 270;
        protected const int HEIGHT = 300;
        const int ROWHEIGHT = 44;
        const int ROWTOP = 70;

        /// <summary>
        /// The rows in the order InputManager reads a player's bindings: select and place, order,
        /// previous, next, deselect.
        /// </summary>
        static readonly string[] ROWNAMES = new string[] { "SELECT/PLACE", "ORDER", "PREVIOUS UNIT", "NEXT UNIT", "DESELECT" };

        /// <summary>
        /// The names of the codes InputManager knows: 0 unbound, then right, left and middle mouse,
        /// wheel up and wheel down.
        /// </summary>
        static readonly string[] CODENAMES = new string[] { "NONE", "RIGHT MOUSE", "LEFT MOUSE", "MIDDLE MOUSE", "WHEEL UP", "WHEEL DOWN" };

        protected int player;
        protected int positionX;
        protected int positionY;
        MenuButton[] rowButtons = new MenuButton[0];

        /// <summary>
        /// The title drawn at the top of the panel.
        /// </summary>
        protected abstract string Title { get; }

        /// <summary>
        /// The code stored in the options for the row.
        /// </summary>
        int GetBinding(int row)
        {
            return InputManager.GetBinding(player, row);
        }

        public static string GetCodeName(int code)
        {
            if (code < 0 || code >= CODENAMES.Length)
                return "NONE";
            return CODENAMES[code];
        }

        /// <summary>
        /// Shows the bindings of the player (counted from 0).
        /// </summary>
        public void SetData(int player)
        {
            this.player = player;
            rowButtons = new MenuButton[ROWNAMES.Length];
            for (int i = 0; i < rowButtons.Length; i++)
            {
                int row = i;
                rowButtons[i] = new MenuButton(0, 0, WIDTH - 30, 28, (sender, e) => CycleBinding(row));
            }
            SetPosition(positionX, positionY);
        }

        /// <summary>
        /// Puts the panel's top centre on the point.
        /// </summary>
        public void SetPosition(int x, int y)
        {
            positionX = x;
            positionY = y;
            for (int i = 0; i < rowButtons.Length; i++)
                rowButtons[i].SetPosition(x, y + ROWTOP + i * ROWHEIGHT + 8);
        }

        /// <summary>
        /// Steps the row's binding to the next code, after the last back to unbound.
        /// </summary>
        public void CycleBinding(int row)
        {
            InputManager.SetBinding(player, row, (GetBinding(row) + 1) % CODENAMES.Length);
        }

        public virtual void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            for (int i = 0; i < rowButtons.Length; i++)
                rowButtons[i].UpdateInput(elapsedTime, inputManager);
        }

        public virtual void Draw(Vector2 offset)
        {
            DrawManager draw = Assets.screenManager.drawmanager;
            Vector2 top = new Vector2(positionX, positionY) + offset;
            draw.DrawRectangle(top.X - WIDTH / 2, top.Y, WIDTH, HEIGHT, new Color(0, 0, 0, 32));
            draw.DrawString(Assets.Fonts.din018, Title, top + new Vector2(0, 25), Color.Black, 0, TextAlign.CenterCenter, 0.7f);

            for (int i = 0; i < rowButtons.Length; i++)
            {
                rowButtons[i].name = GetCodeName(GetBinding(i));
                rowButtons[i].Draw(offset);
                Vector2 label = new Vector2(rowButtons[i].PositionX, rowButtons[i].PositionY - 22) + offset;
                draw.DrawString(Assets.Fonts.din015, ROWNAMES[i], label, new Color(0, 0, 0, 160), 0, TextAlign.CenterCenter, 0.45f);
            }
        }
    }
}
