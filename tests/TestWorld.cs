using System;
using System.IO;
using System.Runtime.Serialization;

namespace TalnoNo.Tests
{
    /// <summary>
    /// Puts the tests in a fresh folder of their own with the game's content beside them, and
    /// gives the game's code a console without opening a window.
    /// </summary>
    public static class TestWorld
    {
        static readonly string contentSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content");

        public static string Enter()
        {
            string folder = Path.Combine(Path.GetTempPath(), "talnono-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "content", "data"));
            Environment.CurrentDirectory = folder;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
            ScreenManager manager = (ScreenManager)FormatterServices.GetUninitializedObject(typeof(ScreenManager));
            manager.console = new GameConsole();
            Assets.screenManager = manager;
            if (Constants.optionsData == null)
                Constants.optionsData = new OptionsData();
            // No test sends telemetry.
            Constants.telemetry = false;
            return folder;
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
