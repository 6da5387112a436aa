/*
 * Tests of mercenary squads: signing a contract and naming the squad, typed names, the chooser
 * that limits the units sent, and the contract offered once a territory is cleared. Contracts are
 * signed by calling private handlers through Call, and the screen each one opens is read from the
 * top of the screen manager's private list. Button clicks are simulated by PointAt, which feeds
 * one frame of pointer input built by TestWorld.Pointer to a menu screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace TalnoNo.Tests
{
    /// <summary>
    /// Mercenaries: a contract names a squad and puts it on the roster; the chooser picks which
    /// units go on the next mission.
    /// </summary>
    [Collection("game")]
    public class MercTests
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        static void Enter()
        {
            TestWorld.Enter();
            Constants.GetManifestDictionary(string.Empty);
            Constants.InitializeVariables();
        }

        /// <summary>
        /// GdSnipers is created by its type name through reflection.
        /// </summary>
        static Goodie NewSnipers()
        {
            return (Goodie)Activator.CreateInstance(typeof(Goodie).Assembly.GetType("TalnoNo.GdSnipers"));
        }

        static Screen TopScreen()
        {
            List<Screen> screens = (List<Screen>)typeof(ScreenManager).GetField("screens", Private).GetValue(Assets.screenManager);
            return screens[screens.Count - 1];
        }

        /// <summary>
        /// Invokes a private instance method by name; a missing name makes GetMethod return null,
        /// so the call throws.
        /// </summary>
        static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, Private).Invoke(target, args);
        }

        /// <summary>
        /// Signs a snipers contract and returns the NameSelector it opens.
        /// </summary>
        static MenuScreen SignContract(Player player, out MercContract contract)
        {
            contract = new MercContract(NewSnipers(), player);
            Assets.screenManager.AddScreen(contract);
            // OnSign gets the contract itself as sender and must open a NameSelector on top of the
            // stack.
            Call(contract, "OnSign", contract, EventArgs.Empty);
            MenuScreen selector = (MenuScreen)TopScreen();
            Assert.Equal("NameSelector", selector.GetType().Name);
            return selector;
        }

        /// <summary>
        /// One frame of the screen's input with the pointer on the button, clicking or not.
        /// </summary>
        static void PointAt(MenuScreen screen, MenuButton button, bool click)
        {
            InputManager input = click ? TestWorld.Pointer(button.PositionX, button.PositionY, SFML.Window.MouseButton.Left)
                : TestWorld.Pointer(button.PositionX, button.PositionY);
            screen.UpdateInput(0.01f, input);
        }

        [Fact]
        public void TheContractGivesTheSquadTheChosenOrTypedName()
        {
            Enter();
            Player player = new Player(null);
            Assert.True(player.IsGoodieAvailable());

            MercContract contract;
            MenuScreen selector = SignContract(player, out contract);
            MenuButton[] buttons = (MenuButton[])typeof(MenuScreen).GetField("menubuttons", Private).GetValue(selector);
            // Four buttons, the first three carrying generated names.
            Assert.Equal(4, buttons.Length);
            Assert.All(buttons.Take(3), b => Assert.False(String.IsNullOrEmpty(b.name)));
            string generated = buttons[1].name;
            // Five seconds of update run before any input, then the pointer hovers over button 3
            // without a click and clicks button 1.
            selector.Update(5f);
            PointAt(selector, buttons[3], false);
            PointAt(selector, buttons[1], true);

            Assert.True(contract.IsExiting);
            Assert.True(selector.IsExiting);
            // The new squad is added after the existing control mode and is available for
            // missions.
            Assert.Equal(2, player.controlmodes.Length);
            Assert.IsType<SniperMode>(player.controlmodes[1]);
            Assert.Equal(generated, player.controlmodes[1].SquadName);
            Assert.True(player.controlmodes[1].IsAvailable);

            selector = SignContract(player, out contract);
            Call(selector, "OnCustomName", null, EventArgs.Empty);
            NameCustomizer customizer = Assert.IsType<NameCustomizer>(TopScreen());
            // The typed text passes through ApplyTyping; the surrounding spaces are gone in the
            // final squad name.
            typeof(NameCustomizer).GetField("text", Private).SetValue(customizer, NameCustomizer.ApplyTyping(string.Empty, " Night Owls "));
            Call(customizer, "OnOK", null, EventArgs.Empty);

            Assert.True(contract.IsExiting);
            Assert.Equal(3, player.controlmodes.Length);
            Assert.Equal("Night Owls", player.controlmodes[2].SquadName);
        }

        [Fact]
        public void TypedNameTakesBackspacesAndStopsAtItsLength()
        {
            // "c" is added and removed by the backspace, "de" is kept, and the carriage return and
            // tab are dropped, giving "abde"; backspaces on empty text leave it empty.
            Assert.Equal("abde", NameCustomizer.ApplyTyping("ab", "c\bde\r\t"));
            Assert.Equal(string.Empty, NameCustomizer.ApplyTyping("", "\b\b"));
            // 40 characters are cut to MAXLENGTH.
            Assert.Equal(NameCustomizer.MAXLENGTH, NameCustomizer.ApplyTyping("", new string('x', 40)).Length);
        }

        [Fact]
        public void TheChooserSendsAtMostTheLimitAndTheMissionTakesOnlyThose()
        {
            Enter();
            GeoScape geo = new GeoScape(null, Constants.VICTORYPOINTS_SHORT, new bool[Constants.CAMPAIGNMODIFIERNAMES.Length]);
            Player player = geo.player1;
            for (int i = 0; i < Constants.MERCS_MAX + 1; i++)
                NewSnipers().OnPurchase("Squad " + i, player);
            int last = player.controlmodes.Length - 1;
            // MERCS_MAX + 1 purchased squads plus the control mode at index 0 give MERCS_MAX + 2.
            Assert.Equal(Constants.MERCS_MAX + 2, player.controlmodes.Length);

            // Opening it keeps the first MERCS_MAX mercenaries and sends the rest away; the
            // helicopter always goes.
            MercChooser chooser = new MercChooser(player);
            Assert.Equal(Constants.MERCS_MAX, chooser.ChosenCount);
            Assert.False(player.controlmodes[last].IsAvailable);

            // With the limit full the last squad cannot be added and index 0 cannot be removed;
            // dropping squad 1 frees a slot for the last one. With MERCS_MAX = 3, indices 1 to 3
            // start chosen and 2 to 4 end chosen.
            Assert.False(chooser.Toggle(last));
            Assert.False(chooser.Toggle(0));
            Assert.True(chooser.Toggle(1));
            Assert.True(chooser.Toggle(last));
            Assert.Equal(Constants.MERCS_MAX, chooser.ChosenCount);

            CityScape city = new CityScape(geo, 0, MissionType.rescue, 200, 2f);
            city.Initialize();
            ControlMode[] going = (ControlMode[])typeof(ControlBox).GetField("controlModes", Private).GetValue(city.controlBox);
            // The mission's control box holds exactly the available modes, in the player's order.
            Assert.Equal(player.controlmodes.Where(m => m.IsAvailable), going);
            Assert.Contains(player.controlmodes[0], going);
            Assert.Contains(player.controlmodes[last], going);
            Assert.DoesNotContain(player.controlmodes[1], going);

            // The marks are kept in a save.
            geo.AutosaveGame(null, null);
            Player loaded = StorageManager.LoadCampaignData(geo.SaveFilename + StorageManager.AUTOSAVEPREFIX).player;
            Assert.Equal(player.controlmodes.Select(m => m.SquadName + m.IsAvailable), loaded.controlmodes.Select(m => m.SquadName + m.IsAvailable));
        }

        [Fact]
        public void ClearingATerritoryOfZedOffersTheContractItHeld()
        {
            Enter();
            GeoScape geo = new GeoScape(null, Constants.VICTORYPOINTS_SHORT, new bool[Constants.CAMPAIGNMODIFIERNAMES.Length]);
            int territory = Array.FindIndex(geo.Territories, t => !t.IsHumanBase);
            geo.Territories[territory].SetGoodie(NewSnipers());

            // Returning from a mission that cleared the territory of zed opens the contract for
            // its goodie and removes the goodie from the territory.
            geo.ReturnToGeoscape(30, 0, territory, CityScape.VictoryState.allZombiesGone);

            Assert.IsType<MercContract>(TopScreen());
            Assert.Null(geo.Territories[territory].goodie1);
        }
    }
}
