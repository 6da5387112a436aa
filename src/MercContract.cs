using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// A free mercenary's contract: the goodie's photo, name and description on paper, at no
    /// cost. Signing it opens the NameSelector; the chosen name goes to goodie.OnPurchase, so the
    /// squad joins the player's roster, and the contract closes.
    /// </summary>
    public class MercContract : MenuScreen
    {
        const int WIDTH = 600;
        const int HEIGHT = 560;
        const int SIGNWIDTH = 250;
        const int SIGNHEIGHT = 70;

        Goodie goodie;
        Player player;
        bool isSigned;

        public MercContract(Goodie goodie, Player player)
        {
            this.goodie = goodie;
            this.player = player;

            Vector2 center = Helpers.GetScreenCenter();
            MenuButton sign = new MenuButton((int)center.X, (int)center.Y + HEIGHT / 2 - 60, SIGNWIDTH, SIGNHEIGHT, OnSign);
            sign.name = "SIGN";
            menuButtons = new MenuButton[] { sign };
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            if (Transition < 1 || IsExiting)
                return;
            if (inputManager.PressEnter)
            {
                OnSign(this, EventArgs.Empty);
                return;
            }
            base.UpdateInput(elapsedTime, inputManager);
        }

        /// <summary>
        /// Signs once: a goodie that needs a name asks for one, others are given at once.
        /// </summary>
        void OnSign(object sender, EventArgs e)
        {
            if (isSigned)
                return;
            isSigned = true;
            menuButtons[0].active = false;
            Assets.screenManager.audiomanager.PlaySound("signature", Helpers.RandFloat(0.91f, 1.09f));

            if (goodie.RequiresNaming(player))
            {
                ScreenManager.AddScreen(new NameSelector(goodie.shortname, OnSelectName));
            }
            else
            {
                GiveSquad(null);
            }
        }

        /// <summary>
        /// The NameSelector's choice, generated or typed, in string01.
        /// </summary>
        void OnSelectName(object sender, GenericArgs e)
        {
            goodie.SetSquadName(e.string01);
            GiveSquad(e.string01);
        }

        void GiveSquad(string squadName)
        {
            goodie.OnPurchase(squadName, player);
            Assets.screenManager.audiomanager.PlaySound("fanfareitem");
            ExitScreen();
        }

        public override void Draw(float elapsedTime)
        {
            DrawManager draw = Assets.screenManager.drawmanager;
            draw.DrawFade(Helpers.fadeColor(new Color(0, 0, 0, 160), Transition));

            // The contract slides in from the right edge of the screen, and out again.
            Vector2 center = Helpers.GetScreenCenter();
            Vector2 topleft = center + new Vector2(-WIDTH / 2, -HEIGHT / 2);
            Vector2 offset = new Vector2(Helpers.Lerp(Constants.optionsData.VideoWidth - topleft.X, 0, Helpers.smoothstep(Transition)), 0);
            topleft += offset;

            draw.DrawPaper(topleft.X, topleft.Y, WIDTH, HEIGHT, Constants.PAPERCOLOR);
            if (goodie.PhotoImage != null)
                draw.DrawPhoto(topleft + new Vector2(16, 8), goodie.PhotoImage);

            // Once named, the squad's name stands in for the goodie's.
            Vector2 pos = topleft + new Vector2(WIDTH / 2, 325);
            string name = goodie.SquadName ?? goodie.Name;
            draw.DrawString(Assets.Fonts.veteran018, name, pos, Color.Black, 0, TextAlign.CenterTop, 0.6f);
            pos.Y += 25;
            draw.DrawString(Assets.Fonts.veteran018, goodie.Description, pos, Color.Black, 0, TextAlign.CenterTop, 0.6f);
            pos.Y += 23;
            draw.DrawString(Assets.Fonts.veteran018, "Cost: FREE", pos, Color.Black, 0, TextAlign.CenterTop, 0.6f);

            pos.Y += 45;
            draw.DrawString(Assets.Fonts.veteran018, "IN WITNESS WHEREOF, the parties hereto have executed", pos, Color.Black, 0, TextAlign.CenterTop, 0.6f);
            pos.Y += 20;
            draw.DrawString(Assets.Fonts.veteran018, "this Contract to the Agreement for mercenary services.", pos, Color.Black, 0, TextAlign.CenterTop, 0.6f);

            if (isSigned)
            {
                Vector2 line = topleft + new Vector2(WIDTH / 2, HEIGHT - 40);
                draw.DrawRectangle(line.X - SIGNWIDTH / 2, line.Y, SIGNWIDTH, 2, Color.Black);
                if (goodie.SquadName != null)
                    draw.DrawString(Assets.Fonts.dustismoi018, goodie.SquadName, line, Color.Black, 0, TextAlign.CenterBottom, 0.8f);
            }
            else
            {
                DrawButtons(elapsedTime, offset);
            }
        }
    }
}
