/*
 * A civilian figure on a victory display that carries a colour, a generated name and a career, and
 * draws itself with a hover glow and a tooltip. IsHovering must be called each frame before
 * drawing, because it is the only method that raises or resets hoverTransition, and both Draw and
 * DrawToolTip read that value.
 */
using SFML.Graphics;

namespace TalnoNo
{
    internal class VictoryPeep
    {
    	private SFML.Graphics.Vector2 position;
        private SFML.Graphics.Color color;
        private string name, career;
        public SFML.Graphics.Vector2 Position { get { return position; } }
        public SFML.Graphics.Color PeepColor { get { return color; } }
        public string Name { get { return name; } }
        public string Career { get { return career; } }

		private float hoverTransition;

        /// <summary>
        /// Constructor
        /// </summary>
		public VictoryPeep(SFML.Graphics.Color peepColor)
        {
			color = peepColor;
			// Name and career come from the name generator at construction; SetName and SetCareer
			// overwrite them later.
			name = Assets.screenManager.namegenerator.GeneratePersonName();
            career = Assets.screenManager.namegenerator.GenerateCareer();
		}

        public void SetCareer(string txt)
        {
            career = txt;
        }

		public void SetPosition(SFML.Graphics.Vector2 pos)
		{
			position = pos;
		}

		public bool IsHovering(float elapsedTime, InputManager inputManager)
		{
			int mousePosX = inputManager.MousePos.X;
			int mousePosY = inputManager.MousePos.Y;

			// The hit box is 14 pixels wide and 24 tall, centred on the position, with edges
			// excluded.
			if ((mousePosX > position.X - 7f && mousePosX < position.X + 7f) &&
				(mousePosY > position.Y - 12f && mousePosY < position.Y + 12f))
            {
				// While the mouse stays over the figure, hoverTransition rises by a time-based
				// step at rate 0.2 and is clamped; leaving the box drops it straight back to 0,
				// with no fade-out.
				hoverTransition = Helpers.Clamp(hoverTransition + Helpers.GetDelta(elapsedTime, 0.2f));
				return true;
			}
			else 
			{
				hoverTransition = 0f;
				return false;
			}
		}

		public void SetColor(SFML.Graphics.Color peepColor)
		{
			color = peepColor;
		}

        public void SetName (string txt, string careerTxt)
        {
            name = txt;
            career = careerTxt;
        }

        public void DrawToolTip()
        {
            // The tooltip's name colour is the figure's colour blended 40% toward black.
            Color nameColor = Helpers.Lerp(color, Color.Black, 0.4f);
            // The tooltip appears only after hoverTransition passes 0.4, so a brief pass of the
            // mouse shows nothing.
            if (hoverTransition > 0.4f)
                Assets.screenManager.drawmanager.DrawTooltip(new string[] { name, career },nameColor,hoverTransition);
        }

        /// <summary>
        /// Draws a VictoryPeep
        /// </summary>
        /// <param name="transition">transition</param>
        public void Draw (float transition)
        {
            // The glow pulses only while the figure is hovered and is 0 otherwise.
            float hoverGlow = hoverTransition > 0f ? Helpers.Pulse(0.1f, 12f) : 0f;
            Color shadowColor = Helpers.fadeColor(Color.Black, transition);
            Color colorSprite = Helpers.fadeColor(color, transition);
            // Four black copies, each shifted one pixel diagonally, form an outline; the coloured
            // sprite is drawn last so it sits on top of them.
            Assets.screenManager.drawmanager.Draw(Sprites.civilianIconFull, position + new SFML.Graphics.Vector2(-1, 1), shadowColor, hoverGlow, 0.9f);  
            Assets.screenManager.drawmanager.Draw(Sprites.civilianIconFull, position + new SFML.Graphics.Vector2(1, -1), shadowColor, hoverGlow, 0.9f);  
            Assets.screenManager.drawmanager.Draw(Sprites.civilianIconFull, position + new SFML.Graphics.Vector2(-1, -1), shadowColor, hoverGlow, 0.9f);  
            Assets.screenManager.drawmanager.Draw(Sprites.civilianIconFull, position + new SFML.Graphics.Vector2(1, 1), shadowColor, hoverGlow, 0.9f);  
            Assets.screenManager.drawmanager.Draw(Sprites.civilianIconFull, position, colorSprite, hoverGlow, 0.9f);  
        }
    }
}
