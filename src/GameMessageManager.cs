/*
 * Keeps text messages pinned to tile positions, ages them in Update and draws them rising and
 * fading in Draw; each lasts LIFETIME seconds.
 */
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// Short messages that rise and fade above a tile of the city.
    /// </summary>
    public class GameMessageManager
    {
        const float LIFETIME = 2f;

        class GameMessage
        {
            public string[] lines;
            public float x, y;
            public Color color;
            public float life;
        }

        List<GameMessage> messages = new List<GameMessage>();

        public int Count { get { return messages.Count; } }

        public void AddMessage(string[] lines, int tileX, int tileY, Color color)
        {
            messages.Add(new GameMessage { lines = lines, x = tileX * Constants.TILESIZE, y = tileY * Constants.TILESIZE, color = color });
        }

        public void Update(float elapsedTime)
        {
            for (int i = messages.Count - 1; i >= 0; i--)
            {
                // life runs from 0 to 1 over LIFETIME, so a 0.5 s frame adds 0.25. Walking
                // backwards lets RemoveAt drop a finished message without skipping the next one.
                messages[i].life += elapsedTime / LIFETIME;
                if (messages[i].life >= 1f)
                    messages.RemoveAt(i);
            }
        }

        public void Draw()
        {
            for (int i = 0; i < messages.Count; i++)
            {
                GameMessage m = messages[i];
                Vector2 pos = Helpers.GetCoordsFromWorld(m.x, m.y) - new Vector2(0, 20 + 30 * m.life);
                Color c = Helpers.fadeColor(m.color, 1f - m.life);
                for (int j = 0; j < m.lines.Length; j++)
                    Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid027, m.lines[j], pos + new Vector2(0, j * 18), c, Helpers.fadeColor(Color.Black, 1f - m.life), 0f, TextAlign.CenterCenter, 0.6f);
            }
        }
    }
}
