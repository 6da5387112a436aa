using System;
using System.IO;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The loaded sprite sheets and fonts, and the one screen manager.
    /// </summary>
    public static class Assets
    {
        public static ScreenManager screenManager;

        /// <summary>
        /// The sprite sheets, each content/textures/&lt;name&gt;.png.
        /// </summary>
        public enum Images
        {
            blank,
            menu,
            geoscape,
            city,
            units,
            photos,
            particles
        }

        /// <summary>
        /// Each font is its face followed by its size; the file is content/fonts/&lt;face&gt;.ttf.
        /// </summary>
        public enum Fonts
        {
            accid027,
            accid036,
            accid063,
            din015,
            din018,
            din027,
            dustismo018,
            dustismoi015,
            dustismoi018,
            dustismoi036,
            fette027,
            fette036,
            fette054,
            share018,
            typolatin027,
            typolatin045,
            veteran018,
            veteran027
        }

        static Image[] images = new Image[Enum.GetValues(typeof(Images)).Length];
        static Font[] fonts = new Font[Enum.GetValues(typeof(Fonts)).Length];
        static System.Collections.Generic.Dictionary<string, Font> faces = new System.Collections.Generic.Dictionary<string, Font>();

        /// <summary>
        /// Loads one sheet; a missing file throws.
        /// </summary>
        public static void LoadImage(Images sheet)
        {
            Image image = new Image(Helpers.ContentPath("content", "textures", sheet.ToString() + ".png"));
            image.Smooth = true;
            images[(int)sheet] = image;
        }

        /// <summary>
        /// Loads one font; faces shared by several sizes are loaded once.
        /// </summary>
        public static void LoadFont(Fonts font)
        {
            string face = font.ToString().TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            if (!faces.ContainsKey(face))
                faces[face] = new Font(Helpers.ContentPath("content", "fonts", face + ".ttf"));
            fonts[(int)font] = faces[face];
        }

        public static Image GetImage(Images sheet)
        {
            return images[(int)sheet];
        }

        public static Font GetFont(Fonts font)
        {
            return fonts[(int)font];
        }
    }
}
