using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace TalnoNo.Tests
{
    /// <summary>
    /// The rules of the side screens that nothing opens: the comic file, the mod culler and the
    /// control panels.
    /// </summary>
    [Collection("game")]
    public class SideScreenTests
    {
        /// <summary>
        /// A 4x4 white PNG.
        /// </summary>
        const string TINYPNG = "iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAYAAACp8Z5+AAAAD0lEQVR4nGP4jwYYSBcAAHg8P8FY7imoAAAAAElFTkSuQmCC";

        static void WriteTexture(string name)
        {
            Directory.CreateDirectory(Path.Combine("content", "textures"));
            File.WriteAllBytes(Path.Combine("content", "textures", name + ".png"), Convert.FromBase64String(TINYPNG));
        }

        static ComicInfo[] Panels(ComicScreen comic)
        {
            return (ComicInfo[])typeof(ComicScreen).GetField("comicArray", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(comic);
        }

        [Fact]
        public void ComicFileGivesPanelsAndCaptions()
        {
            TestWorld.Enter();
            WriteTexture("page");
            TestWorld.Write("content/comics/intro.txt",
                "// the page\npage 0 0 4 4 10 20\n{\n100 200\n0.5\n1.5\n3\n}\n{\n-50 60\n0\n1\n2\n12 34 Hello   there\n}\n");

            ComicScreen comic = new ComicScreen("intro", null);

            Assert.False(comic.IsExiting);
            ComicInfo[] panels = Panels(comic);
            Assert.Equal(2, panels.Length);
            Assert.Equal(200f, panels[0].targetPosition.Y);
            Assert.Equal(0.5f, panels[0].targetAngle);
            Assert.Equal(1.5f, panels[0].targetSize);
            Assert.Null(panels[0].texts);
            Assert.Equal(2f, panels[1].idleTime);
            Assert.Equal("Hello there ", panels[1].texts[0].text);
            Assert.Equal(34f, panels[1].texts[0].position.Y);
        }

        [Fact]
        public void ComicFileErrorsAreReported()
        {
            TestWorld.Enter();
            WriteTexture("page");

            ComicScreen missing = new ComicScreen("nosuchcomic", null);
            Assert.True(missing.IsExiting);
            Assert.Contains("Error: cannot access comic entry: nosuchcomic", Assets.screenManager.console.Messages);

            TestWorld.Write("content/comics/short.txt", "page 0 0 4 4 10\n{\n1 2\n0\n1\n1\n}\n");
            Assert.True(new ComicScreen("short", null).IsExiting);
            Assert.Contains("Error: Comic entry 'short' has bad image data (image #1)", Assets.screenManager.console.Messages);

            TestWorld.Write("content/comics/noimage.txt", "nosuchtexture 0 0 4 4 10 20\n{\n1 2\n0\n1\n1\n}\n");
            Assert.True(new ComicScreen("noimage", null).IsExiting);
            Assert.Contains("Error: Comic entry 'noimage' has missing image.", Assets.screenManager.console.Messages);

            // A bad entry stops the parse; the entries before it are still shown.
            TestWorld.Write("content/comics/badzoom.txt", "page 0 0 4 4 10 20\n{\n1 2\n0\n1\n1\n}\n{\n1 2\n0\nbig\n1\n}\n{\n3 4\n0\n1\n1\n}\n");
            ComicScreen badzoom = new ComicScreen("badzoom", null);
            Assert.False(badzoom.IsExiting);
            Assert.Single(Panels(badzoom));
            Assert.Contains(Assets.screenManager.console.Messages, m => m.StartsWith("Error: comic entry has bad zoom: badzoom"));

            TestWorld.Write("content/comics/open.txt", "page 0 0 4 4 10 20\n{\n1 2\n0\n1\n1\n");
            Assert.True(new ComicScreen("open", null).IsExiting);
            Assert.Contains("Error: comic missing end bracket: open", Assets.screenManager.console.Messages);
        }

        [Fact]
        public void ModCullerDeletesFilesThatDifferByAtMostOneKey()
        {
            TestWorld.Enter();
            TestWorld.Write("mods/example_mod/manifest.txt", "DESCRIPTION {\nthe default\n}\nZEDSPEED 1\nHELISPEED 2\nDAYLENGTH 3\n");
            TestWorld.Write("modculler/same.txt", "ZEDSPEED 1\nHELISPEED 2\nDAYLENGTH 3\n");
            TestWorld.Write("modculler/onekey.txt", "ZEDSPEED 9\nHELISPEED 2\nNEWKEY 5\n");
            TestWorld.Write("modculler/twokeys.txt", "ZEDSPEED 9\nHELISPEED 9\n");
            TestWorld.Write("modculler/commented.txt", "ZEDSPEED 9\nHELISPEED 9 // kept apart\n");

            // The culler is internal to the game: made through its type.
            Screen culler = (Screen)Activator.CreateInstance(typeof(Screen).Assembly.GetType("TalnoNo.ModCuller"));
            culler.Initialize();

            Assert.False(File.Exists("modculler/same.txt"));
            Assert.False(File.Exists("modculler/onekey.txt"));
            Assert.True(File.Exists("modculler/twokeys.txt"));
            Assert.False(File.Exists("modculler/commented.txt"));
        }

        [Fact]
        public void TypedNameTakesBackspacesAndStopsAtItsLength()
        {
            Assert.Equal("abde", NameCustomizer.ApplyTyping("ab", "c\bde\r\t"));
            Assert.Equal(string.Empty, NameCustomizer.ApplyTyping("", "\b\b"));
            Assert.Equal(NameCustomizer.MAXLENGTH, NameCustomizer.ApplyTyping("", new string('x', 40)).Length);
        }

        [Fact]
        public void ControlPanelsStepTheirPlayersBindings()
        {
            TestWorld.Enter();
            OptionsData saved = Constants.optionsData;
            Constants.optionsData = new OptionsData();
            try
            {
                ControlPanel mouse = new MousePanel();
                mouse.SetData(0);
                mouse.CycleBinding(0);
                Assert.Equal(3, Constants.optionsData.p1_action);
                mouse.CycleBinding(3);
                Assert.Equal(0, Constants.optionsData.p1_next);

                ControlPanel third = new JoystickPanel();
                third.SetData(2);
                third.CycleBinding(4);
                Assert.Equal(1, Constants.optionsData.p2_select);
                Assert.Equal(0, Constants.optionsData.p1_select);
            }
            finally
            {
                Constants.optionsData = saved;
            }
        }
    }
}
