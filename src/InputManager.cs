using System;
using System.Collections.Generic;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    /// <summary>
    /// The keyboard and mouse as the screens read them: what was pressed this frame, what is held,
    /// where the mouse is, and each player's bindings from the options.
    /// </summary>
    public class InputManager
    {
        /// <summary>
        /// Binding codes stored in OptionsData: 0 unbound, 1 right mouse, 2 left mouse, 3 middle
        /// mouse, 4 wheel up, 5 wheel down.
        /// </summary>
        const int CODE_RIGHTMOUSE = 1;
        const int CODE_LEFTMOUSE = 2;
        const int CODE_MIDDLEMOUSE = 3;
        const int CODE_WHEELUP = 4;
        const int CODE_WHEELDOWN = 5;

        RenderWindow app;
        HashSet<KeyCode> pressedKeys = new HashSet<KeyCode>();
        HashSet<MouseButton> pressedButtons = new HashSet<MouseButton>();
        int wheelDelta;
        Point mousePos = new Point(0, 0);
        bool mouseHasMoved;

        /// <summary>
        /// Text typed this frame.
        /// </summary>
        public string TypedText { get; private set; }

        public InputManager(RenderWindow app)
        {
            this.app = app;
            app.KeyPressed += OnKeyPressed;
            app.MouseButtonPressed += OnMouseButtonPressed;
            app.MouseWheelMoved += OnMouseWheelMoved;
            app.TextEntered += OnTextEntered;
        }

        /// <summary>
        /// Forgets last frame's presses; call before the window's events are dispatched.
        /// </summary>
        public void BeginFrame()
        {
            pressedKeys.Clear();
            pressedButtons.Clear();
            wheelDelta = 0;
            TypedText = string.Empty;
        }

        /// <summary>
        /// Reads the mouse position after the events are dispatched.
        /// </summary>
        public void Update()
        {
            int x = app.Input.GetMouseX();
            int y = app.Input.GetMouseY();
            mouseHasMoved = x != mousePos.X || y != mousePos.Y;
            mousePos = new Point(x, y);
        }

        void OnKeyPressed(object sender, KeyEventArgs e)
        {
            pressedKeys.Add(e.Code);
        }

        void OnMouseButtonPressed(object sender, MouseButtonEventArgs e)
        {
            pressedButtons.Add(e.Button);
        }

        void OnMouseWheelMoved(object sender, MouseWheelEventArgs e)
        {
            wheelDelta += e.Delta;
        }

        void OnTextEntered(object sender, TextEventArgs e)
        {
            TypedText += e.Unicode;
        }

        bool Pressed(KeyCode key)
        {
            return pressedKeys.Contains(key);
        }

        bool Held(KeyCode key)
        {
            return app.Input.IsKeyDown(key);
        }

        public Point MousePos { get { return new Point(mousePos.X, mousePos.Y); } }

        /// <summary>
        /// Every player points with the one mouse.
        /// </summary>
        public Point GetMousePos(int player)
        {
            return MousePos;
        }

        public bool MouseHasMoved { get { return mouseHasMoved; } }
        public bool MouseLeftClick { get { return pressedButtons.Contains(MouseButton.Left); } }
        public bool MouseRightClick { get { return pressedButtons.Contains(MouseButton.Right); } }
        public bool MouseMiddleClick { get { return pressedButtons.Contains(MouseButton.Middle); } }
        public bool MouseLeftHeld { get { return app.Input.IsMouseButtonDown(MouseButton.Left); } }
        public bool MouseWheelUp { get { return wheelDelta > 0; } }
        public bool MouseWheelDown { get { return wheelDelta < 0; } }

        public bool Press0 { get { return Pressed(KeyCode.Num0); } }
        public bool Press1 { get { return Pressed(KeyCode.Num1); } }
        public bool Press2 { get { return Pressed(KeyCode.Num2); } }
        public bool Press3 { get { return Pressed(KeyCode.Num3); } }
        public bool Press4 { get { return Pressed(KeyCode.Num4); } }
        public bool Press5 { get { return Pressed(KeyCode.Num5); } }
        public bool Press6 { get { return Pressed(KeyCode.Num6); } }
        public bool Press7 { get { return Pressed(KeyCode.Num7); } }
        public bool Press8 { get { return Pressed(KeyCode.Num8); } }
        public bool Press9 { get { return Pressed(KeyCode.Num9); } }
        public bool PressBackslash { get { return Pressed(KeyCode.BackSlash); } }
        public bool PressBracketLeft { get { return Pressed(KeyCode.LBracket); } }
        public bool PressBracketRight { get { return Pressed(KeyCode.RBracket); } }
        public bool PressDown { get { return Pressed(KeyCode.Down); } }
        public bool PressLeft { get { return Pressed(KeyCode.Left); } }
        public bool PressRight { get { return Pressed(KeyCode.Right); } }
        public bool PressEnd { get { return Pressed(KeyCode.End); } }
        public bool PressHome { get { return Pressed(KeyCode.Home); } }
        public bool PressEnter { get { return Pressed(KeyCode.Return); } }
        public bool PressEsc { get { return Pressed(KeyCode.Escape); } }
        public bool PressSpacebar { get { return Pressed(KeyCode.Space); } }
        public bool PressPause { get { return Pressed(KeyCode.Pause); } }
        public bool PressF5 { get { return Pressed(KeyCode.F5); } }
        public bool PressF9 { get { return Pressed(KeyCode.F9); } }
        public bool PressF11 { get { return Pressed(KeyCode.F11); } }
        public bool PressF12 { get { return Pressed(KeyCode.F12); } }
        public bool PressK { get { return Pressed(KeyCode.K); } }
        public bool PressP { get { return Pressed(KeyCode.P); } }
        public bool PressT { get { return Pressed(KeyCode.T); } }
        public bool PressX { get { return Pressed(KeyCode.X); } }
        public bool PressZ { get { return Pressed(KeyCode.Z); } }
        public bool PressMinus { get { return Pressed(KeyCode.Dash) || Pressed(KeyCode.Subtract); } }
        public bool PressPlus { get { return Pressed(KeyCode.Equal) || Pressed(KeyCode.Add); } }
        public bool PressNum2 { get { return Pressed(KeyCode.Numpad2); } }
        public bool PressNum4 { get { return Pressed(KeyCode.Numpad4); } }
        public bool PressNum5 { get { return Pressed(KeyCode.Numpad5); } }
        public bool PressNum6 { get { return Pressed(KeyCode.Numpad6); } }
        public bool PressNum8 { get { return Pressed(KeyCode.Numpad8); } }

        public bool Hold0 { get { return Held(KeyCode.Num0); } }
        public bool Hold1 { get { return Held(KeyCode.Num1); } }
        public bool Hold2 { get { return Held(KeyCode.Num2); } }
        public bool Hold3 { get { return Held(KeyCode.Num3); } }
        public bool Hold4 { get { return Held(KeyCode.Num4); } }
        public bool Hold5 { get { return Held(KeyCode.Num5); } }
        public bool Hold6 { get { return Held(KeyCode.Num6); } }
        public bool Hold7 { get { return Held(KeyCode.Num7); } }
        public bool Hold8 { get { return Held(KeyCode.Num8); } }
        public bool Hold9 { get { return Held(KeyCode.Num9); } }
        public bool HoldBracketLeft { get { return Held(KeyCode.LBracket); } }
        public bool HoldBracketRight { get { return Held(KeyCode.RBracket); } }
        public bool HoldControl { get { return Held(KeyCode.LControl) || Held(KeyCode.RControl); } }
        public bool HoldShift { get { return Held(KeyCode.LShift) || Held(KeyCode.RShift); } }

        /// <summary>
        /// How many players' controls are read.
        /// </summary>
        public int GetControltypeCount { get { return Constants.optionsData.playerCount; } }

        /// <summary>
        /// Whether the input bound to the code was pressed this frame.
        /// </summary>
        bool CodePressed(int code)
        {
            switch (code)
            {
                case CODE_RIGHTMOUSE: return MouseRightClick;
                case CODE_LEFTMOUSE: return MouseLeftClick;
                case CODE_MIDDLEMOUSE: return MouseMiddleClick;
                case CODE_WHEELUP: return MouseWheelUp;
                case CODE_WHEELDOWN: return MouseWheelDown;
            }
            return false;
        }

        /// <summary>
        /// The player's binding: 0 select and place (the options' action code), 1 order (the
        /// deselect code), 2 previous, 3 next, 4 deselect (the select code). Every player after
        /// the first reads the p2_ set.
        /// </summary>
        public static int GetBinding(int player, int which)
        {
            OptionsData o = Constants.optionsData;
            switch (which)
            {
                case 0: return player == 0 ? o.p1_action : o.p2_action;
                case 1: return player == 0 ? o.p1_deselect : o.p2_deselect;
                case 2: return player == 0 ? o.p1_prev : o.p2_prev;
                case 3: return player == 0 ? o.p1_next : o.p2_next;
                default: return player == 0 ? o.p1_select : o.p2_select;
            }
        }

        /// <summary>
        /// Stores the player's binding, numbered as GetBinding numbers them.
        /// </summary>
        public static void SetBinding(int player, int which, int code)
        {
            OptionsData o = Constants.optionsData;
            switch (which)
            {
                case 0: if (player == 0) o.p1_action = code; else o.p2_action = code; break;
                case 1: if (player == 0) o.p1_deselect = code; else o.p2_deselect = code; break;
                case 2: if (player == 0) o.p1_prev = code; else o.p2_prev = code; break;
                case 3: if (player == 0) o.p1_next = code; else o.p2_next = code; break;
                default: if (player == 0) o.p1_select = code; else o.p2_select = code; break;
            }
        }

        /// <summary>
        /// The player pressed the button that selects and places.
        /// </summary>
        public bool OnSelectPress(int player) { return CodePressed(GetBinding(player, 0)); }

        /// <summary>
        /// The player pressed the button that gives a unit its order in action.
        /// </summary>
        public bool ActionPress(int player) { return CodePressed(GetBinding(player, 1)); }
        public bool PreviousPress(int player) { return CodePressed(GetBinding(player, 2)); }
        public bool NextPress(int player) { return CodePressed(GetBinding(player, 3)); }
        public bool DeselectPress(int player) { return CodePressed(GetBinding(player, 4)); }

        /// <summary>
        /// The index of the first player who pressed select this frame, or -1.
        /// </summary>
        public int SelectPress { get { return FirstPlayer(OnSelectPress); } }

        /// <summary>
        /// The index of the first player who pressed the order button this frame, or -1.
        /// </summary>
        public int GetActionPress { get { return FirstPlayer(ActionPress); } }

        int FirstPlayer(Func<int, bool> pressed)
        {
            for (int i = 0; i < GetControltypeCount; i++)
            {
                if (pressed(i))
                    return i;
            }
            return -1;
        }
    }
}
