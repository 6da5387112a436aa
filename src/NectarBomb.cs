/*
 * Runs a single zombie bait device through dormant, pre-ignition, igniting and active states.
 * Activate places it and precomputes the tiles within range. The next Update plays a start sound,
 * the bomb ignites over one second, and it then stays active for its lifetime, emitting smoke
 * every 0.1 s and pulling zombies every 0.5 s, before returning to dormant with a stop sound. A
 * looping sound plays while active, and each call on it sits in a try block whose errors are
 * swallowed. Draw3D draws the device and a blinking glow whenever it is not dormant.
 */
using System;
using SFML.Graphics;
using SFML.Audio;
using SFML.Window;

namespace TalnoNo
{
    class NectarBomb
    {
        enum NectarBombState
        {
            dormant,
            preIgnition,
            igniting,
            active
        }

        Sound nectarSound;
        /// <summary>
        /// Drawn width and height of the bomb sprite.
        /// </summary>
        const int BOMBSIZE = 48;
        /// <summary>
        /// Seconds spent igniting before the bomb becomes active.
        /// </summary>
        const float IGNITETIME = 1f;

        float maxlifetime;
        int maxRange;
        int centerX;
        int centerY;
        float smokeTimer;
        /// <summary>
        /// Countdowns to the next smoke puff and the next attraction pulse; both start at 0, so the
        /// first active frame does both, and neither is reset between uses.
        /// </summary>
        float attractionTimer;

        /// <summary>
        /// Tiles within maxRange of the centre, filled by Activate and cleared by Deactivate;
        /// AttractZed does nothing while this is null or empty.
        /// </summary>
        Point[] nectarTiles;
        
        event EventHandler<EventArgs> onZombieAttract;
        float stateTransition; // 0f to 1f

        NectarBombState nectarbombState;

        public int CenterX
        {
            get { return centerX; }
        }

        public int CenterY
        {
            get { return centerY; }
        }

        public bool IsPlanned
        {
            // True only from Activate until the next Update, which moves the state on to igniting.
            get { return nectarbombState == NectarBombState.preIgnition; }
        }

        public bool IsDormant
        {
            get { return nectarbombState == NectarBombState.dormant; }
        }

