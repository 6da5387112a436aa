/*
 * Draws a popup with an optional picture above its title and text, sliding the window down into
 * place as Transition rises and dimming the screen behind it. SetImage is called after
 * construction to enlarge the window and move the first button. Draw then stacks the image, title,
 * text and buttons downward from the window's top edge.
 */
using System;
using SFML.Graphics;
using TalnoNo;

namespace TalnoNo
{
    class ImagePopup : Popup
    {
        private SpriteData image;

        public ImagePopup(String title, String text)
            : base(title, text)
        {
            this.BaseConstructor(title, text);
            draggable = false;
        }

        public void SetImage(SpriteData img)
        {
            image = img;
            // The window grows by the image height less 60, so a 200-pixel image adds 140 to
            // windowHeight.
            this.windowHeight += img.rectangle.Height;
            this.windowHeight -= 60;
            // Puts the first button 50 pixels above the bottom edge of the window as centred on
            // screen, so buttons must hold at least one entry.
            buttons[0].SetPosition(buttons[0].PositionX, Constants.optionsData.VideoHeight / 2 + windowHeight / 2 - 50);
        }

        public override void Draw(float elapsedTime)
        {
            Vector2 center = Helpers.GetScreenCenter();

            Vector2 offset = new Vector2(0, 0);
            // The first PopLerp argument, -center.Y - windowHeight/2, would put the window's
            // centre at -windowHeight/2 and so its bottom edge on the top of the screen.
            offset.Y += Helpers.PopLerp((-center.Y - windowHeight / 2), 40, 0, this.Transition); // adjust offset down to take final window size into account

            center += offset;
            center.X += dragOffset.X;
            center.Y += dragOffset.Y;

            ScreenManager.drawmanager.DrawFade(Helpers.fadeColor(new Color(0, 0, 0, 128), this.Transition));

            int border = 48;
            ScreenManager.drawmanager.Draw(Sprites.menu.glowBox, new Vector2(center.X - windowWidth / 2 - border, center.Y - windowHeight / 2 - border), new Color(0, 0, 0, 160), 0, new Vector2(0, 0), new Vector2(windowWidth + border * 2, windowHeight + border * 2));
            ScreenManager.drawmanager.DrawPaper(center.X - windowWidth / 2, center.Y - windowHeight / 2, windowWidth, windowHeight, Constants.PAPERCOLOR);

            // Starts at the middle of the window's top edge.
            Vector2 pos = center + new Vector2(0, windowHeight / -2);
            
            // image
            if (image != null)
            {
                // The image is drawn centred on pos, so pos moves half its height before drawing
                // and half after, ending just below it.
                pos += new Vector2(0, image.rectangle.Height / 2);
                Assets.screenManager.drawmanager.Draw(image, pos, Color.White, 0, 1);
                pos.Y += (image.rectangle.Height / 2); // go past the image
            }

            // title
            pos.Y += 10;
            ScreenManager.drawmanager.DrawString(Assets.Fonts.din018, displayTitle, pos, Color.Black, 0, TextAlign.CenterCenter, 0.6f);

            // text, messy
            pos.Y += 60;

            this.DrawText(pos);

            // options
            for (int i = 0; i < buttons.Length; i++)
            {
                Vector2 buttonpos = new Vector2(buttons[i].PositionX, buttons[i].PositionY);
                Color color = Helpers.Lerp(new Color(0, 0, 0, 128), Color.White, buttons[i].HoverTransition);

                // The hover circle behind a button appears only once the popup is fully open.
                if (Transition >= 1)
                {
                    float size = Helpers.PopLerp(0, 1.4f, 1, buttons[i].HoverTransition);
                    ScreenManager.drawmanager.Draw(Sprites.menu.circle40, buttonpos, Color.Black, 0, size);
                }

                ScreenManager.drawmanager.DrawString(Assets.Fonts.din018, buttons[i].name, buttonpos + new Vector2(0, -3) + offset, color, 0, TextAlign.CenterCenter, 0.6f);
            }
        }
    }
}
