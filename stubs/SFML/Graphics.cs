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

        public static Vector2 operator -(Vector2 v)
        {
            return new Vector2(-v.X, -v.Y);
        }

        public static Vector2 operator *(Vector2 v, float f)
        {
            return new Vector2(v.X * f, v.Y * f);
        }

        public static Vector2 operator *(float f, Vector2 v)
        {
            return new Vector2(v.X * f, v.Y * f);
        }

        public static Vector2 operator /(Vector2 v, float f)
        {
            return new Vector2(v.X / f, v.Y / f);
        }

        public override string ToString()
        {
            return "[Vector2] X(" + X + ") Y(" + Y + ")";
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
        public static readonly Color Blue = new Color(0, 0, 255);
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

    public struct FloatRect
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public FloatRect(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Width
        {
            get { return Right - Left; }
        }

        public float Height
        {
            get { return Bottom - Top; }
        }
    }

    public enum BlendMode
    {
        Alpha,
        Add,
        Multiply,
        None
    }

    // The drawable image of SFML 1.6, held on the GPU as an sfTexture.
    public class Image : IDisposable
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

        public Image(uint width, uint height, Color color)
        {
            IntPtr image = Native.sfImage_createFromColor(width, height, color.ToNative());
            if (image == IntPtr.Zero)
            {
                throw new Exception("Failed to create a " + width + "x" + height + " image");
            }
            Texture = Native.sfTexture_createFromImage(image, IntPtr.Zero);
            Native.sfImage_destroy(image);
            if (Texture == IntPtr.Zero)
            {
                throw new Exception("Failed to create a " + width + "x" + height + " texture");
            }
            this.width = width;
            this.height = height;
        }

        public uint Width
        {
            get { return width; }
        }

        public uint Height
        {
            get { return height; }
        }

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

        public void Dispose()
        {
            if (Texture != IntPtr.Zero)
            {
                Native.sfTexture_destroy(Texture);
                Texture = IntPtr.Zero;
            }
        }
    }

    public class Font : IDisposable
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
                if (defaultFont == null && File.Exists(DefaultFontFile))
                {
                    defaultFont = new Font(DefaultFontFile);
                }
                return defaultFont;
            }
        }

        public void Dispose()
        {
            if (Handle != IntPtr.Zero)
            {
                Native.sfFont_destroy(Handle);
                Handle = IntPtr.Zero;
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

    public class Sprite : Drawable, IDisposable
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

        public float Width
        {
            get { return subRect.Width * Scale.X; }
        }

        public float Height
        {
            get { return subRect.Height * Scale.Y; }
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

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                Native.sfSprite_destroy(handle);
                handle = IntPtr.Zero;
            }
        }
    }

    // SFML 1.6's drawable text.
    public class String2D : Drawable, IDisposable
    {
        private IntPtr handle;
        private string text = "";
        private Font font;
        private float size = 30;

        public String2D()
            : this("", null, 30)
        {
        }

        public String2D(string text)
            : this(text, null, 30)
        {
        }

        public String2D(string text, Font font)
            : this(text, font, 30)
        {
        }

        public String2D(string text, Font font, float size)
        {
            handle = Native.sfText_create();
            Text = text;
            Font = font;
            Size = size;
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
            return new FloatRect(b.Left, b.Top, b.Left + b.Width, b.Top + b.Height);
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

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                Native.sfText_destroy(handle);
                handle = IntPtr.Zero;
            }
        }
    }

    public class RenderWindow : IDisposable
    {
        private IntPtr handle;
        private IntPtr clock;
        private bool preserveGL;
        private readonly Input input;

        public event EventHandler Closed;
        public event EventHandler<SizeEventArgs> Resized;
        public event EventHandler LostFocus;
        public event EventHandler GainedFocus;
        public event EventHandler<TextEventArgs> TextEntered;
        public event EventHandler<KeyEventArgs> KeyPressed;
        public event EventHandler<KeyEventArgs> KeyReleased;
        public event EventHandler<MouseWheelEventArgs> MouseWheelMoved;
        public event EventHandler<MouseButtonEventArgs> MouseButtonPressed;
        public event EventHandler<MouseButtonEventArgs> MouseButtonReleased;
        public event EventHandler<MouseMoveEventArgs> MouseMoved;
        public event EventHandler MouseEntered;
        public event EventHandler MouseLeft;

        public RenderWindow(VideoMode mode, string title)
            : this(mode, title, Styles.Titlebar | Styles.Resize | Styles.Close, new WindowSettings(24, 8, 0))
        {
        }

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

        public IntPtr CPointer
        {
            get { return handle; }
        }

        public Input Input
        {
            get { return input; }
        }

        public uint Width
        {
            get { return Native.sfRenderWindow_getSize(handle).X; }
        }

        public uint Height
        {
            get { return Native.sfRenderWindow_getSize(handle).Y; }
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

        public void Clear()
        {
            Clear(Color.Black);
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
                case BlendMode.Multiply:
                    SetBlend(ref states, Native.DstColor, Native.Zero, Native.DstColor, Native.Zero);
                    break;
                case BlendMode.None:
                    SetBlend(ref states, Native.One, Native.Zero, Native.One, Native.Zero);
                    break;
                default:
                    SetBlend(ref states, Native.SrcAlpha, Native.OneMinusSrcAlpha, Native.One, Native.OneMinusSrcAlpha);
                    break;
            }
            states.M0 = 1;
            states.M4 = 1;
            states.M8 = 1;
            if (preserveGL)
            {
                Native.sfRenderWindow_pushGLStates(handle);
            }
            else
            {
                // SFML 1.6 set its own GL states on every draw; without this, SFML 2's state cache goes stale after raw GL.
                Native.sfRenderWindow_resetGLStates(handle);
            }
            drawable.Render(handle, ref states);
            if (preserveGL)
            {
                Native.sfRenderWindow_popGLStates(handle);
            }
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
            return Native.sfClock_restart(clock) / 1000000f;
        }

        public void ShowMouseCursor(bool show)
        {
            Native.sfRenderWindow_setMouseCursorVisible(handle, show);
        }

        public void UseVerticalSync(bool enabled)
        {
            Native.sfRenderWindow_setVerticalSyncEnabled(handle, enabled);
        }

        public void SetFramerateLimit(uint limit)
        {
            Native.sfRenderWindow_setFramerateLimit(handle, limit);
        }

        public void SetActive(bool active)
        {
            Native.sfRenderWindow_setActive(handle, active);
        }

        public void PreserveOpenGLStates(bool preserve)
        {
            preserveGL = preserve;
        }

        public void DispatchEvents()
        {
            Native.Event e;
            while (handle != IntPtr.Zero && Native.sfRenderWindow_pollEvent(handle, out e))
            {
                switch (e.Type)
                {
                    case Native.EvtClosed:
                        Closed?.Invoke(this, EventArgs.Empty);
                        break;
                    case Native.EvtResized:
                        Resized?.Invoke(this, new SizeEventArgs { Width = (uint)e.I4, Height = (uint)e.I8 });
                        break;
                    case Native.EvtLostFocus:
                        LostFocus?.Invoke(this, EventArgs.Empty);
                        break;
                    case Native.EvtGainedFocus:
                        GainedFocus?.Invoke(this, EventArgs.Empty);
                        break;
                    case Native.EvtTextEntered:
                        TextEntered?.Invoke(this, new TextEventArgs { Unicode = CodePointToString(e.I4) });
                        break;
                    case Native.EvtKeyPressed:
                    case Native.EvtKeyReleased:
                        KeyEventArgs k = new KeyEventArgs { Code = (KeyCode)e.I4, Alt = e.I8 != 0, Control = e.I12 != 0, Shift = e.I16 != 0 };
                        if (e.Type == Native.EvtKeyPressed)
                        {
                            KeyPressed?.Invoke(this, k);
                        }
                        else
                        {
                            KeyReleased?.Invoke(this, k);
                        }
                        break;
                    case Native.EvtMouseWheelScrolled:
                        // The deprecated sfEvtMouseWheelMoved is sent alongside this one and is ignored.
                        if (e.I4 == 0)
                        {
                            int delta = (int)Math.Round(e.F8);
                            if (delta == 0 && e.F8 != 0)
                            {
                                delta = Math.Sign(e.F8);
                            }
                            MouseWheelMoved?.Invoke(this, new MouseWheelEventArgs { Delta = delta, X = e.I12, Y = e.I16 });
                        }
                        break;
                    case Native.EvtMouseButtonPressed:
                    case Native.EvtMouseButtonReleased:
                        MouseButtonEventArgs b = new MouseButtonEventArgs { Button = (MouseButton)e.I4, X = e.I8, Y = e.I12 };
                        if (e.Type == Native.EvtMouseButtonPressed)
                        {
                            MouseButtonPressed?.Invoke(this, b);
                        }
                        else
                        {
                            MouseButtonReleased?.Invoke(this, b);
                        }
                        break;
                    case Native.EvtMouseMoved:
                        MouseMoved?.Invoke(this, new MouseMoveEventArgs { X = e.I4, Y = e.I8 });
                        break;
                    case Native.EvtMouseEntered:
                        MouseEntered?.Invoke(this, EventArgs.Empty);
                        break;
                    case Native.EvtMouseLeft:
                        MouseLeft?.Invoke(this, EventArgs.Empty);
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

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                Native.sfRenderWindow_destroy(handle);
                handle = IntPtr.Zero;
            }
            if (clock != IntPtr.Zero)
            {
                Native.sfClock_destroy(clock);
                clock = IntPtr.Zero;
            }
        }
    }
}
