// Replacement for SFML.Net 1.6 over CSFML 2.5: SFML.Graphics types (vectors, colors, rects, images, fonts, sprites, text, render window).
using System;
using System.IO;
using SFML.Window;

namespace SFML.Graphics
{
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X + b.X, a.Y + b.Y);
        }

        public static Vector2 operator -(Vector2 a, Vector2 b)
        {
            return new Vector2(a.X - b.X, a.Y - b.Y);
        }

        public static Vector2 operator *(Vector2 v, float f)
        {
            return new Vector2(v.X * f, v.Y * f);
        }

        internal Native.Vec2f ToNative()
        {
            return new Native.Vec2f(X, Y);
        }
    }

    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(Color color)
            : this(color.R, color.G, color.B, color.A)
        {
        }

        public Color(byte r, byte g, byte b)
            : this(r, g, b, 255)
        {
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color White = new Color(255, 255, 255);
        public static readonly Color Red = new Color(255, 0, 0);
        public static readonly Color Green = new Color(0, 255, 0);
        public static readonly Color Yellow = new Color(255, 255, 0);

        internal Native.ColorN ToNative()
        {
            Native.ColorN c;
            c.R = R;
            c.G = G;
            c.B = B;
            c.A = A;
            return c;
        }
    }

    // SFML 1.6 rectangles are given by their four edges, not by a size.
    public struct IntRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public IntRect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Width
        {
            get { return Right - Left; }
        }

        public int Height
        {
            get { return Bottom - Top; }
        }
    }

    /// <summary>
    /// Only Right and Bottom exist here, unlike SFML 1.6's FloatRect with all four edges. GetRect
    /// fills them as left plus width and top plus height, so bounds at left 10, top 20, size 100 by
    /// 30 give Right 110 and Bottom 50.
    /// </summary>
    public struct FloatRect
    {
        public float Right;
        public float Bottom;
    }

    /// <summary>
    /// Only Alpha and Add exist here, while SFML 1.6 also had Multiply and None.
    /// </summary>
    public enum BlendMode
    {
        Alpha,
        Add
    }

    // The drawable image of SFML 1.6, held on the GPU as an sfTexture.
    public class Image
    {
        internal IntPtr Texture;
        private readonly uint width;
        private readonly uint height;

        public Image(string filename)
        {
            if (filename == null || !File.Exists(filename))
            {
                throw new Exception("Failed to load image from file \"" + filename + "\" (file not found)");
            }
            Texture = Native.sfTexture_createFromFile(filename, IntPtr.Zero);
            if (Texture == IntPtr.Zero)
            {
                throw new Exception("Failed to load image from file \"" + filename + "\"");
            }
            Native.Vec2u size = Native.sfTexture_getSize(Texture);
            width = size.X;
            height = size.Y;
        }

        public uint Width
        {
            get { return width; }
        }

        public uint Height
        {
            get { return height; }
        }

        /// <summary>
        /// A new Image starts unsmoothed here, because CSFML 2 textures start that way, whereas
        /// SFML 1.6 images were smoothed by default. Set Smooth to true to get the 1.6 look.
        /// </summary>
        public bool Smooth
        {
            get { return Texture != IntPtr.Zero && Native.sfTexture_isSmooth(Texture); }
            set
            {
                if (Texture != IntPtr.Zero)
                {
                    Native.sfTexture_setSmooth(Texture, value);
                }
            }
        }
    }

    public class Font
    {
        internal IntPtr Handle;
        private static Font defaultFont;
        private const string DefaultFontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        public Font(string filename)
        {
            if (filename == null || !File.Exists(filename))
            {
                throw new Exception("Failed to load font from file \"" + filename + "\" (file not found)");
            }
            Handle = Native.sfFont_createFromFile(filename);
            if (Handle == IntPtr.Zero)
            {
                throw new Exception("Failed to load font from file \"" + filename + "\"");
            }
        }

        // Stands in for SFML 1.6's built-in font when a String2D has none.
        internal static Font Default
        {
            get
            {
                // If the DejaVu file is missing, this returns null. String2D then sets no font and
                // draws nothing, where SFML 1.6 always had its built-in font to fall back on.
                if (defaultFont == null && File.Exists(DefaultFontFile))
                {
                    defaultFont = new Font(DefaultFontFile);
                }
                return defaultFont;
            }
        }
    }

    public abstract class Drawable
    {
        private float rotation;

        public Vector2 Position { get; set; }

        // Degrees, counter-clockwise on screen as in SFML 1.6, kept in [0, 360).
        public float Rotation
        {
            get { return rotation; }
            set
            {
                rotation = value % 360f;
                if (rotation < 0)
                {
                    rotation += 360f;
                }
            }
        }

        public Vector2 Scale { get; set; } = new Vector2(1, 1);

        public Vector2 Center { get; set; }

        public Color Color { get; set; } = Color.White;

        public BlendMode BlendMode { get; set; } = BlendMode.Alpha;

        internal abstract void Render(IntPtr window, ref Native.RenderStates states);
    }

    public class Sprite : Drawable
    {
        private IntPtr handle;
        private Image image;
        private IntRect subRect;

        public Sprite()
        {
            handle = Native.sfSprite_create();
        }

        public Sprite(Image image)
            : this()
        {
            Image = image;
        }

        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                if (image != null && (subRect.Width == 0 || subRect.Height == 0))
                {
                    subRect = new IntRect(0, 0, (int)image.Width, (int)image.Height);
                }
            }
        }

        public IntRect SubRect
        {
            get { return subRect; }
            set { subRect = value; }
        }

        internal override void Render(IntPtr window, ref Native.RenderStates states)
        {
            if (image == null || image.Texture == IntPtr.Zero)
            {
                return;
            }
            Native.sfSprite_setTexture(handle, image.Texture, false);
            Native.IntRectN r;
            r.Left = subRect.Left;
            r.Top = subRect.Top;
            r.Width = subRect.Width;
            r.Height = subRect.Height;
            Native.sfSprite_setTextureRect(handle, r);
            Native.sfSprite_setPosition(handle, Position.ToNative());
            Native.sfSprite_setRotation(handle, -Rotation);
            Native.sfSprite_setScale(handle, Scale.ToNative());
            Native.sfSprite_setOrigin(handle, Center.ToNative());
            Native.sfSprite_setColor(handle, Color.ToNative());
            Native.sfRenderWindow_drawSprite(window, handle, ref states);
        }
    }

    // SFML 1.6's drawable text.
    public class String2D : Drawable
    {
        private IntPtr handle;
        private string text = "";
        private Font font;
        private float size = 30;

        public String2D()
        {
            handle = Native.sfText_create();
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? "";
                Native.sfText_setUnicodeString(handle, Native.Utf32(text));
            }
        }

        public Font Font
        {
            get { return font; }
            set { font = value; }
        }

        public float Size
        {
            get { return size; }
            set { size = value; }
        }

        public FloatRect GetRect()
        {
            Apply();
            Native.FloatRectN b = Native.sfText_getGlobalBounds(handle);
            FloatRect r;
            r.Right = b.Left + b.Width;
            r.Bottom = b.Top + b.Height;
            return r;
        }

        private bool Apply()
        {
            Font f = font ?? Font.Default;
            if (f == null || f.Handle == IntPtr.Zero)
            {
                Native.sfText_setFont(handle, IntPtr.Zero);
                return false;
            }
            Native.sfText_setFont(handle, f.Handle);
            Native.sfText_setCharacterSize(handle, (uint)Math.Max(0, Math.Round(size)));
            Native.sfText_setPosition(handle, Position.ToNative());
            Native.sfText_setRotation(handle, -Rotation);
            Native.sfText_setScale(handle, Scale.ToNative());
            Native.sfText_setOrigin(handle, Center.ToNative());
            Native.sfText_setFillColor(handle, Color.ToNative());
            return true;
        }

        internal override void Render(IntPtr window, ref Native.RenderStates states)
        {
            if (Apply())
            {
                Native.sfRenderWindow_drawText(window, handle, ref states);
            }
        }
    }

    public class RenderWindow
    {
        private IntPtr handle;
        private IntPtr clock;
        private readonly Input input;

        public event EventHandler Closed;
        public event EventHandler<TextEventArgs> TextEntered;
        public event EventHandler<KeyEventArgs> KeyPressed;
        public event EventHandler<MouseWheelEventArgs> MouseWheelMoved;
        public event EventHandler<MouseButtonEventArgs> MouseButtonPressed;

        public RenderWindow(VideoMode mode, string title, Styles style, WindowSettings settings)
        {
            Native.VideoModeN vm;
            vm.Width = mode.Width;
            vm.Height = mode.Height;
            vm.BitsPerPixel = mode.BitsPerPixel;
            Native.ContextSettings cs = new Native.ContextSettings();
            cs.DepthBits = settings.DepthBits;
            cs.StencilBits = settings.StencilBits;
            cs.AntialiasingLevel = settings.AntialiasingLevel;
            cs.MajorVersion = 1;
            cs.MinorVersion = 1;
            handle = Native.sfRenderWindow_createUnicode(vm, Native.Utf32(title), (uint)style, ref cs);
            if (handle == IntPtr.Zero)
            {
                throw new Exception("Failed to create the render window \"" + title + "\"");
            }
            clock = Native.sfClock_create();
            input = new Input(handle);
        }

        public Input Input
        {
            get { return input; }
        }

        public bool IsOpened()
        {
            return handle != IntPtr.Zero && Native.sfRenderWindow_isOpen(handle);
        }

        public void Close()
        {
            Native.sfRenderWindow_close(handle);
        }

        public void Display()
        {
            Native.sfRenderWindow_display(handle);
        }

        public void Clear(Color color)
        {
            Native.sfRenderWindow_clear(handle, color.ToNative());
        }

        public void Draw(Drawable drawable)
        {
            Native.RenderStates states = new Native.RenderStates();
            switch (drawable.BlendMode)
            {
                case BlendMode.Add:
                    SetBlend(ref states, Native.SrcAlpha, Native.One, Native.One, Native.One);
                    break;
                default:
                    SetBlend(ref states, Native.SrcAlpha, Native.OneMinusSrcAlpha, Native.One, Native.OneMinusSrcAlpha);
                    break;
            }
            states.M0 = 1;
            states.M4 = 1;
            states.M8 = 1;
            // SFML 1.6 set its own GL states on every draw; without this, SFML 2's state cache goes stale after raw GL.
            Native.sfRenderWindow_resetGLStates(handle);
            drawable.Render(handle, ref states);
        }

        private static void SetBlend(ref Native.RenderStates s, int colorSrc, int colorDst, int alphaSrc, int alphaDst)
        {
            s.ColorSrc = colorSrc;
            s.ColorDst = colorDst;
            s.ColorEq = Native.EqAdd;
            s.AlphaSrc = alphaSrc;
            s.AlphaDst = alphaDst;
            s.AlphaEq = Native.EqAdd;
        }

        // Seconds elapsed since the previous call.
        public float GetFrameTime()
        {
            // sfClock_restart gives microseconds, so 16667 becomes about 0.0167 seconds. Unlike
            // SFML 1.6, which timed the frame in Display, the clock restarts on every call here,
            // so a second call in the same frame returns nearly zero.
            return Native.sfClock_restart(clock) / 1000000f;
        }

        public void UseVerticalSync(bool enabled)
        {
            Native.sfRenderWindow_setVerticalSyncEnabled(handle, enabled);
        }

        public void SetFramerateLimit(uint limit)
        {
            Native.sfRenderWindow_setFramerateLimit(handle, limit);
        }

        public void DispatchEvents()
        {
            Native.Event e;
            // Only these five kinds are raised. Key releases, mouse moves, resizes, focus changes
            // and the rest are polled and dropped, where SFML.Net 1.6 offered events for them.
            while (handle != IntPtr.Zero && Native.sfRenderWindow_pollEvent(handle, out e))
            {
                switch (e.Type)
                {
                    case Native.EvtClosed:
                        Closed?.Invoke(this, EventArgs.Empty);
                        break;
                    case Native.EvtTextEntered:
                        TextEntered?.Invoke(this, new TextEventArgs { Unicode = CodePointToString(e.I4) });
                        break;
                    case Native.EvtKeyPressed:
                        KeyPressed?.Invoke(this, new KeyEventArgs { Code = (KeyCode)e.I4 });
                        break;
                    case Native.EvtMouseWheelScrolled:
                        // The deprecated sfEvtMouseWheelMoved is sent alongside this one and is ignored.
                        if (e.I4 == 0)
                        {
                            // SFML 1.6 gave an integer delta, so the float offset is rounded. A
                            // fraction that would round to zero, such as 0.3, is sent as 1 (or
                            // -0.3 as -1) so the step is not lost.
                            int delta = (int)Math.Round(e.F8);
                            if (delta == 0 && e.F8 != 0)
                            {
                                delta = Math.Sign(e.F8);
                            }
                            MouseWheelMoved?.Invoke(this, new MouseWheelEventArgs { Delta = delta });
                        }
                        break;
                    case Native.EvtMouseButtonPressed:
                        MouseButtonPressed?.Invoke(this, new MouseButtonEventArgs { Button = (MouseButton)e.I4 });
                        break;
                }
            }
        }

        private static string CodePointToString(int codePoint)
        {
            if (codePoint < 0 || codePoint > 0x10FFFF || (codePoint >= 0xD800 && codePoint <= 0xDFFF))
            {
                return "\uFFFD";
            }
            return char.ConvertFromUtf32(codePoint);
        }
    }
}
