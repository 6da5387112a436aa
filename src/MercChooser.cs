using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The chooser modifier's roster: the player's units, each marked to go on the next mission or
    /// to stay on away missions, at most Constants.MERCS_MAX going. The mark is the unit's
    /// IsAvailable, so the mission's ControlBox gets only the chosen ones.
    /// </summary>
    public class MercChooser : MenuScreen
    {
        const int WIDTH = 560;
        const int ROWWIDTH = 480;
        const int ROWHEIGHT = 36;
        const int ROWGAP = 42;
        const int TOP = 110;
        const int BOTTOM = 90;

        Player player;
        MenuButton[] rows;
        int height;

        public MercChooser(Player player)
        {
            this.player = player;

            // A roster chosen over the limit keeps its first MERCS_MAX mercenaries; the
            // evacuation helicopter is no mercenary and always goes.
            int chosen = 0;
            for (int i = 0; i < player.controlmodes.Length; i++)
            {
                if (!player.controlmodes[i].IsAvailable || player.controlmodes[i] is HeliMode)
                    continue;
                if (chosen < Constants.MERCS_MAX)
                    chosen++;
                else
                    player.controlmodes[i].SetAvailable(false);
            }

            height = TOP + player.controlmodes.Length * ROWGAP + BOTTOM;
            Vector2 center = Helpers.GetScreenCenter();
            int top = (int)center.Y - height / 2;
            rows = new MenuButton[player.controlmodes.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                int index = i;
                rows[i] = new MenuButton((int)center.X, top + TOP + i * ROWGAP + ROWHEIGHT / 2, ROWWIDTH, ROWHEIGHT, (s, e) => Toggle(index));
            }
            MenuButton done = new MenuButton((int)center.X, top + height - BOTTOM / 2, 150, 44, OnDone);
            done.name = "DONE";

            MenuButton[] all = new MenuButton[rows.Length + 1];
            rows.CopyTo(all, 0);
            all[rows.Length] = done;
            menuButtons = all;
            Refresh();
        }

        /// <summary>
        /// How many mercenaries go on the next mission.
        /// </summary>
        public int ChosenCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < player.controlmodes.Length; i++)
                {
                    if (player.controlmodes[i].IsAvailable && !(player.controlmodes[i] is HeliMode))
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Sends the unit away or brings it back; a unit is brought back only while fewer than
        /// MERCS_MAX go. Returns whether the roster changed.
        /// </summary>
        public bool Toggle(int index)
        {
            ControlMode mode = player.controlmodes[index];
            if (mode is HeliMode || (!mode.IsAvailable && ChosenCount >= Constants.MERCS_MAX))
            {
                Assets.screenManager.audiomanager.PlaySound("clickerror");
                return false;
            }
            mode.SetAvailable(!mode.IsAvailable);
            Refresh();
            return true;
        }

        void Refresh()
        {
            for (int i = 0; i < rows.Length; i++)
            {
                ControlMode mode = player.controlmodes[i];
                rows[i].name = String.Format("{0} {1} ({2})", mode.IsAvailable ? "[X]" : "[  ]", mode.SquadName, mode.Name);
            }
        }

        void OnDone(object sender, EventArgs e)
        {
            ExitScreen();
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            if (Transition < 1 || IsExiting)
                return;
            if (inputManager.PressEnter || inputManager.PressEsc)
            {
                OnDone(this, EventArgs.Empty);
                return;
            }
            base.UpdateInput(elapsedTime, inputManager);
        }

        public override void Draw(float elapsedTime)
        {
            DrawManager draw = Assets.screenManager.drawmanager;
            draw.DrawFade(Helpers.fadeColor(new Color(0, 0, 0, 128), Transition));
            Vector2 center = Helpers.GetScreenCenter();
            float top = center.Y - height / 2;
            draw.DrawPaper(center.X - WIDTH / 2, top, WIDTH, height, Helpers.fadeColor(Constants.PAPERCOLOR, Transition));

            draw.DrawString(Assets.Fonts.din018, "MERCENARY ROSTER", new Vector2(center.X, top + 35), Helpers.fadeColor(Color.Black, Transition), 0, TextAlign.CenterCenter, 0.8f);
            string count = String.Format("Squads for the next mission: {0} of {1}", ChosenCount, Constants.MERCS_MAX);
            draw.DrawString(Assets.Fonts.dustismoi018, count, new Vector2(center.X, top + 75), Helpers.fadeColor(Color.Black, Transition), 0, TextAlign.CenterCenter, 0.65f);

            DrawButtons(elapsedTime, new Vector2(0, 0));
            for (int i = 0; i < rows.Length; i++)
            {
                draw.Draw(player.controlmodes[i].AssociatedGoodie.iconimage, new Vector2(rows[i].PositionX - ROWWIDTH / 2 + 22, rows[i].PositionY), Helpers.fadeColor(Color.White, Transition), 0, 0.8f);
            }
        }
    }
}
