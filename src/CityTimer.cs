/*
 * Counts down alternating day and night phases, supplies the sky colour and the on-screen clock,
 * and fades a cricket ambience in and out. Update always adjusts the cricket loop but only moves
 * the clock while activated. When currentTime reaches zero it flips the phase, firing nightEvent
 * at dusk or playing the rooster at dawn, and reloads the phase length. GetSkyColor blends colours
 * across each phase and, as a side effect, starts the crickets and the night sound in the last
 * seconds of day and marks the crickets to stop before dawn, so the crickets only start if it is
 * called during that window.
 */
using System;
using SFML.Graphics;
using SFML.Audio;
using SFML.Window;

namespace TalnoNo
{
    public class CityTimer
    {
        enum TimeState
        {
            daytime,
            nighttime
        }

        /// <summary>
        /// Seconds of blending into the next phase at the end of each phase; also the fade-out time
        /// of the crickets.
        /// </summary>
        const int DAYTRANSITIONTIME = 3;
        /// <summary>
        /// Seconds for the crickets to fade up from silence.
        /// </summary>
        const int CRICKETLOOP_VOLUMERAMPTIME = 10;
        float currentTime;
        bool isActive;
        Sound cricketLoop;
        float cricketVolume;
        bool cricketActive;
        
        TimeState timeState;
        /// <summary>
        /// Scales both phase lengths; 0.5 halves each one.
        /// </summary>
        float timeModifier;

        event EventHandler<EventArgs> nightEvent;

        public bool IsNighttime
        {
            get { return (timeState == TimeState.nighttime); }
        }

        public CityTimer(EventHandler<EventArgs> nightevent, float modifier)
        {
            timeModifier = modifier;
            // timeState defaults to daytime, so the timer starts with a full day.
            currentTime = GetDaySeconds();
            nightEvent = nightevent;

            cricketLoop = Assets.screenManager.audiomanager.GetSound("crickets");
            if (cricketLoop != null)
            {
                cricketLoop.Loop = true;
            }
        }

        /// <summary>
        /// Stops the crickets at once instead of fading them.
        /// </summary>
        public void DoVictoryCleanup()
        {
            if (cricketLoop != null)
            {
                cricketActive = false;
                cricketLoop.Stop();
            }
        }

        /// <summary>
        /// Returns the length of the current phase, so timeState must be updated first to get the
        /// next phase's length; the product is truncated to whole seconds.
        /// </summary>
        private int GetDaySeconds()
        {
            if (timeState == TimeState.daytime)
            {
                return (int)(Constants.DAYTIME_SECONDS * timeModifier);
            }

            return (int)(Constants.NIGHTTIME_SECONDS * timeModifier);
        }

        public float GetTimeFloat()
        {
            return currentTime;
        }

        public string GetTime()
        {
            // currentTime is read as seconds and shown as minutes and seconds, so 75.4 gives 1:15;
            // a negative value makes the DateTime constructor throw, and an empty string is
            // returned.
            try
            {
                TimeSpan ts = TimeSpan.FromSeconds(currentTime);
                DateTime dt = new DateTime(ts.Ticks);
                return dt.ToString("m:ss");
            }
            catch
            {
                return String.Empty;
            }
        }

        public void SetTime(int time)
        {
            currentTime = time;
        }

        public void Activate()
        {
            isActive = true;
        }

        public void Deactivate()
        {
            isActive = false;
        }

        void PlayCrickets()
        {
            cricketVolume = 0f;
            cricketActive = true;
        }

        public void Update(float elapsedTime)
        {
            // The cricket fade runs before the active check, so it keeps fading while the clock is
            // stopped.
            if (cricketLoop != null)
            {
                if (cricketActive)
                {
                    // Helpers.Transition moves the volume up over CRICKETLOOP_VOLUMERAMPTIME
                    // seconds.
                    cricketVolume = Helpers.Transition(elapsedTime, cricketVolume, CRICKETLOOP_VOLUMERAMPTIME);
                    
                    if (cricketLoop.Status != SoundStatus.Playing)
                    {
                        cricketLoop.Play();
                    }
                }
                else
                {
                    // The negative duration makes the same helper ramp the volume down over
                    // DAYTRANSITIONTIME seconds.
                    cricketVolume = Helpers.Transition(elapsedTime, cricketVolume, -DAYTRANSITIONTIME);

                    // The loop is stopped only once the fade has reached zero, so it is not cut
                    // off mid-fade.
                    if (!(cricketVolume > 0f))
                    {
                        if (cricketLoop.Status == SoundStatus.Playing)
                        {
                            cricketLoop.Stop();
                        }
                    }
                }

                // Set on every frame, so changes to the sound volume option take effect
                // immediately.
                cricketLoop.Volume = Constants.optionsData.soundVolume * cricketVolume * Constants.systemVolumeModifier;
            }

            if (!isActive)
            {
                return;
            }

            // Time past zero in the final frame is dropped when the phase length is reloaded
            // below.
            currentTime -= elapsedTime;
            if (currentTime <= 0f)
            {
                if (timeState == TimeState.daytime)
                {
                    timeState = TimeState.nighttime;

                    if (nightEvent != null)
                    {
                        nightEvent(this, new EventArgs());
                    }
                }
                else
                {
                    timeState = TimeState.daytime;
                    Assets.screenManager.audiomanager.PlaySound("rooster1");
                    cricketActive = false;
                }

                // Called after timeState flips, so it returns the new phase's length.
                currentTime = GetDaySeconds();
            }
        }