        public NectarBomb(float lifetime, int range, EventHandler<EventArgs> ev)
        {
            onZombieAttract = ev;
            maxlifetime = lifetime;
            maxRange = range;

            // Errors while loading the sound are swallowed, leaving nectarSound null and the bomb
            // silent.
            try
            {
                nectarSound = Assets.screenManager.audiomanager.GetSound("nectarloop");
                if (nectarSound != null)
                {
                    nectarSound.Loop = true;
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Mutes rather than stops; while active, the next Update sets the volume back to the
        /// option value.
        /// </summary>
        public void OnLostFocus()
        {
            try
            {
                if (nectarSound == null)
                {
                    return;
                }

                nectarSound.Volume = 0f;
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Cancels the bomb at any stage without playing the stop sound.
        /// </summary>
        public void Deactivate()
        {
            nectarbombState = NectarBombState.dormant;
            nectarTiles = null;
            stateTransition = 0f;
            
            try
            {
                if (nectarSound != null)
                {
                    if (nectarSound.Status == SoundStatus.Playing)
                    {
                        nectarSound.Stop();
                    }
                }
            }
            catch
            {
                // do nothing
            }
        }

        public void Activate(int x, int y, CityScape city)
        {
            centerX = x;
            centerY = y;
            // Tiles are computed once here from the city, since the bomb does not move once
            // placed.
            nectarTiles = Helpers.GetCirclePoints(city, centerX, centerY, maxRange);
            nectarbombState = NectarBombState.preIgnition;
        }

        public void Update(float elapsedTime, World world)
        {
            if (nectarbombState == NectarBombState.dormant)
            {
                return;
            }

            // preIgnition lasts one frame: the start sound plays and igniting begins at once.
            if (nectarbombState == NectarBombState.preIgnition)
            {
                Assets.screenManager.audiomanager.PlaySound("nectarstart", 0.9f);
                nectarbombState = NectarBombState.igniting;
            }
            else if (nectarbombState == NectarBombState.igniting)
            {
                // stateTransition climbs from 0 to 1 over IGNITETIME seconds and is then reset, so
                // the same field can time the active lifetime.
                stateTransition = Helpers.Transition(elapsedTime, stateTransition, IGNITETIME);

                if (stateTransition >= 1f)
                {
                    stateTransition = 0f;
                    nectarbombState = NectarBombState.active;
                    try
                    {
                        if (nectarSound != null)
                        {
                            nectarSound.Play();
                        }
                    }
                    catch
                    {
                        // do nothing
                    }
                }
            }
            else if (nectarbombState == NectarBombState.active)
            {
                // The same field now climbs from 0 to 1 over maxlifetime seconds.
                stateTransition = Helpers.Transition(elapsedTime, stateTransition, maxlifetime);

                try
                {
                    if (nectarSound != null)
                    {
                        nectarSound.Volume = Constants.optionsData.soundVolume;
                    }
                }
                catch
                {
                    // do nothing
                }

                smokeTimer -= elapsedTime;
                if (smokeTimer <= 0f)
                {
                    // The timer is set back to a fixed value rather than increased, so a long
                    // frame still gives at most one puff per Update.
                    smokeTimer = 0.1f;
                    Assets.screenManager.particlemanager.DoNectarSmoke(nectarTiles, centerX, centerY);
                }

                attractionTimer -= elapsedTime;
                if (attractionTimer <= 0f)
                {
                    attractionTimer = 0.5f;
                    AttractZed(centerX, centerY, world);
                }

                // Smoke and attraction still run on the final frame before the bomb goes dormant.
                if (stateTransition >= 1f)
                {
                    stateTransition = 0f;
                    nectarbombState = NectarBombState.dormant;

                    try
                    {
                        if (nectarSound != null)
                        {
                            nectarSound.Stop();
                        }
                    }
                    catch
                    {
                        // do nothing
                    }

                    Assets.screenManager.audiomanager.PlaySound("nectarstop", 1.3f);
                }
            }
        }

        void AttractZed(int x, int y, World world)
        {
            // These guards return early when the world, its persons, the zombie tile grid or the
            // bait tiles are missing or empty.
            if (world == null)
            {
                return;
            }

            if (world.persons == null)
            {
                return;
            }

            if (world.persons.Count <= 0)
            {
                return;
            }

            if (world.zombietile == null)
            {
                return;
            }

            if (nectarTiles == null)
            {
                return;
            }

            if (nectarTiles.Length <= 0)
            {
                return;
            }

            for (int i = 0; i < nectarTiles.Length; i++)
            {
                // maxIndex sets how many entries are read from the tile, and each characterIndex
                // entry is used as an index into world.persons.
                int zombieCount = world.zombietile[nectarTiles[i].X, nectarTiles[i].Y].maxIndex;
                if (zombieCount > 0)
                {
                    for (int k = 0; k < zombieCount; k++)
                    {
                        if (world.zombietile[nectarTiles[i].X, nectarTiles[i].Y] != null &&
                            world.zombietile[nectarTiles[i].X, nectarTiles[i].Y].characterIndex != null)
                        {
                            int charindex = world.zombietile[nectarTiles[i].X, nectarTiles[i].Y].characterIndex[k];

                            if (world.persons[charindex] != null && !world.persons[charindex].IsDead)
                            {
                                // do particle effect
                                float xpos = 0f;
                                float ypos = 0f;
                                // A failure while reading the position skips this zombie and moves
                                // on to the next.
                                try
                                {
                                    xpos = world.persons[charindex].Position.X;
                                    ypos = world.persons[charindex].Position.Y;
                                }
                                catch
                                {
                                    continue;
                                }

                                // Every living zombie in range glows on each pulse, even one
                                // already heading here.
                                Assets.screenManager.particlemanager.DoNectarZombieglow(xpos, ypos);
                                
                                // check if NOT going towards same nectarbomb spot
                                if (world.persons[charindex].finalDestinationX != x ||
                                    world.persons[charindex].finalDestinationY != y)
                                {
                                    // Only zombies not already bound for this centre get a new
                                    // path, so none is re-pathed on every half-second pulse; the
                                    // attract event fires once for each re-pathed zombie, with a
                                    // null sender and null args.
                                    world.persons[charindex].GeneratePath(world, new Point(x, y));

                                    if (onZombieAttract != null)
                                    {
                                        onZombieAttract(null, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public void Draw3D()
        {
            if (nectarbombState == NectarBombState.dormant)
            {
                return;
            }

            // The centre is stored in tiles and multiplied by TILESIZE for drawing.
            Assets.screenManager.drawmanager.DrawPoly(centerX * Constants.TILESIZE, centerY * Constants.TILESIZE, 1f, 0f, 0f, BOMBSIZE, BOMBSIZE, 0f, Sprites.Nectar.displayBomb, Cardinal.north, Constants.NECTARCOLOR);

            // worldTimer × 8, truncated, turns odd and even every eighth of a second, so the glow
            // blinks: 0.3 gives 2 and no glow, 0.4 gives 3 and the glow is drawn.
            if ((int)(Constants.worldTimer * 8f) % 2 != 0)
            {
                Assets.screenManager.drawmanager.DrawPoly(centerX * Constants.TILESIZE, centerY * Constants.TILESIZE, 1f, 0f, 0f, 72, 72, 0f, Sprites.particles.glow16, Cardinal.north, new Color(255, 64, 0));
            }
        }
    }
}
