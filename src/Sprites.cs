/*
 * A static catalogue of sprite regions: each read-only field pairs one sheet from Assets.Images
 * with a System.Drawing Rectangle, whose X and Y give the offset into that sheet and whose Width
 * and Height give the sprite's size. Nested static classes such as menu, geoscape and Photos group
 * the entries, and callers reach them as Sprites.group.name, as Territory does with
 * Sprites.menu.circle24 and SuperBombMode with Sprites.bomb.elephantbirdIcon. Each field is built
 * once, during its class's static initialization, so the sheet value an entry receives is read at
 * that moment and not at each draw. The fields are readonly, so no entry can be swapped for
 * another afterwards.
 */
using System.Drawing;

namespace TalnoNo
{
    /// <summary>
    /// Where each sprite lies on its sheet. The sheets are placeholders, so every sprite sits at
    /// the sheet's corner; the sizes are what layout and hit tests read.
    /// </summary>
    public static class Sprites
    {
        /// <summary>
        /// Territory.Draw3D passes this entry to DrawPoly for every artillery site, so changing its
        /// sheet or rectangle also changes those map squares.
        /// </summary>
        public static readonly SpriteData blank = new SpriteData(Assets.Images.blank, new Rectangle(0, 0, 16, 16));
        /// <summary>
        /// Same sheet and same rectangle as radiusPoint, so the two currently draw identical
        /// pixels; giving either one its own offset is what separates them.
        /// </summary>
        public static readonly SpriteData civilianIconFull = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 16, 16));
        /// <summary>
        /// This field sits in the top-level group yet reads the menu sheet: where a field is nested
        /// and which sheet it uses are chosen independently throughout this catalogue, so neither
        /// tells you the other.
        /// </summary>
        public static readonly SpriteData flagvictory = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 128, 128));
        /// <summary>
        /// Both geoWood entries are 64 by 64 on the geoscape sheet, the same size as the geoscape
        /// tiles further down.
        /// </summary>
        public static readonly SpriteData geoWood = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 64, 64));
        public static readonly SpriteData geoWoodCorner = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 64, 64));
        /// <summary>
        /// The grass and street entries on the city sheet all share 64 by 64, as do the infantry
        /// visibility pieces that use the same sheet.
        /// </summary>
        public static readonly SpriteData grass1 = new SpriteData(Assets.Images.city, new Rectangle(0, 0, 64, 64));
        public static readonly SpriteData grass2 = new SpriteData(Assets.Images.city, new Rectangle(0, 0, 64, 64));
        /// <summary>
        /// A 16 by 16 region of the units sheet, the same size as blank.
        /// </summary>
        public static readonly SpriteData radiusPoint = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 16, 16));
        public static readonly SpriteData streetIntersection = new SpriteData(Assets.Images.city, new Rectangle(0, 0, 64, 64));
        public static readonly SpriteData streetStraight = new SpriteData(Assets.Images.city, new Rectangle(0, 0, 64, 64));
        public static readonly SpriteData streetTIntersection = new SpriteData(Assets.Images.city, new Rectangle(0, 0, 64, 64));

        /// <summary>
        /// Every entry in this group reads the menu sheet; sizes run from modearrow at 16 by 16 up
        /// to glowRectangle at 256 by 64, the only non-square entry here.
        /// </summary>
        public static class menu
        {
            /// <summary>
            /// The button and its frame share 48 by 48, as checkbox28Button and checkbox28Frame
            /// share 28 by 28, so each pair covers the same area when drawn at one position and
            /// scale.
            /// </summary>
            public static readonly SpriteData actionButton = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 48, 48));
            public static readonly SpriteData actionButtonFrame = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 48, 48));
            public static readonly SpriteData arrow = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 24, 24));
            public static readonly SpriteData bombIcon = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 32, 32));
            /// <summary>
            /// The 28 in these names equals the rectangle's side.
            /// </summary>
            public static readonly SpriteData checkbox28Button = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 28, 28));
            public static readonly SpriteData checkbox28Frame = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 28, 28));
            /// <summary>
            /// Territory.Draw uses circle24 as the capital marker; in circle24, circle40,
            /// hollowCircle40, hoverCircle32 and dottedCircle64 the number in the name is the side
            /// length.
            /// </summary>
            public static readonly SpriteData circle24 = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 24, 24));
            public static readonly SpriteData circle40 = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 40, 40));
            public static readonly SpriteData damageCircle = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData dottedCircle64 = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData fatCircle = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData glowBox = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 64, 64));
            /// <summary>
            /// Four times as wide as it is tall, unlike glowBox above, which is square at 64.
            /// </summary>
            public static readonly SpriteData glowRectangle = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 256, 64));
            public static readonly SpriteData hollowCircle40 = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 40, 40));
            public static readonly SpriteData hoverCircle32 = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData infantryIcon = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData infantrySelector = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData modeEmptyFrame = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 64, 64));
            /// <summary>
            /// At 16 by 16, modearrow is smaller than the 24 by 24 arrow above.
            /// </summary>
            public static readonly SpriteData modearrow = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 16, 16));
            public static readonly SpriteData modebutton = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 64, 64));
            /// <summary>
            /// moon and sun share 48 by 48, so swapping one for the other keeps the same footprint.
            /// </summary>
            public static readonly SpriteData moon = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 48, 48));
            /// <summary>
            /// At 96 by 96 the crest is the largest square in the menu group.
            /// </summary>
            public static readonly SpriteData nuevosCrest = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 96, 96));
            public static readonly SpriteData plusButton = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 24, 24));
            public static readonly SpriteData skull = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData sun = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 48, 48));
        }

        /// <summary>
        /// Geoscape entries: 32 by 32 icons, 64 by 64 road tiles, and the long zed arrows, all 32
        /// tall.
        /// </summary>
        public static class geoscape
        {
            /// <summary>
            /// Territory.Draw places this icon just above an infested capital and writes the zombie
            /// level over it.
            /// </summary>
            public static readonly SpriteData outbreakIcon = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData supplyIcon = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData tileCorner = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData tileDeadend = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData tileElbow = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData tileStraight = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 64, 64));
            /// <summary>
            /// Three arrow styles in three lengths each; the number after the underscore equals the
            /// rectangle width (128, 256 or 384) and every arrow is 32 tall, so the length can be
            /// read from the name.
            /// </summary>
            public static readonly SpriteData zedArrow1_128 = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 128, 32));
            public static readonly SpriteData zedArrow1_256 = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 256, 32));
            public static readonly SpriteData zedArrow1_384 = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 384, 32));
            public static readonly SpriteData zedArrow2_128 = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 128, 32));
            public static readonly SpriteData zedArrow2_256 = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 256, 32));
            public static readonly SpriteData zedArrow2_384 = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 384, 32));
            public static readonly SpriteData zedArrow3_128 = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 128, 32));
            public static readonly SpriteData zedArrow3_256 = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 256, 32));
            public static readonly SpriteData zedArrow3_384 = new SpriteData(Assets.Images.geoscape, new Rectangle(0, 0, 384, 32));
        }

        /// <summary>
        /// Helicopter parts on the units sheet: the hull is 128 by 64, the rotor 128 by 128, the
        /// landing pad 96, the selector 64, takeoff 48, and there are three 32 by 32 icons.
        /// </summary>
        public static class helicopter
        {
            public static readonly SpriteData hull = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 128, 64));
            /// <summary>
            /// icon and icon32 share the same sheet and the same rectangle.
            /// </summary>
            public static readonly SpriteData icon = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData icon32 = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData landingPad = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 96, 96));
            public static readonly SpriteData play = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData rotor = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 128, 128));
            public static readonly SpriteData selector = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData takeoff = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 48, 48));
        }

        /// <summary>
        /// All nine photos are 552 by 296 on the photos sheet, so a panel sized for one fits every
        /// other.
        /// </summary>
        public static class Photos
        {
            public static readonly SpriteData artillery = new SpriteData(Assets.Images.photos, new Rectangle(0, 0, 552, 296));
            public static readonly SpriteData barricade = new SpriteData(Assets.Images.photos, new Rectangle(0, 0, 552, 296));
            public static readonly SpriteData dynamite = new SpriteData(Assets.Images.photos, new Rectangle(0, 0, 552, 296));
            public static readonly SpriteData helicopter = new SpriteData(Assets.Images.photos, new Rectangle(0, 0, 552, 296));
            public static readonly SpriteData infantry = new SpriteData(Assets.Images.photos, new Rectangle(0, 0, 552, 296));
            public static readonly SpriteData landmine = new SpriteData(Assets.Images.photos, new Rectangle(0, 0, 552, 296));
            public static readonly SpriteData nectar = new SpriteData(Assets.Images.photos, new Rectangle(0, 0, 552, 296));
            public static readonly SpriteData snipers = new SpriteData(Assets.Images.photos, new Rectangle(0, 0, 552, 296));
            public static readonly SpriteData zed = new SpriteData(Assets.Images.photos, new Rectangle(0, 0, 552, 296));
        }

        /// <summary>
        /// Seven frames, frame00 through frame06, each 64 by 64 on the particles sheet that the
        /// particles group also uses.
        /// </summary>
        public static class blood
        {
            public static readonly SpriteData frame00 = new SpriteData(Assets.Images.particles, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData frame01 = new SpriteData(Assets.Images.particles, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData frame02 = new SpriteData(Assets.Images.particles, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData frame03 = new SpriteData(Assets.Images.particles, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData frame04 = new SpriteData(Assets.Images.particles, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData frame05 = new SpriteData(Assets.Images.particles, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData frame06 = new SpriteData(Assets.Images.particles, new Rectangle(0, 0, 64, 64));
        }

        /// <summary>
        /// The infantry visibility pieces read the city sheet, not the units sheet, at the 64 by 64
        /// tile size.
        /// </summary>
        public static class infantry
        {
            public static readonly SpriteData visCap = new SpriteData(Assets.Images.city, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData visCorner = new SpriteData(Assets.Images.city, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData visSide = new SpriteData(Assets.Images.city, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData visStraight = new SpriteData(Assets.Images.city, new Rectangle(0, 0, 64, 64));
        }

        /// <summary>
        /// The icon is 32 by 32, while the item and its selector share 64 by 64.
        /// </summary>
        public static class Barricade
        {
            public static readonly SpriteData icon = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData item = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 64, 64));
            public static readonly SpriteData selector = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 64, 64));
        }

        /// <summary>
        /// In both Dynamite and Nectar, the two entries are the same 32 by 32 region of the units
        /// sheet.
        /// </summary>
        public static class Dynamite
        {
            public static readonly SpriteData bomb = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData icon = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
        }

        public static class Nectar
        {
            public static readonly SpriteData displayBomb = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData icon = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
        }

        /// <summary>
        /// Artillery parts: cannon at 96 by 24 and missile at 32 by 64 are the non-square entries,
        /// and safeZone at 128 by 128 is the largest.
        /// </summary>
        public static class bomb
        {
            public static readonly SpriteData cannon = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 96, 24));
            public static readonly SpriteData catbirdIcon = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
            /// <summary>
            /// SuperBombMode.DrawButtonIcon draws this icon whenever the Elephantbird is not
            /// reloading, white while the mode is active and black otherwise.
            /// </summary>
            public static readonly SpriteData elephantbirdIcon = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData missile = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 64));
            public static readonly SpriteData safeZone = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 128, 128));
            public static readonly SpriteData target = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 64, 64));
        }

        /// <summary>
        /// At 8 by 8, light is the smallest square entry in the catalogue.
        /// </summary>
        public static class mine
        {
            public static readonly SpriteData bomb = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 16, 16));
            public static readonly SpriteData icon = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
            public static readonly SpriteData light = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 8, 8));
        }

        /// <summary>
        /// The numbers in glow16 and lightdonut64 equal their side lengths.
        /// </summary>
        public static class particles
        {
            public static readonly SpriteData glow16 = new SpriteData(Assets.Images.particles, new Rectangle(0, 0, 16, 16));
            public static readonly SpriteData lightdonut64 = new SpriteData(Assets.Images.particles, new Rectangle(0, 0, 64, 64));
        }

        public static class sniper
        {
            public static readonly SpriteData icon = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 32, 32));
            /// <summary>
            /// A 64 by 4 strip, the thinnest entry in the catalogue.
            /// </summary>
            public static readonly SpriteData laser = new SpriteData(Assets.Images.units, new Rectangle(0, 0, 64, 4));
        }

        public static class paper
        {
            /// <summary>
            /// Reads the menu sheet; at 256 by 8 it is as wide as glowRectangle.
            /// </summary>
            public static readonly SpriteData line1 = new SpriteData(Assets.Images.menu, new Rectangle(0, 0, 256, 8));
        }
    }
}
