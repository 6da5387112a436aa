/*
 * Checks what is loaded at start: a mod manifest overriding default constants, the demo refusing
 * mods, the names file, sound cue files and saved options. Each test enters a fresh folder, writes
 * the files it needs there, runs the loader, and reads the resulting values or console messages.
 * Constants are static and shared, so a test that loads a mod restores the defaults in finally.
 */
using System;
using System.Linq;
using Xunit;

namespace TalnoNo.Tests
{
    /// <summary>
    /// The start: mods, the name and sound data files, and the saved options.
    /// </summary>
    [Collection("game")]
    public class StartTests
    {
        [Fact]
        public void ModManifestOverridesDefaultsAndDropsCommentLines()
        {
            TestWorld.Enter();
            // The first DEFAULTVICTORYPOINTS wins and the repeat is reported; the line starting
            // with // is skipped, so VICTORYPOINTS_SHORT keeps 2000; the line with a trailing //
            // note is not applied either, so VICTORYPOINTS_LONG keeps 20000.
            TestWorld.Write("mods/bigmap/manifest.txt", "DEFAULTVICTORYPOINTS 123\n// VICTORYPOINTS_SHORT 7\nVICTORYPOINTS_LONG 99 // note\nDEFAULTVICTORYPOINTS 5\n");
            // The flag is cleared so the mod loads, then set back in finally.
            Helpers.isDemo = false;
            try
            {
                Assert.True(Constants.GetManifestDictionary("bigmap"));
                Constants.InitializeVariables();
                Assert.Equal(123, Constants.DEFAULTVICTORYPOINTS);
                Assert.Equal(2000, Constants.VICTORYPOINTS_SHORT);
                Assert.Equal(20000, Constants.VICTORYPOINTS_LONG);
                Assert.Contains(Assets.screenManager.console.Messages, m => m.Contains("duplicate parameter: DEFAULTVICTORYPOINTS"));
            }
            finally
            {
                // Puts the default values back for later tests, since the constants outlive this
                // test.
                Constants.GetManifestDictionary(string.Empty);
                Constants.InitializeVariables();
                Helpers.isDemo = true;
            }
        }

        [Fact]
        public void TheDemoIgnoresMods()
        {
            TestWorld.Enter();
            TestWorld.Write("mods/bigmap/manifest.txt", "DEFAULTVICTORYPOINTS 123\n");
            // The flag comes from isDemoCheck, and the test needs it to report a demo here.
            Helpers.isDemo = Helpers.isDemoCheck();
            Assert.True(Helpers.isDemo);
            // In the demo the mod is not loaded, so the default of 6000 stays.
            Assert.False(Constants.GetManifestDictionary("bigmap"));
            Constants.InitializeVariables();
            Assert.Equal(6000, Constants.DEFAULTVICTORYPOINTS);
        }

        [Fact]
        public void NamesFileGivesNamesAndReportsBrokenFiles()
        {
            TestWorld.Enter();
            // A category's name and its opening bracket may share a line or not; the name
            // generated joins the adjective before the animal.
            TestWorld.Write("content/data/names.txt", "animal\n{\nfox\n}\nadjective {\nred\n}\n");
            NameGenerator names = new NameGenerator();
            Assert.Equal("redfox", names.GenerateOperationName());

            // Names differing only in case count as duplicate categories.
            TestWorld.Write("content/data/names.txt", "animal { fox }\nAnimal { owl }\n");
            new NameGenerator();
            Assert.Contains("Error: content/data/names.txt has duplicate name categories.", Assets.screenManager.console.Messages);

            TestWorld.Write("content/data/names.txt", "animal { fox ");
            new NameGenerator();
            Assert.Contains("Error: content/data/names.txt has a missing end bracket.", Assets.screenManager.console.Messages);
        }

        [Fact]
        public void CueFilesMapCuesToSoundsAndReportUnknownSounds()
        {
            TestWorld.Enter();
            // The shipped sound files are copied, so two of boom's files resolve and one does not.
            TestWorld.CopyContent("sounds");
            TestWorld.Write("content/data/test.sounds", "boom\n{\nexplosion1\nexplosion2\nnosuchsound\n}\nclick { click }\n");
            AudioManager audio = new AudioManager();
            Assets.screenManager.audiomanager = audio;
            audio.GenerateListing();
            audio.InitializeSoundBuffer();
            // Every listed file is loaded into its buffer before Initialize reads the cue file.
            for (int i = 0; i < audio.RawFileNames.Length; i++)
                audio.LoadSoundBuffer(i);
            audio.Initialize();

            Assert.Contains("Audio error: sound shader \"boom\" cannot find audio file \"nosuchsound\"", Assets.screenManager.console.Messages);
            // A missing file is reported but boom still resolves; an unknown cue gives null.
            Assert.NotNull(audio.GetSound("boom"));
            Assert.Null(audio.GetSound("whistle"));
        }

        [Fact]
        public void OptionsAreSavedAndReadBack()
        {
            TestWorld.Enter();
            // Options are read from the fresh config folder that TestWorld points XDG_CONFIG_HOME
            // at.
            OptionsData options = StorageManager.LoadOptions();
            options.musicVolume = 17;
            options.p2_next = 3;
            Assert.True(StorageManager.SaveOptions(options));
            OptionsData read = StorageManager.LoadOptions();
            Assert.Equal(17, read.musicVolume);
            Assert.Equal(3, read.p2_next);
        }
    }
}
