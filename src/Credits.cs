/*
 * Shows a credits page: a paper sheet slides in over a darkened backdrop, credit blocks sit around
 * the screen center, and an OK button or Esc, Enter or Space closes it. UpdateInput polls every
 * block for hover each frame to drive one shared cursor and a hover sound. Draw passes the paper's
 * slide offset to the blocks so their text moves with the sheet. Closing goes through OnDone,
 * which plays a sound and exits the screen.
 */
using System;
using SFML.Window;
using SFML.Graphics;
using SFML.Audio;
using Color = SFML.Graphics.Color;

namespace TalnoNo
{
	internal class Credits : Screen
	{
		// Variables
		const int WIDTH = 1024;
		const int HEIGHT = 720;

		private MenuButton okButton;
		private CreditsBlock[] creditsBlocks;
		/// <summary>
		/// Hover state from the previous frame, so the hover sound plays once when the pointer
		/// enters a block rather than every frame.
		/// </summary>
		private bool wasHovering;

		// Constructors
		public Credits()
		{
			// Buttons
			int posy = Constants.optionsData.VideoHeight / 2 + HEIGHT / 2 - 40;
			// Keeps the button at least 25 pixels above the window bottom; a 600-pixel-high window
			// gives 300 + 360 - 40 = 620, clamped to 575.
			posy = Math.Min(Constants.optionsData.VideoHeight - 25, posy);
			okButton = new MenuButton(Constants.optionsData.VideoWidth / 2 + WIDTH / 2 - 70, posy, 100, 50, OnDone);
			okButton.name = "OK";
			Assets.screenManager.audiomanager.PlaySound("whoosh");

			Vector2 screenCenter = Helpers.GetScreenCenter();

			// Left-column blocks sit 220 pixels left of center and right-column blocks 280 pixels
			// right, all relative to the current screen center.
			creditsBlocks = new CreditsBlock[]
			{
				new CreditsBlock(new string[]{"ATOM ZOMBIE SMASHER", "BY TELTAVEL GAMES", "blendogames.com"}, screenCenter + new Vector2(-220, -10), true, true,  "http://blendogames.com"),
				new CreditsBlock(new string[]{"CREATED BY", "JAMIE HOLT"}, screenCenter + new Vector2(-220, 80)),
				new CreditsBlock(new string[]{"LIBRARIES", "sfml-dev.org"}, screenCenter + new Vector2(-220, 150), true, true, "http://sfml-dev.org"),
				new CreditsBlock(new string[]{"mono-project.com"}, screenCenter + new Vector2(-220, 190), false, true, "http://mono-project.com"),
				new CreditsBlock(new string[]{"SOUND EFFECTS", "soundsnap.com"}, screenCenter + new Vector2(-220, 250), true, true, "http://soundsnap.com"),
				new CreditsBlock(new string[]{"MUSIC", "\"The Baron\"", "\"Blue Without You\"", "\"Boulevard\"", "by THE VOLCANICS", "AVAILABLE ON iTUNES!"}, screenCenter + new Vector2(280, -330), true,true, Resources.VolcanicsSite),
				new CreditsBlock(new string[]{"\"Tsunami\"", "\"Hang Them High\"", "by CHARLIE HALE", "Check out THE BEECHWOODS"}, screenCenter + new Vector2(280, -190), false, true, Resources.BennySite),
				new CreditsBlock(new string[]{"SPECIAL THANKS","PAT RIVERS", "SAM HOLLOWAY", "JORDAN FELL", "CASEY LINDQVIST", "MORGAN TREAT", "TERRY OAKES", "DANA PIRES", "LEE CARVER", "KIM ASHFORD", "RILEY STONE", "JESSE VANCE", "CAMERON BELL", "AVERY NOLAN"}, screenCenter + new Vector2(280, -80)),
				new CreditsBlock(new string[]{"MAC APP STORE PORT", "TAYLOR QUILL", "Small Lamp Productions"}, screenCenter + new Vector2(280, 225), true,true,  "http://porter.example")
			};
		}

		// Public

