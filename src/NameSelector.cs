/*
 * Shows a sliding paper popup that offers three generated squad names and a custom-name option.
 * The chosen name goes to the onDone callback in GenericArgs.string01, and then the screen closes.
 * The three name buttons share OnChooseName, which works out which one was clicked from hover
 * state. The custom button opens a NameCustomizer that reports back through the same OnConfirm
 * path. nameType only fills in the wording of the prompts.
 */
using System;
using TalnoNo;
using SFML.Graphics;
using SFML.Window;


namespace TalnoNo
{
    class NameSelector : MenuScreen
    {
        private event EventHandler<GenericArgs> onDone;

        private string nameType;

        public NameSelector(string type, EventHandler<GenericArgs> doneEvent)
        {
            onDone = doneEvent;
            nameType = type;

            Vector2 center = Helpers.GetScreenCenter();
            int btnWidth = 500;
            int btnHeight = 40;
            int btnOffset = 100;

            MenuButton btn;
            
            // Name buttons stack 40 pixels apart starting 100 below the screen centre, and the
            // custom button sits 60 below the last of them.
            btn = new MenuButton((int)center.X, (int)center.Y + btnOffset, btnWidth, btnHeight, OnChooseName);
            btn.name = Assets.screenManager.namegenerator.GenerateSquadName();

            MenuButton btn2;
            btn2 = new MenuButton((int)center.X, (int)center.Y + btnOffset + 40, btnWidth, btnHeight, OnChooseName);
            btn2.name = Assets.screenManager.namegenerator.GenerateSquadName();

            MenuButton btn3;
            btn3 = new MenuButton((int)center.X, (int)center.Y + btnOffset + 80, btnWidth, btnHeight, OnChooseName);
            btn3.name = Assets.screenManager.namegenerator.GenerateSquadName();

            MenuButton customButton;
            customButton = new MenuButton((int)center.X, (int)center.Y + btnOffset + 140, btnWidth, btnHeight, OnCustomName);
            customButton.name = "Custom name";


            menuButtons = new[]{ btn, btn2, btn3, customButton};
        }

        void OnChooseName(object sender, EventArgs e)
        {

            // All three name buttons share this handler, so the hovered button identifies the
            // click. If several report hovering, the last one wins, and with none the click is
            // ignored.
            int selected = -1;
            for (int i = 0; i < menubuttons.Length; i++)
            {
                if (menuButtons[i].IsHovering)
                {
                    selected = i;
                }
            }

            if (selected < 0)
                return;

            GenericArgs args = new GenericArgs();
            args.string01 = menuButtons[selected].name;

            OnConfirm(this, args);
        }


        void OnCustomName(object sender, EventArgs e)
        {
            string msg = String.Format("Name of {0} team:", nameType);
            ScreenManager.AddScreen(new NameCustomizer(msg, OnConfirm, null));
        }

        void OnConfirm(object sender, GenericArgs e)
        {
            // Without a callback, the screen stays open and the name is discarded.
            if (onDone == null) return;
            onDone(this, e);
            ExitScreen();
        }

        public override void Draw(float elapsedTime)
        {
            Assets.screenManager.drawmanager.DrawFade(Helpers.fadeColor(new Color(0, 0, 0, 192), Transition));

            Vector2 center = Helpers.GetScreenCenter();
            int popWidth = 600;
            int popHeight = 590;

            Vector2 offset = new Vector2(0, 0);

            // At Transition 0 the offset places the popup's top edge at VideoHeight, the bottom of
            // the screen, and it slides up to its centred spot as Transition reaches 1.
            offset.Y = Helpers.Lerp(Constants.optionsData.VideoHeight - (center.Y - (popHeight / 2)), 0, Transition);
            center += offset;

            Vector2 pos = center + new Vector2(popWidth / -2, popHeight / -2);
            Assets.screenManager.drawmanager.DrawPaper(pos.X, pos.Y, popWidth, popHeight, Constants.PAPERCOLOR);

            Vector2 textPos = pos + new Vector2(popWidth / 2, 350);
            String text = String.Format("The {0} team answered to only one name:", nameType);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.dustismoi018, text, textPos, Color.Black, 0, TextAlign.CenterCenter, 0.65f);

            for (int i = 0; i < menubuttons.Length; i++)
            {
                Vector2 buttonpos = new Vector2(menuButtons[i].PositionX, menuButtons[i].PositionY);
                // Labels move with the popup, and the hovered one is drawn in RESEARCHCOLOR.
                buttonpos += offset;
                Color color = menuButtons[i].IsHovering ? Constants.RESEARCHCOLOR : Color.Black;
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran027, menubuttons[i].name, buttonpos, color, 0, TextAlign.CenterCenter, 0.7f);
            }
        }
    }
}
