/*
 * Draws one labelled statistic row: the label with a colon is drawn right-aligned at the row
 * position plus an offset, with an optional second label, and the row's position, value, colour
 * and text are then passed to a supplied handler that draws the value. DrawTooltip shows the row's
 * tooltip lines while the mouse is inside a fixed box to the right of the position.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
	internal class StatLine
	{
		private int positionX, positionY;
		private int value;
        private Color textColor;
		private string label;
        private string text;
		private string[] tooltip;
        /// <summary>
        /// Public and set after construction; when null, no second label is drawn.
        /// </summary>
        public string secondLabel;

		/// <summary>
		/// Draw event
		/// </summary>
		private event EventHandler<GenericArgs> drawEvent;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="PositionX">PositionX</param>
		/// <param name="PositionY">PositionY</param>
		/// <param name="Label">Label</param>
		/// <param name="Tooltip">Tooltips of the line</param>
		/// <param name="DrawEvent">DrawEvent that handles text rendering</param>
		public StatLine(int PositionX, int PositionY, string Label, string[] Tooltip, EventHandler<GenericArgs> DrawEvent, string Text, int Value, SFML.Graphics.Color TextColor)
		{
			positionX = PositionX;
			positionY = PositionY;
			label = Label;
			tooltip = Tooltip;
			drawEvent = DrawEvent;
            text = Text;
            textColor = TextColor;
            value = Value;
		}

        public void Draw(SFML.Graphics.Vector2 offset)
        {
            // The offset is applied only to the label, while the handler receives positionX and
            // positionY without it.
            DrawRescueLabel(new SFML.Graphics.Vector2(positionX, positionY) + offset, label);

            if (drawEvent == null)
                return;

            GenericArgs args = new GenericArgs();
            args.int01 = positionX;
            args.int02 = positionY;
            args.int03 = value;
            // The colour reaches the handler as three separate channel integers; the alpha channel
            // is not passed.
            args.int04 = textColor.R;
            args.int05 = textColor.G;
            args.int06 = textColor.B;
            args.string01 = text;
            
            drawEvent(this, args);
        }

        public void DrawTooltip()
        {
            if (tooltip == null)
                return;
            if (tooltip.Length <= 0)
                return;

            int mousePosX = Assets.screenManager.inputmanager.MousePos.X;
            int mousePosY = Assets.screenManager.inputmanager.MousePos.Y;

            // The hover box spans from positionX+18 to positionX+102 and 16 pixels above and below
            // positionY, with edges excluded; for positionX 100, only mouse X values from 119 to
            // 201 count.
            if (mousePosX <= positionX + 18)
                return;
            if (mousePosX >= positionX + 18 + 84)
                return;
            if (mousePosY <= positionY - 16)
                return;
            if (mousePosY >= positionY + 16)
                return;

            Assets.screenManager.drawmanager.DrawTooltip(tooltip);
        }

        /// <summary>
        /// Draws a line with label
        /// </summary>
        /// <param name="labelPosition">Label position</param>
        /// <param name="label">Label text</param>
        private void DrawRescueLabel(SFML.Graphics.Vector2 labelPosition, String label)
        {
            string text = String.Format("{0}:", label);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.veteran018, text, labelPosition + new SFML.Graphics.Vector2(0f, -3f), new Color(0, 0, 0, 160), 0f, TextAlign.RightCenter, 0.6f);

            // The second label is drawn 100 pixels right of and 24 pixels below the main label, in
            // a darker shade of black.
            if (secondLabel != null)
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.share018,
                    secondLabel,
                    labelPosition + new SFML.Graphics.Vector2(100f, 24f), new Color(0, 0, 0, 224), 0f, TextAlign.RightCenter, 0.6f);
        }
    }
}