		public override void UpdateInput(float elapsedTime, InputManager inputManager)
		{
			// Check escape
			if (inputManager.PressEsc || inputManager.PressEnter || inputManager.PressSpacebar)
				OnDone(null, null);

			// Handle input
			bool hover = false;
			// A keyboard close does not return early, so this loop and the button update still run
			// on that frame. Every block refreshes its hover state, and one hovering block is
			// enough to set hover.
			for (int i = 0; i < creditsBlocks.Length; i++)
			{
				creditsBlocks[i].UpdateInput();
				if (creditsBlocks[i].isHovering)
					hover = true;
			}
			if (hover)
			{
				Assets.screenManager.ChangeCursor(ScreenManager.MouseCursor.finger);
				// Only the change from not hovering to hovering plays the sound.
				if (!wasHovering)
				{
					wasHovering = true;
					Assets.screenManager.audiomanager.PlaySound("clicktiny");
				}
			}
			else
			{
				wasHovering = false;
				Assets.screenManager.ChangeCursor(ScreenManager.MouseCursor.normal);
			}

			//Update buttons
			okButton.UpdateInput(elapsedTime, inputManager);
		}

		// Private
		private void OnDone(object sender, EventArgs e)
		{
			// Also called by the keyboard check in UpdateInput, with null arguments that this
			// handler ignores.
			Assets.screenManager.audiomanager.PlaySound("whoosh");
			ExitScreen();
		}

		/// <summary>
		/// Draws back to front: backdrop, paper, a wobbling photo, the credit blocks and the OK
		/// button, with fade and slide both driven by Transition.
		/// </summary>
		public override void Draw(float elapsedTime)
		{
			// Draw fade
			Assets.screenManager.drawmanager.DrawFade( Helpers.fadeColor(new Color(0, 0, 0, 192), Transition));

			// Draw background
			Vector2 screenCenter = Helpers.GetScreenCenter();
			Vector2 paperCenter = new Vector2(0, 0);

			// While transitioning, the sheet is pushed right by an offset built from the distance
			// between the paper's left edge and the window's right edge. At Transition 1 no offset
			// is applied.
			if (Transition < 1f)
				paperCenter.X += Helpers.PopLerp(Constants.optionsData.VideoWidth - (screenCenter.X - WIDTH / 2), -40, 0, Transition);
			// paperCenter keeps only the slide offset, which is later handed to the blocks, while
			// screenCenter becomes the shifted paper center.
			screenCenter += paperCenter;

			Assets.screenManager.drawmanager.DrawPaper((int)screenCenter.X - WIDTH / 2, (int)screenCenter.Y - HEIGHT / 2, WIDTH, HEIGHT, Constants.PAPERCOLOR);

			// Draw photo
			float offsetX = Helpers.Pulse(4, 2);
			// Separate Pulse settings per axis make the photo drift independently in X and Y.
			float offsetY = Helpers.Pulse(2, 4);
			Assets.screenManager.drawmanager.DrawPhoto(new Vector2(screenCenter.X - WIDTH / 2 + 20 + offsetX, screenCenter.Y - HEIGHT / 2 + 20 + offsetY), Sprites.Photos.infantry);
			#region Draw Block

			// Draw Text
			for (int i = 0; i < creditsBlocks.Length; i++)
				creditsBlocks[i].Draw(paperCenter);

			#endregion

			// Draw buttons
			okButton.Draw(new Vector2(Helpers.PopLerp(200, -30, 0, Transition), 0), 1f);
		}

		private void DrawTextBlockUrl(string[] keys, Vector2 startPos, bool hasTitle)
		{
			// Check collide
			bool hovering = false;
			if (Assets.screenManager.IsTopScreen(this))
			{
				int x = Assets.screenManager.inputmanager.MousePos.X;
				int y = Assets.screenManager.inputmanager.MousePos.Y;
				if (y > startPos.Y && y < startPos.Y + keys.Length * 20 &&
					x > startPos.X - 200 && x < startPos.X + 200)
				{
					hovering = true;
					Assets.screenManager.ChangeCursor(ScreenManager.MouseCursor.finger);
				}
				else
				{
					hovering = false;
					Assets.screenManager.ChangeCursor(ScreenManager.MouseCursor.normal);
				}
			}

			for (int i = 0; i < keys.Length; i++)
			{
				Color color = new Color(0, 0, 0, 128);

				if (hasTitle)
				{
					if (i <= 0)
						color = new Color(0, 0, 0, 255);
				}

				if (i >= keys.Length - 1)
				{
					if (hovering)
						color = new Color(255, 130, 0);
					else
						color = new Color(0, 135, 255);
				}

				Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din018, keys[i], startPos, color, 0f, TextAlign.CenterCenter, 0.6f);
				startPos.Y += 20;
			}
		}

		private void DrawTextBlock(string[] keys, Vector2 startPos)
		{
			for (int i = 0; i < keys.Length; i++)
			{
				Color color = (i <= 0) ? Color.Black : new Color(0, 0, 0, 128);
				Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din018, keys[i], startPos, color, 0f, TextAlign.CenterCenter, 0.6f);
				startPos.Y += 20;
			}
		}
	}
}
