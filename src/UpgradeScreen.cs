/*
 * Lays out a centred window whose height grows with the mode's number of upgradeables. It gives
 * each upgradeable its owner and row position, so the rows draw and handle input themselves. The
 * screen closes on Done, Esc or Enter. Input is ignored until the transition is complete, and Draw
 * offsets the window, rows and button by one slide value so they move together.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// Spends a unit's upgrade points on its upgradeables: each row shows a stat and, while the
    /// unit has points and the stat has steps left, a plus button that buys the next step.
    /// </summary>
    public class UpgradeScreen : Screen
    {
        const int WINDOWWIDTH = 520;
        const int ROWHEIGHT = 50;
        const int HEADERHEIGHT = 130;
        const int FOOTERHEIGHT = 90;

        ControlMode mode;
        MenuButton doneButton;
        int windowHeight;

        public UpgradeScreen(Player player, int modeIndex)
        {
            // modeIndex must be a valid index into player.controlmodes.
            mode = player.controlmodes[modeIndex];
            transitionOnTime = 0.3f;
            transitionOffTime = 0.2f;
        }

        public ControlMode Mode { get { return mode; } }

        /// <summary>
        /// A null list reads as empty, so layout, input and drawing all work with zero rows.
        /// </summary>
        Upgradeable[] Upgradeables { get { return mode.Upgradeables ?? new Upgradeable[0]; } }

        public override void Initialize()
        {
            base.Initialize();
            Upgradeable[] upgradeables = Upgradeables;
            // With three upgradeables the window is 130 + 3 × 50 + 90 = 370 pixels high.
            windowHeight = HEADERHEIGHT + upgradeables.Length * ROWHEIGHT + FOOTERHEIGHT;
            Vector2 center = Helpers.GetScreenCenter();
            // windowHeight / 2 is integer division, so an odd height rounds the top edge down by
            // half a pixel.
            float top = center.Y - windowHeight / 2;
            for (int i = 0; i < upgradeables.Length; i++)
            {
                upgradeables[i].SetOwnerControlmode(mode);
                // Each row is centred within its 50-pixel band. Row 0 sits at top + 155 and row 1
                // at top + 205.
                upgradeables[i].SetUIPosition(new Vector2(center.X, top + HEADERHEIGHT + i * ROWHEIGHT + ROWHEIGHT / 2));
                upgradeables[i].DoAnimation();
            }
            // The chime plays only on the first row, and only when there are points to spend.
            if (mode.AvailableUpgradePoints > 0 && upgradeables.Length > 0)
                upgradeables[0].DoAnimationChime();
            // The Done button is centred in the footer, 45 pixels above the window's bottom edge.
            doneButton = new MenuButton((int)center.X, (int)(top + windowHeight - FOOTERHEIGHT / 2), 160, 44, OnClickDone);
            doneButton.name = "DONE";
        }

        void OnClickDone(object sender, EventArgs e)
        {
            ExitScreen();
        }

        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            // Input is blocked while the screen is sliding in or out, so no purchase can land
            // during a transition.
            if (Transition < 1)
                return;
            Upgradeable[] upgradeables = Upgradeables;
            for (int i = 0; i < upgradeables.Length; i++)
                upgradeables[i].UpdateInput(elapsedTime, inputManager);
            doneButton.UpdateInput(elapsedTime, inputManager);
            // Esc and Enter close the screen exactly as Done does.
            if (inputManager.PressEsc || inputManager.PressEnter)
                ExitScreen();
        }

        public override void Draw(float elapsedTime)
        {
            DrawManager dm = Assets.screenManager.drawmanager;
            // The backdrop's alpha of 160 is scaled by Transition, so the fade tracks the slide.
            dm.DrawFade(Helpers.fadeColor(new Color(0, 0, 0, 160), Transition));

            // The window slides in from the left.
            float slide = Helpers.PopLerp(-Constants.optionsData.VideoWidth, 30, 0, Transition);
            // left and top are recomputed each frame from windowHeight, which is set in
            // Initialize, so Initialize must run before Draw.
            Vector2 center = Helpers.GetScreenCenter() + new Vector2(slide, 0);
            float left = center.X - WINDOWWIDTH / 2;
            float top = center.Y - windowHeight / 2;
            dm.DrawPaper(left, top, WINDOWWIDTH, windowHeight, Constants.PAPERCOLOR);

            // An empty or null squad name falls back to the mode's name.
            string squad = String.IsNullOrEmpty(mode.SquadName) ? mode.Name : mode.SquadName;
            dm.DrawString(Assets.Fonts.din027, squad.ToUpper(), new Vector2(center.X, top + 30), Color.Black, 0, TextAlign.CenterCenter, 0.7f);
            dm.DrawString(Assets.Fonts.share018, String.Format("{0}  -  Level {1}  -  {2} XP  -  Missions {3}", mode.Name, mode.Level, mode.Experience, mode.MissionsCompleted),
                new Vector2(center.X, top + 60), new Color(0, 0, 0, 192), 0, TextAlign.CenterCenter, 0.6f);
            // The points line turns red while points remain and greys out at zero.
            Color pointsColor = mode.AvailableUpgradePoints > 0 ? new Color(140, 20, 20) : new Color(0, 0, 0, 160);
            dm.DrawString(Assets.Fonts.din018, String.Format("Upgrade points: {0}", mode.AvailableUpgradePoints),
                new Vector2(center.X, top + 95), pointsColor, 0, TextAlign.CenterCenter, 0.7f);

            Upgradeable[] upgradeables = Upgradeables;
            // With no rows, this line fills the space where the first row would be.
            if (upgradeables.Length == 0)
                dm.DrawString(Assets.Fonts.share018, "This unit has no upgrades.", new Vector2(center.X, top + HEADERHEIGHT + 10), Color.Black, 0, TextAlign.CenterCenter, 0.6f);
            for (int i = 0; i < upgradeables.Length; i++)
                upgradeables[i].Draw(slide);

            doneButton.Draw(new Vector2(slide, 0), Transition);
            // Cursors draw after everything else, and only once the screen is fully in.
            if (Transition >= 1)
            {
                for (int i = 0; i < upgradeables.Length; i++)
                    upgradeables[i].DrawMouseCursor();
            }
        }
    }
}
