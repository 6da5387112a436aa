/*
 * Animates one arrow that flies from one territory's capital to another on the world map and
 * reports its arrival. Activate records the two territory indices and the flight time, resets
 * progress and stores the arrow's heading. Update advances progress each frame; on reaching the
 * end it turns the icon dormant and raises the done event. Draw places and fades the arrow from
 * the same progress value. Instances are reusable: a dormant icon can be activated again, and both
 * Update and Draw do nothing while dormant.
 */
using System;
using SFML;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    class SwarmIcon
    {
        /// <summary>
        /// May be null. When set, it receives int01 as the destination territory and int02 as 1,
        /// one level per arrival.
        /// </summary>
        event EventHandler<GenericArgs> doneEvent;
        int startTerritory;
        int endTerritory;

        //Animation
        float transitionMax;
        /// <summary>
        /// Progress from 0 to 1, clamped, advanced by elapsed time relative to transitionMax.
        /// </summary>
        float transition;

        float arrowAngle;


        enum SwarmIconState
        {
            dormant,
            active,
        }

        /// <summary>
        /// Defaults to dormant, so a newly built icon counts as free until Activate is called.
        /// </summary>
        SwarmIconState swarmIconState;

        public bool isDormant { get { return swarmIconState == SwarmIconState.dormant; } }

        public SwarmIcon(EventHandler<GenericArgs> donevent)
        {
            doneEvent = donevent;
        }

        public void Activate(int start, int end, float transTime, GeoScape geoscape)
        {
            transitionMax = transTime;

            startTerritory = start;
            endTerritory = end;

            transition = 0;
            swarmIconState = SwarmIconState.active;

            //Store the arrow angle
            Vector2 beginVec = Helpers.GetCoordsFromWorld(geoscape.Territories[startTerritory].CapitalPosition.X, geoscape.Territories[startTerritory].CapitalPosition.Y);
            Vector2 endVec = Helpers.GetCoordsFromWorld(geoscape.Territories[endTerritory].CapitalPosition.X, geoscape.Territories[endTerritory].CapitalPosition.Y);
            // Computed once per flight because the endpoints do not change while the icon is
            // active.
            arrowAngle = Helpers.GetVectorAngle(beginVec, endVec);
        }

        public void Update(float elapsedTime)
        {
            //No update if dormant
            if (swarmIconState == SwarmIconState.dormant) { return; }

            transition = Helpers.Clamp(transition + Helpers.GetDelta(elapsedTime, transitionMax));

            if (transition >= 1)
            {
                // Made dormant before the callback runs, so a handler looking for a free icon can
                // reuse this one straight away.
                swarmIconState = SwarmIconState.dormant;

                //Do done event
                if (doneEvent != null)
                {
                    GenericArgs args = new GenericArgs();
                    args.int01 = endTerritory;
                    args.int02 = 1;
                    doneEvent(this, args);
                }
            }
        }


        public void Draw(GeoScape ownerGeoscape)
        {
            //No draw on dormant
            if (swarmIconState == SwarmIconState.dormant) { return; }

            Vector2 leftSide = Helpers.GetCoordsFromWorld(ownerGeoscape.Territories[startTerritory].CapitalPosition.X * Constants.TILESIZE, ownerGeoscape.Territories[startTerritory].CapitalPosition.Y * Constants.TILESIZE);
            Vector2 rightSide = Helpers.GetCoordsFromWorld(ownerGeoscape.Territories[endTerritory].CapitalPosition.X * Constants.TILESIZE, ownerGeoscape.Territories[endTerritory].CapitalPosition.Y * Constants.TILESIZE);

            //Move the tracking icon to the new position
            Vector2 position = Helpers.Lerp(leftSide, rightSide, Helpers.smoothstep(transition));

            //Transparency rules
            float alpha = 1.0f;
            float localTransition = transition;

            //Early transparency
            float earlyTrans = .3f;
            // Fades in over the first 30 percent of the flight. At transition 0.15,
            // localTransition is 0.5 and alpha is 0.5.
            if (transition < earlyTrans)
            {
                float earlyFactor = 1f / earlyTrans; //(growth constant)
                localTransition = transition * earlyFactor;
                alpha = Helpers.Lerp(0, 1, localTransition);
            }


            float lateTrans = .7f;
            // Fades out over the last 30 percent. At 0.85, (0.85 - 0.7) / 0.3 = 0.5, so alpha is
            // 0.5. Between 0.3 and 0.7, alpha stays at 1.
            if (transition > lateTrans)
            {
                localTransition = (transition - lateTrans);
                float lateFactor = 1f / (1f - lateTrans);
                localTransition = localTransition * lateFactor;
                alpha = Helpers.Lerp(1, 0, localTransition);
            }

            // Negating the stored angle and adding roughly pi turns the arrow sprite to face along
            // the flight.
            Assets.screenManager.drawmanager.Draw(Sprites.menu.arrow, position, Color.White, -arrowAngle + 3.14f, alpha);
        }

    }
}
