using System;
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// Loads the game's content one step a frame behind a progress bar, then opens the title
    /// screen. Sheets and fonts come first so the bar can be drawn.
    /// </summary>
    public class LoadScreen : Screen
    {
        List<Action> steps = new List<Action>();
        int stepsDone;

        public LoadScreen()
        {
            transitionOnTime = 0;
        }

        public override void Initialize()
        {
            base.Initialize();
            foreach (Assets.Images sheet in Enum.GetValues(typeof(Assets.Images)))
                Assets.LoadImage(sheet);
            foreach (Assets.Fonts font in Enum.GetValues(typeof(Assets.Fonts)))
                Assets.LoadFont(font);

            // The audio steps in the order AudioManager needs them: the listing, the buffers,
            // each file, the cues, then the music.
            AudioManager audio = ScreenManager.audiomanager;
            steps.Add(audio.GenerateListing);
            steps.Add(audio.InitializeSoundBuffer);
            steps.Add(() =>
            {
                for (int i = 0; i < audio.RawFileNames.Length; i++)
                    audio.LoadSoundBuffer(i);
            });
            steps.Add(audio.Initialize);
            steps.Add(audio.LoadMusic);
            steps.Add(() => Constants.TIPS = Helpers.CommentStrip(Helpers.io.GetFileContents(Helpers.ContentPath("content", "data", "tips.txt"))));
            steps.Add(() => Constants.profileData = StorageManager.LoadProfile());
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            if (IsExiting)
                return;
            if (stepsDone < steps.Count)
            {
                steps[stepsDone]();
                stepsDone++;
            }
            else
            {
                ExitScreen();
                ScreenManager.AddScreen(new TitleScreen());
            }
        }

        public override void Draw(float elapsedTime)
        {
            Vector2 center = Helpers.GetScreenCenter();
            float progress = steps.Count == 0 ? 0 : (float)stepsDone / steps.Count;
            Color color = Helpers.fadeColor(Constants.UICOLOR, Transition);
            ScreenManager.drawmanager.DrawString(Assets.Fonts.din018, "LOADING", center + new Vector2(0, -30), color, 0, TextAlign.CenterCenter, 0.8f);
            ScreenManager.drawmanager.DrawBorder((int)center.X - 200, (int)center.Y, 400, 16, color);
            ScreenManager.drawmanager.DrawRectangle(center.X - 198, center.Y + 2, 396 * progress, 12, color);
        }
    }
}
