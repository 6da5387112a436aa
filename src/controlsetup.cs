/*
 * Shows a modal screen where players are added or removed, up to Constants.MAXPLAYERS, with one
 * control panel per player. Every add or remove changes the shared options player count, refreshes
 * which buttons are enabled and rebuilds the panels. Leaving with DONE, F5 or Esc saves the
 * options.
 */
using System;
using System.Collections.Generic;
 
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// Fixed 900 by 500 sheet centred on screen, holding panels 290 pixels apart.
    /// </summary>
    class ControlSetup : Screen
    {
        const int WIDTH = 900;
        const int HEIGHT = 500;
        const int PANELWIDTH = 290;

        private MenuButton[] menuButtons;
        private ControlPanel[] controlPanels; 

        /// <summary>
        /// Buttons sit along the bottom of the sheet. They must be stored in this order, because
        /// UpdateButtonVisibility addresses remove as index 0 and add as index 1.
        /// </summary>
        public ControlSetup()
        {
            Assets.screenManager.audiomanager.PlaySound("whoosh");
            Point center = new Point((int)Helpers.GetScreenCenter().X, (int)Helpers.GetScreenCenter().Y);
            MenuButton donebutton = new MenuButton(center.X + WIDTH / 2 - 95, center.Y + HEIGHT / 2 - 50, 130, 50, OnClickExit);
            donebutton.name = "DONE";
            MenuButton removeplayer = new MenuButton(center.X - 140, center.Y + HEIGHT / 2 - 50, 280, 50, OnRemovePlayer);
            removeplayer.name = "REMOVE PLAYER";
            MenuButton addplayer = new MenuButton(center.X + 140, center.Y + HEIGHT / 2 - 50, 260, 50, OnAddPlayer);
            addplayer.name = "ADD PLAYER";
            menuButtons = new MenuButton[] {removeplayer, addplayer, donebutton };

            UpdateButtonVisibility();
            controlPanels = GeneratePanels();
        }

        /// <summary>
        /// Player 0 always gets a mouse panel, and players 1 and 2 get joystick panels when the
        /// count allows, so at most three panels exist. The row is centred: with a 1280-wide screen
        /// and two panels, the first is at 640 - 290 + 145 = 495 and the second at 785.
        /// </summary>
        private ControlPanel[] GeneratePanels()
        {
            List<ControlPanel> panels = new List<ControlPanel>();
            ControlPanel p1 = new MousePanel();
            p1.SetData(0);
            panels.Add(p1);

            if (Constants.optionsData.playerCount > 1)
            {
                ControlPanel p2 = new JoystickPanel();
                p2.SetData(1);
                panels.Add(p2);
            }

            if (Constants.optionsData.playerCount > 2)
            {
                ControlPanel p3 = new JoystickPanel();
                p3.SetData(2);
                panels.Add(p3);
            }

            Vector2 position = new Vector2(0,0);
            position.X = Constants.optionsData.VideoWidth / 2 - panels.Count / 2f * PANELWIDTH + PANELWIDTH / 2;
            position.Y = Constants.optionsData.VideoHeight / 2 - 170;
            for (int i = 0; i < panels.Count; i++)
            {
                panels[i].SetPosition((int)position.X, (int)position.Y);
                position.X += PANELWIDTH;
            } 

            return panels.ToArray();
        }

        /// <summary>
        /// Remove is disabled at one player and add at the maximum, matching the guards in the two
        /// handlers.
        /// </summary>
        private void UpdateButtonVisibility()
        {
            if (Constants.optionsData.playerCount <= 1)
                menuButtons[0].active = false;
            else
                menuButtons[0].active = true;

            if (Constants.optionsData.playerCount >= Constants.MAXPLAYERS)
                menuButtons[1].active = false;
            else
                menuButtons[1].active = true;
        }

        /// <summary>
        /// Besides lowering the count, clears every unit selection through the screen manager.
        /// </summary>
        void OnRemovePlayer(object sender, EventArgs e)
        {
            if (Constants.optionsData.playerCount <= 1)
                return;
            Constants.optionsData.playerCount--;
            Assets.screenManager.audiomanager.PlaySound("minedelete");
            UpdateButtonVisibility();
            controlPanels = GeneratePanels();
            Assets.screenManager.DeselectAllUnits();
        }

        void OnAddPlayer(object sender, EventArgs e)
        {
            if (Constants.optionsData.playerCount >= Constants.MAXPLAYERS)
                return;
            Constants.optionsData.playerCount++;
            Assets.screenManager.audiomanager.PlaySound("cashbeep", 1.1f);
            UpdateButtonVisibility();
            controlPanels = GeneratePanels(); 
        }

        /// <summary>
        /// Options are written after the screen is told to exit, so a removed or added player
        /// persists.
        /// </summary>
        void OnClickExit(object sender, EventArgs e)
        {
            Assets.screenManager.audiomanager.PlaySound("whoosh");
            ExitScreen();
            StorageManager.SaveOptions(Constants.optionsData);
        }

        /// <summary>
        /// F5 or Esc leaves the same way the DONE button does.
        /// </summary>
        public override void UpdateInput(float elapsedTime, InputManager inputManager)
        {
            if (inputManager.PressF5 || inputManager.PressEsc)
                OnClickExit(null, null);

            for (int i = 0; i < menuButtons.Length; i++)
                menuButtons[i].UpdateInput(elapsedTime, inputManager);

            for (int i = 0; i < controlPanels.Length; i++)
                controlPanels[i].UpdateInput(elapsedTime, inputManager);
        }

        /// <summary>
        /// The fade and the sheet's slide-in both follow the screen's Transition; buttons and
        /// panels get the same offset so they move with the sheet.
        /// </summary>
        public override void Draw(float elapsedTime)
        {
            Assets.screenManager.drawmanager.DrawFade(Helpers.fadeColor(new Color(0, 0, 0, 192), Transition));
            Vector2 center = Helpers.GetScreenCenter();
            Vector2 offset = new Vector2(0, 0);
            offset.Y = Helpers.PopLerp(Constants.optionsData.VideoHeight - (center.Y - HEIGHT / 2), -40, 0, Transition);
            Assets.screenManager.drawmanager.DrawPaper(center.X - WIDTH / 2, center.Y - HEIGHT / 2 + offset.Y, WIDTH, HEIGHT, Constants.PAPERCOLOR);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.fette036, "ADD/REMOVE PLAYERS", new Vector2(center.X, center.Y - HEIGHT / 2 + offset.Y - 30), 
                new Color(212, 212, 212), 0.0f, TextAlign.CenterCenter , 1.2f);

            for (int i = 0; i < menuButtons.Length; i++)  
                menuButtons[i].Draw(offset, 1.0f);

            for (int i = 0; i < controlPanels.Length; i++)
                controlPanels[i].Draw(offset);
        }
    }
}
