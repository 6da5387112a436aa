using System;
using SFML;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    /// <summary>
    /// Signable report screen; signing it fires the done event with the rescued-civilian count once
    /// the screen has exited.
    /// </summary>
    class AfteractionReport : MenuScreen
    {
        const int SIGWIDTH = 250;
        const int SIGHEIGHT = 70;
        const int WINDOWWIDTH = 800;
        const int WINDOWHEIGHT = 550;

        event EventHandler<GenericArgs> doneEvent;

        int civiliansRescued;

        string operationName;

        public AfteractionReport(EventHandler<GenericArgs> DoneEvent, int civsRescued)
        {
            civiliansRescued = civsRescued;

            doneEvent = DoneEvent;

            //Positions
            Vector2 center = Helpers.GetScreenCenter();
            // The single button is the signature box, placed below and to the right of center;
            // Draw places the signature line relative to it.
            Vector2 topLeft = center + new Vector2(200, (180));


            //Menu buttons
            MenuButton[] buttons = new MenuButton[1];
            buttons[0] = new MenuButton((int)topLeft.X, (int)topLeft.Y, SIGWIDTH, SIGHEIGHT, OnClick);

            SetButtons(buttons);
        }

        public override void Initialize()
        {
            base.Initialize();

            // Generated here instead of in the constructor because ScreenManager is only used once
            // the screen has been initialized.
            operationName = ScreenManager.namegenerator.GenerateOperationName();
        }

        private void OnClick(object sender, EventArgs e)
        {
            ExitScreen();
        }

        /// <summary>
        /// Fired after the exit so the caller sees the screen gone; args.int01 carries
        /// civiliansRescued.
        /// </summary>
        public override void Exited()
        {
            //Do the done event
            if (doneEvent != null)
            {
                GenericArgs args = new GenericArgs();
                args.int01 = civiliansRescued;
                doneEvent(this, args);
            }
        }

        public override void Draw(float elapsedTime)
        {
            //Blackout
            Color blackout = new Color(0, 0, 0, 192);
            blackout = Helpers.Lerp(Helpers.fadeColor(blackout), blackout, Transition);            
            Assets.screenManager.drawmanager.DrawFade(blackout);

            //Paper
            Vector2 center = Helpers.GetScreenCenter();
            
            // Drops the paper in from above with a slight overshoot; the same offset moves the
            // button so it stays on the paper.
            float popyoff = Helpers.PopLerp(-200, 30, 0, Transition);
            center.Y += popyoff;

            Vector2 topLeft = center + new Vector2(-WINDOWWIDTH/2, (-WINDOWHEIGHT/2));
            Assets.screenManager.drawmanager.DrawPaper(topLeft.X, topLeft.Y, WINDOWWIDTH, WINDOWHEIGHT, Constants.PAPERCOLOR);

            //Logo
            Color textColor = Helpers.fadeColor(Color.Black, Transition);
            Color logoColor = Helpers.fadeColor(Color.White, Transition);
            Assets.screenManager.drawmanager.Draw(Sprites.menu.nuevosCrest, topLeft + new Vector2(70, 60), logoColor, 0, .85f);


            // 400 and 275 are half of WINDOWWIDTH and WINDOWHEIGHT, so this is the paper's
            // top-left plus a 100,45 inset.
            Vector2 textPos = new Vector2(center.X - 400 + 100, center.Y - 275 + 45);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din015, "NUEVOS AIRES ORBITAL COMMAND", textPos, textColor, 0, TextAlign.leftTop, .5f);
            textPos.Y += 18;
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din015, "Games & Theory Division", textPos, textColor, 0, TextAlign.leftTop, .5f);

            textPos = new Vector2(center.X - 400 + 50, textPos.Y + 50);
            Vector2 columnPoints = new Vector2(textPos.X, textPos.Y);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "Subject:", textPos, textColor, 0, TextAlign.leftTop, .5f);
            textPos.X += 80;
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "After Action Report", textPos, textColor, 0, TextAlign.leftTop, .5f);
            textPos.Y += 20;
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "Operation " + operationName, textPos, textColor, 0, TextAlign.leftTop, .5f);

            Vector2 date = new Vector2(columnPoints.X + 500, columnPoints.Y);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "Date:   June 1961", date, textColor, 0, TextAlign.leftTop, .5f);


            Vector2 body = new Vector2(columnPoints.X, columnPoints.Y + 60);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, "text", body, textColor, 0, TextAlign.leftTop, .5f);

            //Signature
            Assets.screenManager.drawmanager.DrawSignatureLine(new Vector2(menubuttons[0].PositionX - 125, menubuttons[0].PositionY - 35), false, 1);


            

            //Finish menu buttons
            DrawButtons(elapsedTime, new Vector2(0, popyoff));
        }
    }
}
