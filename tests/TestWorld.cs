using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SFML.Window;

namespace TalnoNo.Tests
{
    /// <summary>
    /// Puts the tests in a fresh folder of their own with the game's content beside them, and
    /// gives the game's code its screen manager.
    /// </summary>
    public static class TestWorld
    {
        static readonly string contentSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content");

        static ScreenManager shared;

        /// <summary>
        /// A fresh folder, console and audio for the test, and the one window (under Xvfb) that
        /// the game's screen manager owns.
        /// </summary>
        public static string Enter()
        {
            string folder = Path.Combine(Path.GetTempPath(), "talnono-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "content", "data"));
            Environment.CurrentDirectory = folder;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
            if (Constants.optionsData == null)
                Constants.optionsData = new OptionsData();
            if (shared == null)
                shared = new ScreenManager(new string[0]);
            shared.KillAllScreens();
            shared.console = new GameConsole();
            shared.audiomanager = new AudioManager();
            Assets.screenManager = shared;
            LoadFonts();
            // No test sends telemetry.
            Constants.telemetry = false;
            return folder;
        }

        /// <summary>
        /// The fonts, loaded once from the build's content folder, so text can be measured.
        /// </summary>
        static void LoadFonts()
        {
            if (Assets.GetFont(Assets.Fonts.din018) != null)
                return;
            string folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            foreach (Assets.Fonts font in Enum.GetValues(typeof(Assets.Fonts)))
                Assets.LoadFont(font);
            Environment.CurrentDirectory = folder;
        }

        /// <summary>
        /// A new input frame with the pointer at the screen point and the given mouse buttons
        /// pressed, as the window's events would leave it.
        /// </summary>
        public static InputManager Pointer(int x, int y, params MouseButton[] pressed)
        {
            const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
            InputManager input = Assets.screenManager.inputmanager;
            input.BeginFrame();
            typeof(InputManager).GetField("mousePos", Private).SetValue(input, new Point(x, y));
            HashSet<MouseButton> buttons = (HashSet<MouseButton>)typeof(InputManager).GetField("pressedButtons", Private).GetValue(input);
            foreach (MouseButton button in pressed)
                buttons.Add(button);
            return input;
        }

        public static void Write(string relativePath, string text)
        {
            string path = Path.Combine(Environment.CurrentDirectory, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Copies one of the shipped content folders into the test's folder.
        /// </summary>
        public static void CopyContent(string folder)
        {
            string target = Path.Combine(Environment.CurrentDirectory, "content", folder);
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(Path.Combine(contentSource, folder)))
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
        }
    }
}
