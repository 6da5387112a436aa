using System;
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The message console: errors and notes from the game, shown on screen while ShowMessages
    /// (the debug switch) is on.
    /// </summary>
    public class GameConsole
    {
        const int MAXMESSAGES = 12;

        List<string> messages = new List<string>();

        /// <summary>
        /// The debug switch: shows the messages and enables the debug keys.
        /// </summary>
        public bool ShowMessages;

        public void AddMessage(string message)
        {
            Console.WriteLine(message);
            messages.Add(message);
            if (messages.Count > MAXMESSAGES)
                messages.RemoveAt(0);
        }

        public string[] Messages { get { return messages.ToArray(); } }

        public void Draw()
        {
            if (!ShowMessages)
                return;
            Vector2 pos = new Vector2(10, 10);
            foreach (string message in messages)
            {
                Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.share018, message, pos, Color.White, Color.Black, 0, TextAlign.leftTop, 0.5f);
                pos.Y += 16;
            }
        }
    }
}
