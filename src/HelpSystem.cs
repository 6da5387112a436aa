using System;
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// Tutorial notes on the world map: each key is shown once a campaign (up to MAXTUTORIALS),
    /// as a note in the corner that a click closes.
    /// </summary>
    public class HelpSystem
    {
        const int NOTEWIDTH = 320;
        // The note's bottom stays clear of the map's help line (DrawManager.DrawHelpline).
        const int HELPLINECLEARANCE = 130;

        static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "welcome", "Each month a card sets the conditions and the Zed break out. Choose a territory for your zeppelin: an infested one to fight there. Drag to move the map, wheel to zoom." },
        };

        class Note
        {
            public string title;
            public string text;
            public string wrapped;
            public float height;
            public float transition;
        }

        List<Note> notes = new List<Note>();
        List<string> shownKeys = new List<string>();
        bool hovering;

        /// <summary>
        /// Queues a note unless its key has been shown already.
        /// </summary>
        public void AddItem(string title, string key, Player player)
        {
            if (shownKeys.Contains(key) || shownKeys.Count >= Constants.MAXTUTORIALS)
                return;
            shownKeys.Add(key);
            string text;
            if (!texts.TryGetValue(key, out text))
                text = key;
            notes.Add(new Note { title = title, text = text });
        }

        public bool HasHovering()
        {
            return hovering;
        }

        /// <summary>
        /// The note's height, sized to its wrapped text; both are worked out once.
        /// </summary>
        float NoteHeight(Note note)
        {
            if (note.wrapped == null)
            {
                note.wrapped = Assets.screenManager.drawmanager.StringWrap(note.text, NOTEWIDTH - 24, Assets.Fonts.share018, 0.5f);
                note.height = 32 + Assets.screenManager.drawmanager.GetStringHeight(note.wrapped, Assets.Fonts.share018, 0.5f) + 12;
            }
            return note.height;
        }

        Vector2 NotePosition(float noteHeight)
        {
            return new Vector2(Constants.optionsData.VideoWidth - NOTEWIDTH - 20, Constants.optionsData.VideoHeight - HELPLINECLEARANCE - noteHeight);
        }

        public void UpdateInput(float elapsedTime, InputManager inputManager, Player player)
        {
            hovering = false;
            if (notes.Count <= 0)
                return;
            Note note = notes[0];
            note.transition = Helpers.Transition(elapsedTime, note.transition, 0.3f);
            float noteHeight = NoteHeight(note);
            Vector2 pos = NotePosition(noteHeight);
            Point mouse = inputManager.MousePos;
            hovering = mouse.X >= pos.X && mouse.X <= pos.X + NOTEWIDTH && mouse.Y >= pos.Y && mouse.Y <= pos.Y + noteHeight;
            if (hovering && inputManager.MouseLeftClick)
                notes.RemoveAt(0); // hovering stays set this frame, so the click doesn't reach the map
        }

        public void Draw()
        {
            if (notes.Count <= 0)
                return;
            Note note = notes[0];
            float noteHeight = NoteHeight(note);
            Vector2 pos = NotePosition(noteHeight);
            Assets.screenManager.drawmanager.DrawPaper(pos.X, pos.Y, NOTEWIDTH, noteHeight, Helpers.fadeColor(Color.White, note.transition));
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din018, note.title, pos + new Vector2(12, 8), Helpers.fadeColor(Color.Black, note.transition), 0, TextAlign.leftTop, 0.7f);
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.share018, note.wrapped, pos + new Vector2(12, 32), Helpers.fadeColor(new Color(0, 0, 0, 200), note.transition), 0, TextAlign.leftTop, 0.5f);
        }
    }
}
