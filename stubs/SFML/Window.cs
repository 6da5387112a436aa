// Replacement for SFML.Net 1.6 over CSFML 2.5: SFML.Window types (video mode, styles, settings, keys, input, event arguments).
using System;

namespace SFML.Window
{
    public struct VideoMode
    {
        public uint Width;
        public uint Height;
        public uint BitsPerPixel;

        public VideoMode(uint width, uint height, uint bitsPerPixel)
        {
            Width = width;
            Height = height;
            BitsPerPixel = bitsPerPixel;
        }
    }

    [Flags]
    public enum Styles
    {
        None = 0,
        Titlebar = 1,
        Resize = 2,
        Close = 4,
        Fullscreen = 8
    }

    public struct WindowSettings
    {
        public uint DepthBits;
        public uint StencilBits;
        public uint AntialiasingLevel;

        public WindowSettings(uint depthBits, uint stencilBits, uint antialiasingLevel)
        {
            DepthBits = depthBits;
            StencilBits = stencilBits;
            AntialiasingLevel = antialiasingLevel;
        }
    }

    // SFML.Net 1.6 key names carrying CSFML 2.5 sfKeyCode values.
    public enum KeyCode
    {
        A = 0, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Num0 = 26, Num1, Num2, Num3, Num4, Num5, Num6, Num7, Num8, Num9,
        Escape = 36,
        LControl = 37,
        LShift = 38,
        LAlt = 39,
        LSystem = 40,
        RControl = 41,
        RShift = 42,
        RAlt = 43,
        RSystem = 44,
        Menu = 45,
        LBracket = 46,
        RBracket = 47,
        SemiColon = 48,
        Comma = 49,
        Period = 50,
        Quote = 51,
        Slash = 52,
        BackSlash = 53,
        Tilde = 54,
        Equal = 55,
        Dash = 56,
        Space = 57,
        Return = 58,
        Back = 59,
        Tab = 60,
        PageUp = 61,
        PageDown = 62,
        End = 63,
        Home = 64,
        Insert = 65,
        Delete = 66,
        Add = 67,
        Subtract = 68,
        Multiply = 69,
        Divide = 70,
        Left = 71,
        Right = 72,
        Up = 73,
        Down = 74,
        Numpad0 = 75, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        F1 = 85, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Pause = 100,
        Count = 101
    }

    public enum MouseButton
    {
        Left,
        Right,
        Middle,
        XButton1,
        XButton2
    }

    // Real-time input state of one render window.
    public class Input
    {
        private readonly IntPtr window;

        internal Input(IntPtr window)
        {
            this.window = window;
        }

        /// <summary>
        /// Polls CSFML's global keyboard and mouse-button state, so the window field plays no part
        /// in these two methods; SFML 1.6's Input instead tracked keys and buttons from the events
        /// of its own window.
        /// </summary>
        public bool IsKeyDown(KeyCode key)
        {
            return Native.sfKeyboard_isKeyPressed((int)key);
        }

        public bool IsMouseButtonDown(MouseButton button)
        {
            return Native.sfMouse_isButtonPressed((int)button);
        }

        public int GetMouseX()
        {
            return Native.sfMouse_getPositionRenderWindow(window).X;
        }

        public int GetMouseY()
        {
            return Native.sfMouse_getPositionRenderWindow(window).Y;
        }
    }

    public class TextEventArgs : EventArgs
    {
        public string Unicode;
    }

    public class KeyEventArgs : EventArgs
    {
        public KeyCode Code;
    }

    public class MouseWheelEventArgs : EventArgs
    {
        public int Delta;
    }

    public class MouseButtonEventArgs : EventArgs
    {
        public MouseButton Button;
    }
}
