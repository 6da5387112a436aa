using System;

namespace TalnoNo
{
    /// <summary>
    /// The window over the control bar that, while open, takes the clicks the units would get.
    /// </summary>
    public class FilterWindow
    {
        public bool isActive;
        public bool isCurrentlyHovering;

        Player ownerPlayer;
        EventHandler<EventArgs> quitEvent;

        public FilterWindow(Player player, EventHandler<EventArgs> onQuit)
        {
            ownerPlayer = player;
            quitEvent = onQuit;
        }

        #region City side

        /// <summary>
        /// The city draws the window by its phase; closed, there is nothing to draw.
        /// </summary>
        public void Draw(CityScape.CityScapeState cityState)
        {
            if (!isActive)
                return;
        }

        #endregion
    }
}
