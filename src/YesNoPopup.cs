/*
 * Turns the base popup's single button into a YES/NO pair and defers the answer. A click, Enter or
 * Esc records which handler was chosen and starts the exit, and Exited runs that handler after
 * base.Exited has returned. The IsExiting checks make the first choice win, so a second click or
 * key press during the exit is ignored.
 */
using System;

namespace TalnoNo
{
    /// <summary>
    /// A popup that asks: YES and NO buttons, Enter for yes and Esc for no. The chosen handler
    /// fires once the popup has closed.
    /// </summary>
    public class YesNoPopup : Popup
    {
        EventHandler<EventArgs> onNo;
        EventHandler<EventArgs> onYes;
        EventHandler<EventArgs> chosen;

        public YesNoPopup(string title, string text, EventHandler<EventArgs> onNo, EventHandler<EventArgs> onYes)
            : base(title, text)
        {
            this.onNo = onNo;
            this.onYes = onYes;
            // The base popup's first button is used only for its position: YES sits 80 to its left
            // and NO 80 to its right, and the array is then replaced so that it holds only YES and
            // NO.
            MenuButton ok = buttons[0];
            MenuButton yes = new MenuButton(ok.PositionX - 80, ok.PositionY, 120, 40, OnClickYes);
            yes.name = "YES";
            MenuButton no = new MenuButton(ok.PositionX + 80, ok.PositionY, 120, 40, OnClickNo);
            no.name = "NO";
            buttons = new MenuButton[] { yes, no };
        }

        void OnClickYes(object sender, EventArgs e)
        {
            Choose(onYes);
        }

        void OnClickNo(object sender, EventArgs e)
        {
            Choose(onNo);
        }

        void Choose(EventHandler<EventArgs> handler)
        {
            if (IsExiting)
                return;
            chosen = handler;
            ExitScreen();
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            if (IsExiting)
                return;
            if (inputManager.PressEnter)
            {
                Choose(onYes);
                return;
            }
            if (inputManager.PressEsc)
            {
                Choose(onNo);
                return;
            }
            base.UpdateInput(elapsedTime, inputManager);
        }

        public override void Exited()
        {
            base.Exited();
            if (chosen != null)
                chosen(this, EventArgs.Empty);
        }
    }
}
