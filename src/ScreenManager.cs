using System;
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    /// <summary>
    /// Owns the window and the managers, and runs the screen stack each frame: the top screen
    /// gets the input, every screen is updated and drawn, and screens that have finished exiting
    /// are removed and told so.
    /// </summary>
    public class ScreenManager
    {
        public enum MouseCursor
        {
            normal,
            finger
        }

        public RenderWindow App;
        public DrawManager drawmanager;
        public InputManager inputmanager;
        public AudioManager audiomanager;
        public GameConsole console;
        public NameGenerator namegenerator;
        public ParticleManager particlemanager = new ParticleManager();

        List<Screen> screens = new List<Screen>();
        MouseCursor[] cursors = new MouseCursor[Constants.MAXPLAYERS];

        public ScreenManager(string[] args)
        {
            Assets.screenManager = this;

            OptionsData options = Constants.optionsData;
            SFML.Window.Styles style = options.fullscreen ? Styles.Fullscreen : Styles.Titlebar | Styles.Close;
            App = new RenderWindow(new VideoMode((uint)options.VideoWidth, (uint)options.VideoHeight, 32), Resources.gameTitle, style, new WindowSettings(24, 8, 0));
            App.UseVerticalSync(options.vsync);
            if (options.framelimit > 0)
                App.SetFramerateLimit((uint)options.framelimit);
            App.Closed += OnClosed;

            console = new GameConsole();
            drawmanager = new DrawManager(App);
            inputmanager = new InputManager(App);
            audiomanager = new AudioManager();
            namegenerator = new NameGenerator();
        }

        /// <summary>
        /// Puts a screen on top. Safe while the screens are being updated.
        /// </summary>
        public void AddScreen(Screen screen)
        {
            if (screens.Count > 0)
                screens[screens.Count - 1].LostFocus();
            screen.ScreenManager = this;
            screens.Add(screen);
            screen.Initialize();
        }

        /// <summary>
        /// Removes every screen at once, without fading.
        /// </summary>
        public void KillAllScreens()
        {
            screens.Clear();
        }

        public bool IsTopScreen(Screen screen)
        {
            return screens.Count > 0 && screens[screens.Count - 1] == screen;
        }

        public void ChangeCursor(MouseCursor cursor)
        {
            ChangeCursor(cursor, 0);
        }

        public void ChangeCursor(MouseCursor cursor, int player)
        {
            cursors[player] = cursor;
        }

        /// <summary>
        /// Closing the window ends the program.
        /// </summary>
        public void OnClosed(object sender, EventArgs e)
        {
            App.Close();
        }

        public void Update(float elapsedTime)
        {
            inputmanager.BeginFrame();
            App.DispatchEvents();
            if (!App.IsOpened())
                return;
            inputmanager.Update();
            Constants.worldTimer += elapsedTime;
            audiomanager.Update(elapsedTime);

            // A copy, so screens may add screens while they are updated.
            Screen[] current = screens.ToArray();
            Screen top = current.Length > 0 ? current[current.Length - 1] : null;
            foreach (Screen screen in current)
            {
                if (screen == top && !screen.IsExiting)
                    screen.UpdateInput(elapsedTime, inputmanager);
                screen.Update(elapsedTime);
            }

            foreach (Screen screen in current)
            {
                if (screen.IsDone && screens.Remove(screen))
                    screen.Exited();
            }

            App.Clear(Color.Black);
            foreach (Screen screen in screens.ToArray())
                screen.Draw(elapsedTime);
            console.Draw();
            DrawCursor();
            App.Display();
        }

        /// <summary>
        /// A pointing finger is marked by a ring around the pointer.
        /// </summary>
        void DrawCursor()
        {
            if (cursors[0] == MouseCursor.finger)
            {
                Point mouse = inputmanager.MousePos;
                drawmanager.Draw(Sprites.menu.hoverCircle32, new Vector2(mouse.X, mouse.Y), Constants.UICOLOR, 0, 0.6f);
            }
        }

        /// <summary>
        /// Clears every player's unit selection in the open city (the city's ControlBox.DeselectAll).
        /// </summary>
        public void DeselectAllUnits()
        {
            foreach (Screen screen in screens)
            {
                CityScape city = screen as CityScape;
                if (city != null)
                    city.controlBox.DeselectAll();
            }
        }
    }
}
