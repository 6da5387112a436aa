/*
 * Moves a geoscape zeppelin through a one-way sequence of states: orders, moving to a destination,
 * waiting there, returning, and dormant. ResetToReadyState puts it back to orders. GotoDestination
 * starts the trip and stores the arrival and arrival-done handlers. The owner then calls
 * UpdateBaseInput each frame, and the zeppelin only advances while it is active.
 * positionTransition goes from 0 to 1 on the way out and back to 0 on return, and the screen
 * position is rebuilt from it every active frame. On reaching home, the stored done handler is
 * raised.
 */
using System;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    public class Zeppelin
    {

        /// <summary>
        /// Set by SetInfo. geocontrolmode must be set before GotoDestination, which calls
        /// ClearDarkTiles on it.
        /// </summary>
        private GeoScape geoScape;
        public GeoScape geoscape
        {
            get { return geoScape; }
        }
        private ZeppelinState zepState = ZeppelinState.Orders;
        public ZeppelinState ZepState
        {
            get { return zepState; }
        }
        public bool IsInOrderMode
        {
            get { return zepState == ZeppelinState.Orders;  }
        }

        protected int drawLength = 64; //Length of sprite
        protected int drawWidth = 64; //Width of sprite
        /// <summary>
        /// The height at which the sprite is drawn and to which the vertical line reaches.
        /// </summary>
        private int altitude = 512;
        protected SpriteData image;

        float activeTransition;
        public float ActiveTransition
        {
            get
            {
                return activeTransition;
            }
        }

        Vector2 position;
        public Vector2 Position
        {
            get
            {
                return position;
            }
        }
        /// <summary>
        /// basePosition and destinationPosition are in tile units; position is in world units,
        /// already multiplied by TILESIZE.
        /// </summary>
        Vector2 basePosition;
        Vector2 destinationPosition;
        /// <summary>
        /// 0 is at base and 1 is at the destination. The wait timer runs separately in
        /// waitTransition.
        /// </summary>
        float positionTransition;
        float waitTransition;

        private event EventHandler<EventArgs> OnArrival;
        private event EventHandler<EventArgs> OnArrivalDone;
        protected event EventHandler<EventArgs> OnDone;

        protected string name;
        public string Name
        {
            get { return name; }
        }

        protected string typeName;
        public string TypeName
        {
            get { return typeName; }
        }

        GeoControlMode geocontrolmode;
        public GeoControlMode geoControlMode
        {
            get { return geocontrolmode; }
        }

        public enum ZeppelinState
        {
            Orders, MoveToDestination, WaitingAtDestination, ReturnToHeadquarters, Dormant
        }

        public Zeppelin()
        {

        }

        public void SetInfo(GeoScape geo, GeoControlMode geocontrol)
        {
            geoScape = geo;
            geocontrolmode = geocontrol;
        }

        /// <summary>
        /// Reset when the wait ends so the return sound plays once per return trip.
        /// </summary>
        private bool hasPlayedReturnSound = false;

        /// <summary>
        /// Sets the behavior for when the zeppelin is done.
        /// </summary>
        /// <param name="doneEvent"></param>
        public void SetDoneEvent(EventHandler<EventArgs> doneEvent)
        {
            // Replaces any earlier handler rather than adding to it; the arrival handlers are
            // replaced the same way by GotoDestination.
            OnDone = doneEvent;
        }

        /// <summary>
        /// Calls the stored OnDone event.
        /// </summary>
        public void OnDoneEvent()
        {
            if (OnDone == null)
                return;
            OnDone(this, new EventArgs());
        }

        public void SetBasePosition(float x, float y)
        {
            basePosition = new Vector2(x, y);
            // Sets the drawn position at once, so the zeppelin appears at its base before any
            // movement.
            position = new Vector2(x * Constants.TILESIZE, y * Constants.TILESIZE);
        }

        public void SetName(string zepname)
        {
            name = zepname;
        }

        #region Updates

        public void UpdateBaseInput(float elapsedTime, InputManager inputManager, bool isActive)
        {
            //Update active transition stuff
            if (isActive)
                activeTransition = Helpers.Clamp(activeTransition + Helpers.GetDelta(elapsedTime, 0.6f));
            else
                activeTransition = Helpers.Clamp(activeTransition - Helpers.GetDelta(elapsedTime, 0.6f));

            // An inactive zeppelin keeps its state and position, so its trip pauses until it is
            // active again.
            if (isActive == false)
                return;

            if (zepState == ZeppelinState.Orders)
            {
                UpdateInput(elapsedTime, inputManager, isActive);
            }
            else if (zepState == ZeppelinState.MoveToDestination)
            {
                positionTransition = Helpers.Clamp(positionTransition + Helpers.GetDelta(elapsedTime, Constants.ZEPMOVETIME));
                // The arrival handler fires once, because the state changes in the same frame.
                if (positionTransition >= 1.0f)
                {
                    if (OnArrival != null)
                        OnArrival(this, new EventArgs());
                    zepState = ZeppelinState.WaitingAtDestination;
                    waitTransition = 0.0f;
                }
            }
            else if (zepState == ZeppelinState.WaitingAtDestination)
            {
                waitTransition = Helpers.Clamp(waitTransition + Helpers.GetDelta(elapsedTime, Constants.ZEPWAITTIME));
                if (waitTransition >= 1.0f)
                {
                    if (OnArrivalDone != null)
                        OnArrivalDone(this, new EventArgs());
                    zepState = ZeppelinState.ReturnToHeadquarters;
                    hasPlayedReturnSound = false;
                }
            }
            else if (zepState == ZeppelinState.ReturnToHeadquarters)
            {

                if (hasPlayedReturnSound == false)
                {
                    hasPlayedReturnSound = true;
                    Assets.screenManager.audiomanager.PlaySound("zepreturn", 
                        Helpers.RandFloat(0.9f, 1.1f));
                }

                positionTransition = Helpers.Clamp(positionTransition - Helpers.GetDelta(elapsedTime, Constants.ZEPMOVETIME));
                // Once back at 0, the zeppelin goes dormant and raises the done handler once.
                if (positionTransition <= 0.0f)
                {
                    zepState = ZeppelinState.Dormant;
                    positionTransition = 0.0f;
                    if (OnDone != null)
                        OnDone(this, new EventArgs());
                }
            }

            // Eases the transition and then interpolates from base to destination. The sine term
            // adds an arc of up to 256 to both X and Y. It is zero at either end and largest when
            // the eased value is 0.5.
            float parabola = Helpers.smoothstep(positionTransition);
            position.X = Helpers.Lerp(basePosition.X * Constants.TILESIZE, destinationPosition.X * Constants.TILESIZE, parabola);
            position.Y = Helpers.Lerp(basePosition.Y * Constants.TILESIZE, destinationPosition.Y * Constants.TILESIZE, parabola);

            position.Y += 256.0f * (float)Math.Sin(parabola * Math.PI);
            position.X += 256.0f * (float)Math.Sin(parabola * Math.PI);
        }

        #endregion

        #region Events
        /// <summary>
        /// Travels the Zeppelin to the destination.
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="arrivalEvent"></param>
        /// <param name="arrivalDoneEvent"></param>
        public void GotoDestination(Vector2 destination, EventHandler<EventArgs> arrivalEvent, EventHandler<EventArgs> arrivalDoneEvent)
        {
            //Wipe dark tiles
            geocontrolmode.ClearDarkTiles();

            destinationPosition = destination;
            zepState = Zeppelin.ZeppelinState.MoveToDestination;
            OnArrival = arrivalEvent;
            OnArrivalDone = arrivalDoneEvent;

            //Audio
            Assets.screenManager.audiomanager.PlaySound("zepmove", Helpers.RandFloat(0.9f, 1.1f));
        }
        #endregion

        #region Methods

        public virtual void UpdateInput(float elapsedTime, InputManager inputManager, bool isActive)
        {
           
        }

        /// <summary>
        /// Called when the player has clicked on the button.
        /// </summary>
        public virtual void Activate()
        {
            // Restarts the fade-in; UpdateBaseInput then raises it while active.
            activeTransition = 0.0f;
        }

        public virtual void ResetToReadyState()
        {
            zepState = ZeppelinState.Orders;
        }
        #endregion
        #region Drawing
        public virtual void Draw(bool isActive)
        {
            Draw2D();
        }

        public virtual void DrawLines(bool isActive)
        {
            // A dormant zeppelin draws no lines. The line runs from ground level at z 2 straight
            // up to altitude at the same x and y.
            if (zepState == ZeppelinState.Dormant)
                return;
            Assets.screenManager.drawmanager.DrawLineCircle(position.X, position.Y, 2.0f, 35.0f,8.0f, Constants.GEOZEPPELINCOLOR);
            Assets.screenManager.drawmanager.DrawLine(position.X, position.Y, 2.0f, position.X, position.Y, altitude, Constants.GEOZEPPELINCOLOR, Constants.GEOZEPPELINCOLOR);
        }
        
        public virtual void Draw2D()
        {

        }

        public virtual void Draw3D()
        {
            // Hidden while dormant. Otherwise the sprite is drawn as a north-facing polygon at
            // altitude.
            if (zepState == ZeppelinState.Dormant)
                return;
            Assets.screenManager.drawmanager.DrawPoly(position.X, position.Y, altitude, 0.0f, 0.0f, drawLength, drawWidth, 0.0f, image, Cardinal.north, Color.White);
        }
        #endregion
    }
}
