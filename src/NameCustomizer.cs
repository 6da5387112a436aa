/*
 * A modal name prompt. Each input update adds the frame's typed characters to the held text
 * through ApplyTyping, then passes input to its two buttons; Enter and Esc go straight to confirm
 * or cancel instead. Confirming trims the text, refuses a blank result with an error sound, and
 * otherwise exits and hands the trimmed name to onConfirm in string01. Cancelling exits and calls
 * onCancel. Draw fades in the paper, prompt, typed line with caret, and both buttons.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// Asks for a name: the prompt on paper over a line of typed text. Enter or OK confirms a
    /// name that is not blank and hands it on in string01; Esc or CANCEL closes without one.
    /// </summary>
    public class NameCustomizer : Screen
    {
        const int WIDTH = 560;
        const int HEIGHT = 220;

        /// <summary>
        /// The longest name that can be typed.
        /// </summary>
        public const int MAXLENGTH = 32;

        EventHandler<GenericArgs> onConfirm;
        EventHandler<EventArgs> onCancel;
        string prompt;
        /// <summary>
        /// Starts empty, so OK is refused until something other than spaces has been typed.
        /// </summary>
        string text = string.Empty;
        MenuButton[] buttons;

        public NameCustomizer(string prompt, EventHandler<GenericArgs> onConfirm, EventHandler<EventArgs> onCancel)
        {
            this.prompt = prompt;
            this.onConfirm = onConfirm;
            this.onCancel = onCancel;

            Vector2 center = Helpers.GetScreenCenter();
            MenuButton cancel = new MenuButton((int)center.X - 90, (int)center.Y + HEIGHT / 2 - 40, 150, 40, OnCancel);
            cancel.name = "CANCEL";
            MenuButton ok = new MenuButton((int)center.X + 90, (int)center.Y + HEIGHT / 2 - 40, 150, 40, OnOK);
            ok.name = "OK";
            buttons = new MenuButton[] { cancel, ok };
        }

        public string Text { get { return text; } }

        /// <summary>
        /// The text after the typed characters: a backspace removes the last character, other
        /// control characters are ignored, and the text stops growing at MAXLENGTH.
        /// </summary>
        public static string ApplyTyping(string current, string typed)
        {
            // Characters apply in order, so typed "x\b\by" on "Bob" gives "Bobx", "Bob", "Bo",
            // then "Boy".
            foreach (char c in typed)
            {
                if (c == '\b')
                {
                    // A backspace on empty text is ignored.
                    if (current.Length > 0)
                        current = current.Substring(0, current.Length - 1);
                }
                else if (!char.IsControl(c) && current.Length < MAXLENGTH)
                {
                    // At MAXLENGTH more characters are dropped, but a later backspace still
                    // applies; 32 characters followed by "\ba" end as 32 characters with a new
                    // last letter.
                    current += c;
                }
            }
            return current;
        }

        void OnOK(object sender, EventArgs e)
        {
            // The name handed on is trimmed, while text keeps its spaces, so "  " counts as blank.
            string name = text.Trim();
            if (name.Length <= 0)
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                return;
            }
            GenericArgs args = new GenericArgs();
            args.string01 = name;
            // onConfirm runs after ExitScreen is called; only the trimmed name reaches it.
            ExitScreen();
            if (onConfirm != null)
                onConfirm(this, args);
        }

        void OnCancel(object sender, EventArgs e)
        {
            ExitScreen();
            if (onCancel != null)
                onCancel(this, EventArgs.Empty);
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            // Only IsExiting is checked, so typing and Enter already work while the screen fades
            // in.
            if (IsExiting)
                return;
            if (inputManager.PressEsc)
            {
                // The null sender and args are never read by OnCancel or OnOK.
                OnCancel(null, null);
                return;
            }
            if (inputManager.PressEnter)
            {
                OnOK(null, null);
                return;
            }
            // Enter and Esc return before this, so characters typed in those frames are dropped.
            text = ApplyTyping(text, inputManager.TypedText);
            for (int i = 0; i < buttons.Length; i++)
                buttons[i].UpdateInput(elapsedTime, inputManager);
        }

        public override void Draw(float elapsedTime)
        {
            DrawManager draw = Assets.screenManager.drawmanager;
            draw.DrawFade(Helpers.fadeColor(new Color(0, 0, 0, 128), Transition));
            Vector2 center = Helpers.GetScreenCenter();
            draw.DrawPaper(center.X - WIDTH / 2, center.Y - HEIGHT / 2, WIDTH, HEIGHT, Helpers.fadeColor(Constants.PAPERCOLOR, Transition));
            draw.DrawString(Assets.Fonts.dustismoi018, prompt, center + new Vector2(0, -HEIGHT / 2 + 35), Helpers.fadeColor(Color.Black, Transition), 0, TextAlign.CenterCenter, 0.65f);

            // The typed line, with a blinking caret after it.
            draw.DrawRectangle(center.X - WIDTH / 2 + 30, center.Y - 35, WIDTH - 60, 40, Helpers.fadeColor(new Color(255, 255, 255, 160), Transition));
            string shown = text + (Helpers.Pulse(1, 2) > 0 ? "_" : string.Empty);
            draw.DrawString(Assets.Fonts.veteran027, shown, new Vector2(center.X - WIDTH / 2 + 40, center.Y - 15), Helpers.fadeColor(Color.Black, Transition), 0, TextAlign.leftCenter, 0.7f);

            for (int i = 0; i < buttons.Length; i++)
                buttons[i].Draw(new Vector2(0, 0), Transition);
        }
    }
}
