using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// One layer of the game's screen stack. Transition runs from 0 to 1 as the screen enters and
    /// back to 0 as it exits; the screen manager removes it once it has run out.
    /// </summary>
    public abstract class Screen
    {
        public ScreenManager ScreenManager { get; set; }

        /// <summary>
        /// Seconds to fade in and to fade out.
        /// </summary>
        protected float transitionOnTime = 0.3f;
        protected float transitionOffTime = 0.3f;

        float transition;
        bool isExiting;

        public float Transition { get { return transition; } }
        public bool IsExiting { get { return isExiting; } }

        /// <summary>
        /// True once an exiting screen has faded out completely.
        /// </summary>
        public bool IsDone { get { return isExiting && transition <= 0; } }

        /// <summary>
        /// Starts the fade out; the screen is removed and told Exited() when it ends.
        /// </summary>
        public virtual void ExitScreen()
        {
            isExiting = true;
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update(float elapsedTime)
        {
            if (isExiting)
                transition = transitionOffTime <= 0 ? 0 : Helpers.Transition(elapsedTime, transition, -transitionOffTime);
            else
                transition = transitionOnTime <= 0 ? 1 : Helpers.Transition(elapsedTime, transition, transitionOnTime);
        }

        /// <summary>
        /// Called only for the top screen.
        /// </summary>
        public virtual void UpdateInput(float elapsedTime, InputManager inputManager)
        {
        }

        public virtual void Draw(float elapsedTime)
        {
        }

        /// <summary>
        /// Called when another screen is put on top of this one.
        /// </summary>
        public virtual void LostFocus()
        {
        }

        /// <summary>
        /// Called once the screen has been removed.
        /// </summary>
        public virtual void Exited()
        {
        }

        public virtual void PositionMenuItems()
        {
        }
    }
}
