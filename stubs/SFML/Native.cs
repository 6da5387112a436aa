// Replacement for SFML.Net 1.6 over CSFML 2.5: P/Invoke declarations for Debian's CSFML 2.5 shared libraries.
using System;
using System.Runtime.InteropServices;

namespace SFML
{
    internal static class Native
    {
        private const string Gfx = "libcsfml-graphics.so.2.5";
        private const string Win = "libcsfml-window.so.2.5";
        private const string Aud = "libcsfml-audio.so.2.5";
        private const string Sys = "libcsfml-system.so.2.5";
        private const CallingConvention C = CallingConvention.Cdecl;

        [StructLayout(LayoutKind.Sequential)]
        internal struct Vec2f
        {
            public float X, Y;

            public Vec2f(float x, float y)
            {
                X = x;
                Y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct Vec2i
        {
            public int X, Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct Vec2u
        {
            public uint X, Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct IntRectN
        {
            public int Left, Top, Width, Height;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct FloatRectN
        {
            public float Left, Top, Width, Height;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct ColorN
        {
            public byte R, G, B, A;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct VideoModeN
        {
            public uint Width, Height, BitsPerPixel;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct ContextSettings
        {
            public uint DepthBits, StencilBits, AntialiasingLevel, MajorVersion, MinorVersion, AttributeFlags;
            public int SRgbCapable;
        }

        // sfRenderStates: sfBlendMode (6 ints), sfTransform (9 floats), texture*, shader* (80 bytes on 64-bit).
        [StructLayout(LayoutKind.Sequential)]
        internal struct RenderStates
        {
            public int ColorSrc, ColorDst, ColorEq, AlphaSrc, AlphaDst, AlphaEq;
            public float M0, M1, M2, M3, M4, M5, M6, M7, M8;
            public IntPtr Texture;
            public IntPtr Shader;
        }

        // sfEvent is a union: 4-byte type followed by the payload (24 bytes in CSFML 2.5; 32 reserved here).
        [StructLayout(LayoutKind.Explicit, Size = 32)]
        internal struct Event
        {
            [FieldOffset(0)] public int Type;
            [FieldOffset(4)] public int I4;
            [FieldOffset(8)] public float F8;
        }

        internal const int EvtClosed = 0, EvtTextEntered = 4, EvtKeyPressed = 5, EvtMouseWheelScrolled = 8,
            EvtMouseButtonPressed = 9;

        // sfBlendFactor / sfBlendEquation values
        internal const int One = 1, SrcAlpha = 6, OneMinusSrcAlpha = 7, EqAdd = 0;

        internal static uint[] Utf32(string s)
        {
            s = s ?? "";
            uint[] buf = new uint[s.Length + 1];
            int n = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (char.IsHighSurrogate(s[i]) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
                {
                    buf[n++] = (uint)char.ConvertToUtf32(s[i], s[i + 1]);
                    i++;
                }
                else
                {
                    buf[n++] = s[i];
                }
            }
            buf[n] = 0;
            return buf;
        }

        // System
        [DllImport(Sys, CallingConvention = C)] internal static extern IntPtr sfClock_create();
        [DllImport(Sys, CallingConvention = C)] internal static extern long sfClock_restart(IntPtr clock);

        // Window
        [DllImport(Win, CallingConvention = C)] internal static extern bool sfKeyboard_isKeyPressed(int key);
        [DllImport(Win, CallingConvention = C)] internal static extern bool sfMouse_isButtonPressed(int button);

        // Graphics: render window
        [DllImport(Gfx, CallingConvention = C)] internal static extern IntPtr sfRenderWindow_createUnicode(VideoModeN mode, uint[] title, uint style, ref ContextSettings settings);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfRenderWindow_close(IntPtr w);
        [DllImport(Gfx, CallingConvention = C)] internal static extern bool sfRenderWindow_isOpen(IntPtr w);
        [DllImport(Gfx, CallingConvention = C)] internal static extern bool sfRenderWindow_pollEvent(IntPtr w, out Event e);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfRenderWindow_setVerticalSyncEnabled(IntPtr w, bool enabled);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfRenderWindow_setFramerateLimit(IntPtr w, uint limit);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfRenderWindow_display(IntPtr w);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfRenderWindow_clear(IntPtr w, ColorN color);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfRenderWindow_drawSprite(IntPtr w, IntPtr sprite, ref RenderStates states);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfRenderWindow_drawText(IntPtr w, IntPtr text, ref RenderStates states);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfRenderWindow_resetGLStates(IntPtr w);
        [DllImport(Gfx, CallingConvention = C)] internal static extern Vec2i sfMouse_getPositionRenderWindow(IntPtr w);

        // Graphics: image, texture, font
        [DllImport(Gfx, CallingConvention = C)] internal static extern IntPtr sfTexture_createFromFile(string filename, IntPtr area);
        [DllImport(Gfx, CallingConvention = C)] internal static extern Vec2u sfTexture_getSize(IntPtr texture);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfTexture_setSmooth(IntPtr texture, bool smooth);
        [DllImport(Gfx, CallingConvention = C)] internal static extern bool sfTexture_isSmooth(IntPtr texture);
        [DllImport(Gfx, CallingConvention = C)] internal static extern IntPtr sfFont_createFromFile(string filename);

        // Graphics: sprite
        [DllImport(Gfx, CallingConvention = C)] internal static extern IntPtr sfSprite_create();
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfSprite_setPosition(IntPtr sprite, Vec2f position);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfSprite_setRotation(IntPtr sprite, float angle);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfSprite_setScale(IntPtr sprite, Vec2f scale);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfSprite_setOrigin(IntPtr sprite, Vec2f origin);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfSprite_setTexture(IntPtr sprite, IntPtr texture, bool resetRect);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfSprite_setTextureRect(IntPtr sprite, IntRectN rect);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfSprite_setColor(IntPtr sprite, ColorN color);

        // Graphics: text
        [DllImport(Gfx, CallingConvention = C)] internal static extern IntPtr sfText_create();
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfText_setPosition(IntPtr text, Vec2f position);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfText_setRotation(IntPtr text, float angle);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfText_setScale(IntPtr text, Vec2f scale);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfText_setOrigin(IntPtr text, Vec2f origin);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfText_setUnicodeString(IntPtr text, uint[] str);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfText_setFont(IntPtr text, IntPtr font);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfText_setCharacterSize(IntPtr text, uint size);
        [DllImport(Gfx, CallingConvention = C)] internal static extern void sfText_setFillColor(IntPtr text, ColorN color);
        [DllImport(Gfx, CallingConvention = C)] internal static extern FloatRectN sfText_getGlobalBounds(IntPtr text);

        // Audio
        [DllImport(Aud, CallingConvention = C)] internal static extern IntPtr sfSoundBuffer_createFromFile(string filename);
        [DllImport(Aud, CallingConvention = C)] internal static extern IntPtr sfSound_create();
        [DllImport(Aud, CallingConvention = C)] internal static extern void sfSound_play(IntPtr sound);
        [DllImport(Aud, CallingConvention = C)] internal static extern void sfSound_stop(IntPtr sound);
        [DllImport(Aud, CallingConvention = C)] internal static extern void sfSound_setBuffer(IntPtr sound, IntPtr buffer);
        [DllImport(Aud, CallingConvention = C)] internal static extern void sfSound_setLoop(IntPtr sound, bool loop);
        [DllImport(Aud, CallingConvention = C)] internal static extern bool sfSound_getLoop(IntPtr sound);
        [DllImport(Aud, CallingConvention = C)] internal static extern int sfSound_getStatus(IntPtr sound);
        [DllImport(Aud, CallingConvention = C)] internal static extern void sfSound_setPitch(IntPtr sound, float pitch);
        [DllImport(Aud, CallingConvention = C)] internal static extern float sfSound_getPitch(IntPtr sound);
        [DllImport(Aud, CallingConvention = C)] internal static extern void sfSound_setVolume(IntPtr sound, float volume);
        [DllImport(Aud, CallingConvention = C)] internal static extern float sfSound_getVolume(IntPtr sound);
        [DllImport(Aud, CallingConvention = C)] internal static extern IntPtr sfMusic_createFromFile(string filename);
        [DllImport(Aud, CallingConvention = C)] internal static extern void sfMusic_play(IntPtr music);
        [DllImport(Aud, CallingConvention = C)] internal static extern void sfMusic_stop(IntPtr music);
        [DllImport(Aud, CallingConvention = C)] internal static extern void sfMusic_setLoop(IntPtr music, bool loop);
        [DllImport(Aud, CallingConvention = C)] internal static extern bool sfMusic_getLoop(IntPtr music);
        [DllImport(Aud, CallingConvention = C)] internal static extern int sfMusic_getStatus(IntPtr music);
        [DllImport(Aud, CallingConvention = C)] internal static extern void sfMusic_setVolume(IntPtr music, float volume);
        [DllImport(Aud, CallingConvention = C)] internal static extern float sfMusic_getVolume(IntPtr music);
    }
}
