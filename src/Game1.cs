/*
 * Starts the program. Main runs Go inside a using block whose Dispose ends the process, and turns
 * any escaping exception into an error dialog. Go loads optional mod data named by a -mod
 * argument, initialises constants and options, creates the screen manager with a loading screen,
 * and then passes each frame's time to it until the window closes. GenericArgs is a
 * general-purpose event payload of numbered fields.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using SFML.Window;
using SFML.Graphics;
using SFML.Audio;

namespace TalnoNo
{
    class Game1 : IDisposable
    {
        ScreenManager screenManager;

        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                try
                {
                    game.Go(args);
                }
                catch (AccessViolationException ex)
                {
                    RenameEXE(ex.Message);
                }
                catch (Exception ex)
                {
                    GenerateErrorMessage(ex.Message);
                }
            }
        }

        private static void RenameEXE(string message)
        {
            MessageBox.Show("There was a problem initializing MONO.\n\n" +
                "If this problem persists, please visit the Teltavel Games messageboard (http://studio-forum.example/forum)", Resources.gameTitle + " Catastrophic Error");

            // The swap works in the current directory, not necessarily the directory of the
            // running executable.
            string path = Directory.GetCurrentDirectory();
            string netExe = Path.Combine(path, "atom_net.exe");
            if (!File.Exists(netExe))
            {
                GenerateErrorMessage(message);
                return;
            }

            string gameExe = Path.Combine(path, "atomzombiesmasher.exe");
            string monoExe = Path.Combine(path, "atom_mono.exe");

            if (!File.Exists(gameExe))
            {
                GenerateErrorMessage(message);
                return;
            }

            // Order matters: the game executable is first moved to the alternate name, which frees
            // its name for the other executable; if either file is missing the swap is skipped and
            // only the error dialog appears.
            File.Move(gameExe, monoExe);
            File.Move(netExe, gameExe);

            if (MessageBox.Show("Do you want to revert to .NET Framework and try running Atom Zombie Smasher again?", Resources.gameTitle + " Catastrophic Error", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // The swapped-in executable starts as a new process, while this process still ends
                // when Main disposes the game.
                Process.Start(gameExe);
            }
            else
            {
                GenerateErrorMessage(message);
            }
        }

        private static void GenerateErrorMessage(string message)
        {
            // The quoted message is used both in the dialog text and as the email body.
            string quoted = "\"" + message + "\"";

            if (MessageBox.Show(Resources.gameTitle + " has encountered a catastrophic error:\n\n" + quoted + "\n\n\nPlease visit the studio-forum.example messageboard for technical assistance.\n\nSend this crash report to studio-forum.example?", Resources.gameTitle + " Catastrophic Error", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                string subject = string.Format("[{0} crash]", Resources.gameTitle);
                // The confirmation only appears when Helpers.SendEmail reports success; on failure
                // nothing further is shown.
                if (Helpers.SendEmail(subject, quoted, null))
                {
                    MessageBox.Show("Message has been sent to studio-forum.example.\n\nAtom Zombie Smasher will now shut down.", "Message sent");
                }
            }
        }

        public void Go(string[] args)
        {
            // Demo builds skip mod loading entirely.
            Helpers.isDemo = Helpers.isDemoCheck();

            if (!Helpers.isDemo)
            {
                string modFolder = String.Empty;
                Helpers.ParseCommandline(args, "-mod", out modFolder);

                // Mod data is read only when the manifest loads and a -mod value was given, and
                // the mod name and path are recorded only if its data file loads.
                if (Constants.GetManifestDictionary(modFolder))
                {
                    if (!String.IsNullOrEmpty(modFolder))
                    {
                        string modpath = StorageManager.GetModFullPath(modFolder);
                        string description; string modname; string modfilename;
                        if (Helpers.LoadModDataFile(modpath, out description, out modname, out modfilename))
                        {
                            Constants.loadedModName = modname;
                            Constants.loadedModPath = modpath;
                        }
                    }
                }
            }

            Constants.InitializeVariables();
            Constants.optionsData = StorageManager.LoadOptions();
            
            screenManager = new ScreenManager(args);
            screenManager.AddScreen(new LoadScreen());

            // Each pass feeds the last frame's time to the screen manager; the loop ends when the
            // window closes.
            while (screenManager.App.IsOpened())
            {
                float elapsedtime = screenManager.App.GetFrameTime();
                screenManager.Update(elapsedtime);
            }
        }

        public void Dispose()
        {
            // Killing the current process means nothing after the using block in Main gets to run.
            Process.GetCurrentProcess().Kill();
        }
    }

    /// <summary>
    /// Untyped event payload whose numbered fields mean whatever each event decides, as with the
    /// kill event handed to every bomb.
    /// </summary>
    public class GenericArgs : EventArgs
    {
        public int int01;
        public int int02;
        public int int03;
        public int int04;
        public int int05;
        public int int06;
        public float float01;
        public string string01;
        public bool bool01;
    }
}