        /// <summary>
        /// One-shot flags that make the dusk sound and the cricket start happen once per evening
        /// and the cricket stop once per morning.
        /// </summary>
        bool hasPlayedNightTransition;
        bool hasPlayedMorningTransition;

        public Color GetSkyColor()
        {
            // day: 170, 224, 255
            // daydusk: 255, 160, 0

            // night: 0, 20, 35
            // nightdusk: 0, 48, 80

            Color colorDay = new Color(170, 224, 255);
            Color colorDayDusk = new Color(255, 160, 0);

            Color colorNight = new Color(0, 20, 35);
            Color colorNightDusk = new Color(0, 48, 80);

            if (IsNighttime == false)
            {
                // When a day phase starts, currentTime equals the phase length, the ratio is 1 and
                // transition is 0, giving pure colorDay; as currentTime falls to DAYTRANSITIONTIME
                // the transition reaches 1, giving colorDayDusk.
                if (currentTime > DAYTRANSITIONTIME)
                {
                    float transition = currentTime - DAYTRANSITIONTIME;
                    transition /= GetDaySeconds() - DAYTRANSITIONTIME;
                    transition = Helpers.Clamp(1f - (transition));

                    // reset night transition bool
                    hasPlayedNightTransition = false;

                    return Helpers.Lerp(colorDay, colorDayDusk, transition);
                }
                else
                {
                    // First call during the day's final seconds; this is only reached if
                    // GetSkyColor is called inside that window.
                    if (!hasPlayedNightTransition)
                    {
                        hasPlayedNightTransition = true;
                        Assets.screenManager.audiomanager.PlaySound("nighttransition");

                        // start crickets
                        PlayCrickets();

                        // reset morning transition bool
                        hasPlayedMorningTransition = false;
                    }

                    // In the final seconds currentTime runs from DAYTRANSITIONTIME to 0, so at 1.5
                    // seconds the colour is halfway from dusk orange to night.
                    float transition = currentTime / DAYTRANSITIONTIME;
                    transition = Helpers.Clamp(1f - (transition));
                    return Helpers.Lerp(colorDayDusk, colorNight, transition);
                }
            }
            else
            {
                // Night mirrors the day: colorNight moves toward colorNightDusk over the phase,
                // then blends to colorDay in the final seconds.
                if (currentTime > DAYTRANSITIONTIME)
                {
                    float transition = currentTime - DAYTRANSITIONTIME;
                    transition /= GetDaySeconds() - DAYTRANSITIONTIME;
                    transition = Helpers.Clamp(1f - (transition));

                    return Helpers.Lerp(colorNight, colorNightDusk, transition);
                }
                else
                {
                    if (!hasPlayedMorningTransition)
                    {
                        hasPlayedMorningTransition = true;

                        // stop crickets
                        cricketActive = false;
                    }

                    float transition = currentTime / DAYTRANSITIONTIME;
                    transition = Helpers.Clamp(1f - (transition));
                    return Helpers.Lerp(colorNightDusk, colorDay, transition);
                }
            }
        }

        public void Draw()
        {
            // The sun or moon is drawn 35 pixels left of a point 15 pixels below the top centre of
            // the screen, with the clock text just to its right.
            Vector2 p = new Vector2(Constants.optionsData.VideoWidth / 2, 15);

            // draw sun or moon
            if (timeState == TimeState.daytime)
            {
                float glowScale = 2f + Helpers.Pulse(0.5f, 4f);
                Assets.screenManager.drawmanager.Draw(Sprites.particles.glow16, p + new Vector2(-35, 0), new Color(255, 200, 0, 160), 0f, glowScale);

                Assets.screenManager.drawmanager.Draw(Sprites.menu.sun, p + new Vector2(-35, 0), Color.White, 0f, 1f);
            }
            else
            {
                // The night glow has a larger base scale than the day's, 2.5 against 2, and both
                // pulse through Helpers.Pulse.
                float glowScale = 2.5f + Helpers.Pulse(0.5f, 4f);
                Assets.screenManager.drawmanager.Draw(Sprites.particles.glow16, p + new Vector2(-35, 0), new Color(0, 160, 255, 192), 0f, glowScale);

                Assets.screenManager.drawmanager.Draw(Sprites.menu.moon, p + new Vector2(-35, 0), Color.White, 0f, 1f);
            }

            // draw time
            try
            {
                TimeSpan ts = TimeSpan.FromSeconds(currentTime);
                DateTime dt = new DateTime(ts.Ticks);
                string s = dt.ToString("m:ss");

                // font is actually d-din: 27
                Assets.screenManager.drawmanager.DrawString(Assets.Fonts.din027, s, p + new Vector2(-18, -5), Color.White, 0f, TextAlign.leftCenter, 0.9f);
            }
            catch
            {
                // do nothing
            }
        }
    }
}
