using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// A world-map phase. Activating it shows a fanfare banner; when the banner has played,
    /// StartOrders begins the phase's own work.
    /// </summary>
    public class GeoControlMode : ControlMode
    {
        const float FANFAREINTIME = 0.3f;
        const float FANFAREHOLDTIME = 1.2f;
        const float FANFAREOUTTIME = 0.3f;

        protected float fanfareFontSize = 2.8f;
        float fanfareTransition;
        float fanfareHold;
        bool fanfareActive;
        bool fanfareLeaving;

        /// <summary>
        /// Starts the fanfare banner; StartOrders follows once it has shown.
        /// </summary>
        public override void Activate(int playerIndex, GenericArgs e)
        {
            fanfareTransition = 0;
            fanfareHold = 0;
            fanfareActive = true;
            fanfareLeaving = false;
        }

        /// <summary>
        /// Begins the phase's work once its fanfare is done.
        /// </summary>
        public virtual void StartOrders()
        {
        }

        /// <summary>
        /// Runs the banner in, holds it, and calls StartOrders as it leaves. A click cuts the hold.
        /// </summary>
        public void UpdateFanfare(float elapsedTime, InputManager inputManager)
        {
            if (!fanfareActive && fanfareTransition <= 0)
                return;
            if (fanfareActive && !fanfareLeaving)
            {
                fanfareTransition = Helpers.Transition(elapsedTime, fanfareTransition, FANFAREINTIME);
                if (fanfareTransition >= 1)
                {
                    fanfareHold += elapsedTime;
                    if (fanfareHold >= FANFAREHOLDTIME || (inputManager != null && inputManager.MouseLeftClick))
                    {
                        fanfareLeaving = true;
                        fanfareActive = false;
                        StartOrders();
                    }
                }
                return;
            }
            fanfareTransition = Helpers.Transition(elapsedTime, fanfareTransition, -FANFAREOUTTIME);
        }

        public void DrawFanfare(string title, string subtitle, Color color)
        {
            if (fanfareTransition <= 0)
                return;
            Vector2 center = Helpers.GetScreenCenter();
            Color shade = Helpers.fadeColor(new Color(0, 0, 0, 96), fanfareTransition);
            Assets.screenManager.drawmanager.Draw(Sprites.menu.glowRectangle, new Vector2(center.X, 150), shade, 0, 3.5f);
            float titleScale = Helpers.PopLerp(0, fanfareFontSize * 1.15f, fanfareFontSize, fanfareTransition) * 0.6f;
            Assets.screenManager.drawmanager.DrawString(Assets.Fonts.accid063, title, new Vector2(center.X + 3, 133), Helpers.fadeColor(Color.Black, fanfareTransition), 0, TextAlign.CenterCenter, titleScale);
            Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid063, title, new Vector2(center.X, 130), Helpers.fadeColor(color, fanfareTransition), Helpers.fadeColor(Color.Black, fanfareTransition), 0, TextAlign.CenterCenter, titleScale);
            Assets.screenManager.drawmanager.DrawStringOutline(Assets.Fonts.accid036, subtitle, new Vector2(center.X, 190), Helpers.fadeColor(Color.White, fanfareTransition), Helpers.fadeColor(Color.Black, fanfareTransition), 0, TextAlign.CenterCenter, 1.0f);
        }

        /// <summary>
        /// The world map darkens no tiles in this version: there is nothing to wipe.
        /// </summary>
        public void ClearDarkTiles()
        {
        }
    }
}
