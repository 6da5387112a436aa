/*
 * Runs a player-steered flying unit over a tile map. Each Update turns it toward the cursor tile,
 * glides it to clicked tiles, and fires a machine gun at live zombies in the 3x3 tiles around the
 * cursor. Each hit damages the person directly and bumps the world's kill counters. The shot is
 * then shown with tracers from a fixed pool held by TracerMgr. Whether the cursor lies inside the
 * firing radius decides the fire rate, the number of targets and the colours of the reticle and
 * ring drawn in Draw2D. Draw3D, DrawLine and DrawTracers render the hull and rotor, the altitude
 * line and the tracers separately, so callers choose their order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFML.Audio;
using SFML.Graphics;
using SFML.Window;

namespace TalnoNo
{
    class Sleigh
    {
        public float positionX, positionY, positionZ;
        float angle;
        float rotorAngle;
        /// <summary>
        /// Firing radius in world units: nine tiles, measured from the sleigh's position to the
        /// cursor tile's corner.
        /// </summary>
        int FIRINGRADIUS = 9 * Constants.TILESIZE;
        float moveSpeed = 20f;

        enum SleighState { idle, moving };
        float startPositionX, startPositionY;
        int targetTileX, targetTileY;
        /// <summary>
        /// Move progress from 0 to 1 between the start position and the target tile; it only
        /// advances while moving.
        /// </summary>
        private float stateTransition;
        private SleighState sleighState;
        /// <summary>
        /// Per-call progress step, worked out in GotoTile from distance, frame time and time scale.
        /// </summary>
        private float finalSpeed;

        /// <summary>
        /// Range of targets the gun may hit per volley while the cursor is inside the firing
        /// radius; outside it, one.
        /// </summary>
        private const int TARGETS_MAX = 7;
        private const int TARGETS_MIN = 5;

        //hardware
        private const int HELILENGTH = 96, HELIWIDTH = 48;
        private const int ROTORSIZE = 128;
        private const int FLIGHTALTITUDE = 1100;
        private const int LANDALTITUDE = 15;

        //MG
        private int mgTileX, mgTileY;
        private TracerMgr tracerMgr;
        private float mgTimer;
        private bool targetInCircle;
        private SantaBombManager santabombManager;

        //methods
        public Sleigh()
        {
            // Starts at flight altitude; the tracer pool and bomb manager are kept for the
            // sleigh's whole lifetime.
            positionZ = FLIGHTALTITUDE;
            tracerMgr = new TracerMgr();
            santabombManager = new SantaBombManager();
        }

        public void SetPosition(int tilex, int tiley)
        {
            // Places the sleigh on a tile's corner in world units and cancels any move in
            // progress, leaving it idle.
            positionX = tilex * Constants.TILESIZE;
            positionY = tiley * Constants.TILESIZE;
            stateTransition = 0f;
            sleighState = SleighState.idle;
            
        }

        /// <summary>
        /// Cooldown-gated volley. When the timer has run out it rearms, hits each live target found
        /// near the cursor, and aims the muzzle flash and tracers at the first target hit.
        /// </summary>
        private void UpdateMGTargeting(float gameTime, CityScape world)
        {
            // shoot some zombies
            if (mgTimer > 0)
            {
                // A volley fires only on a call that finds the timer at zero or below, and
                // rearming overwrites any overshoot below zero.
                mgTimer -= gameTime;
                return;
            }

            if (targetInCircle)
            {
                mgTimer = 0.02f;
            }
            else
            {
                mgTimer = 0.3f;
            }
            // targetInCircle here still holds the previous call's value, because Update recomputes
            // it after this method returns. Outside the radius, only one zombie is requested.
            int[] zedarray = FindClosestZombieIndex(mgTileX, mgTileY, world, targetInCircle ? Helpers.RandInt(TARGETS_MIN, TARGETS_MAX) : 1);

            if (zedarray == null)
                return;
            if (zedarray.Length < 0)
                return;

            float finalX, finalY;
            finalX = finalY = 0f;
            // hasLocked marks the first target actually hit; its position becomes the aim point
            // for the flash and tracers.
            bool hasLocked = false;
            for (int i = 0; i < zedarray.Length; i++)
            {
                // Skips negative indices and persons already dead.
                if (zedarray[i] >= 0 && !world.gameworld.persons[zedarray[i]].IsDead)
                {


                    world.gameworld.persons[zedarray[i]].HitByBullet(world.gameworld);
                    Assets.screenManager.audiomanager.PlaySound("sniper");
                    if (!hasLocked)
                    {
                        hasLocked = true;
                        finalX = world.gameworld.persons[zedarray[i]].Position.X;
                        finalY = world.gameworld.persons[zedarray[i]].Position.Y;
                    }
                    ((ZombieZoo)world).killcount++;
                    ((ZombieZoo)world).killcount_MG++;
                }
            }
            // Nothing was hit, so no flash or tracers are shown.
            if (!hasLocked)
                return;
            float tempangle = Helpers.GetVectorAngle(
                new Vector2(positionX, positionY),
                new Vector2(finalX, finalY));
            // The muzzle flash is jittered up to 5 units on each axis and turned from the sleigh
            // toward the aim point.
            Assets.screenManager.particlemanager.DoSantaMuzzle(positionX + Helpers.RandFloat(-5, 5), positionY + Helpers.RandFloat(-5, 5), positionZ, tempangle);

            // Inside the radius a volley shows several tracers; outside it, a single one.
            int tracercount = targetInCircle ? Helpers.RandInt(2, 5) : 1;
            

            for (int i = 0; i < tracercount; i++)
            {
                // Each tracer runs from the sleigh at altitude down to ground level, landing
                // within one tile of the aim point on each axis.
                tracerMgr.Fire(
                        positionX, positionY, positionZ,
                        finalX + Helpers.RandFloat(-Constants.TILESIZE, Constants.TILESIZE), finalY + Helpers.RandFloat(-Constants.TILESIZE, Constants.TILESIZE), 0);
            }

        }



        /// <summary>
        /// Gathers indices of live persons listed in the zombie tiles near the cursor, in tile scan
        /// order, and keeps at most amount of them. Example: tiles holding 3 and 4 live zombies
        /// with amount 5 give the 3 from the first tile, then the first 2 from the second. The
        /// result is an empty array, not null, when nothing is found or amount is 0.
        /// </summary>
        private int[] FindClosestZombieIndex(int focusX, int focusY, CityScape world, int amount)
        {
            List<int> returnList = new List<int>();
            Point[] zedTiles = FindClosestZombieTile(focusX, focusY, world);
            for (int i = 0; i < zedTiles.Length; i++)
            {
                //if there's a zombietile at this index
                if (zedTiles[i].X >= 0 && zedTiles[i].Y >= 0)
                {
                    // maxIndex bounds how many of the tile's characterIndex entries are read.
                    int amountOfIndexes = world.gameworld.zombietile[zedTiles[i].X, zedTiles[i].Y].maxIndex;
                    for (int i2 = 0; i2 < amountOfIndexes; i2++)
                    {
                        int zedIndex = world.gameworld.zombietile[zedTiles[i].X, zedTiles[i].Y].characterIndex[i2];
                        if (!world.gameworld.persons[zedIndex].IsDead)
                            returnList.Add(zedIndex);
                    }
                }
            }


            int safeAmount = Math.Min(returnList.Count, amount);
            int[] returnValue = new int[safeAmount];
            for (int i = 0; i < safeAmount; i++)
            {
                returnValue[i] = returnList[i];
            }

            return returnValue;
        }
        /// <summary>
        /// Scans the 3x3 block of tiles around mgTileX/mgTileY column by column. It returns the
        /// tiles holding any zombie entries, packed at the front of a nine-slot array; unused slots
        /// stay (-1, -1), which the caller treats as empty. Tiles off the map edge are skipped, so
        /// at a map corner at most four can be found.
        /// </summary>
        private Point[] FindClosestZombieTile(int focusX, int focusY, CityScape world)
        {
            Point[] returnarray = new Point[9];
            for (int i = 0; i < returnarray.Length; i++)
            {
                returnarray[i] = new Point(-1, -1);
            }

            int index = 0;

            for (int x = -1; x < 2; x++)
            {
                if (mgTileX + x < 0 || mgTileX + x >= world.gameworld.Width)
                    continue;
                for (int y = -1; y < 2; y++)
                {
                    if (mgTileY + y < 0 || mgTileY + y >= world.gameworld.Height)
                        continue;

                    if (world.gameworld.zombietile[mgTileX + x, mgTileY + y].maxIndex > 0)
                    {
                        returnarray[index].X = mgTileX + x;
                        returnarray[index].Y = mgTileY + y;
                        index++;
                    }
                }
            }

            return returnarray;
        }


        /// <summary>
        /// Per-frame driver. A click restarts movement, then bombs update, the sleigh turns and the
        /// gun fires using the previous in-radius flag. After that the flag, the tracers and the
        /// movement are updated.
        /// </summary>
        public void Update(float elapsedTime, float gameTime, InputManager inputManager, int tileX, int tileY, CityScape world)
        {
            // The rotor spins with elapsedTime, while movement, bombs and the gun use gameTime.
            rotorAngle += elapsedTime * -6;
            if (inputManager.MouseLeftClick)
            {
                GotoTile(tileX, tileY, gameTime, world.OwnerGeoscape.player1.TimeScale);
            }

            santabombManager.Update(gameTime, inputManager, tileX, tileY, world);

            //using angle
            int x = (int)(positionX / Constants.TILESIZE);
            int y = (int)(positionY / Constants.TILESIZE);
            // Heading is worked out in tile coordinates, from the sleigh's tile to the cursor
            // tile. Within 0.05 of it the sleigh stops turning; otherwise it turns by a step of
            // 0.06 per call.
            float wantAngle = Helpers.GetVectorAngle(new Vector2(x, y), new Vector2(tileX, tileY));
            float angleDiff = Helpers.GetAngleDifference(angle, wantAngle);
            if (Math.Abs(angleDiff) > .05f)
                angle = Helpers.TurnToFaceAngle(angle, wantAngle, .06f);

            // The gun aims around the cursor tile, not around the sleigh.
            mgTileX = tileX;
            mgTileY = tileY;
            UpdateMGTargeting(gameTime, world);

            //targeting reticle
            float distance = Helpers.GetDistanceActual((int)positionX, (int)positionY, tileX * Constants.TILESIZE, tileY * Constants.TILESIZE);
            // Example: with the sleigh 10 tiles from the cursor tile, distance exceeds the 9-tile
            // FIRINGRADIUS, so the gun drops to slow single shots.
            if (distance > FIRINGRADIUS)
                targetInCircle = false;
            else
                targetInCircle = true;


            tracerMgr.Update(gameTime);

            if (sleighState == SleighState.idle)
                return;

            // Progress is checked before it is advanced, so the call that pushes it past 1 still
            // moves the sleigh, and the next call switches to idle.
            if (stateTransition >= 1f)
            {
                sleighState = SleighState.idle;
                return;
            }
            // Position is a straight lerp from where the move began to the target tile's corner.
            stateTransition += Helpers.GetDelta(gameTime, finalSpeed);
            positionX = Helpers.Lerp(startPositionX, targetTileX * Constants.TILESIZE, stateTransition);
            positionY = Helpers.Lerp(startPositionY, targetTileY * Constants.TILESIZE, stateTransition);
            
            
        }

        /// <summary>
        /// Starts a fresh glide from the current position, even mid-move. finalSpeed grows with
        /// distance and frame time and shrinks with moveSpeed and time scale. Example: 200 units
        /// away, gameTime 0.016 and timescale 1 give 200 * 0.016 / 20 = 0.16.
        /// </summary>
        private void GotoTile(int x, int y, float gameTime, float timescale)
        {
            sleighState = SleighState.moving;
            stateTransition = 0;
            startPositionX = positionX;
            startPositionY = positionY;
            targetTileX = x;
            targetTileY = y;

            float dist = Helpers.GetDistanceActual((int)startPositionX, (int)startPositionY, targetTileX * Constants.TILESIZE, targetTileY * Constants.TILESIZE);
            finalSpeed = dist * gameTime;
            finalSpeed /= moveSpeed;
            finalSpeed /= timescale;
        }

        public void Draw2D()
        {
            // Draws the bomb manager first, then a reticle three tiles wide centred on the mouse,
            // then the firing-radius ring. The reticle is white inside the firing radius and an
            // orange, translucent tint outside it.
            santabombManager.Draw2D();

            float requestedSize = Helpers.GetScreenDistance(3 * Constants.TILESIZE);

            Color circleColor = new Color(255, 255, 255, 255);
            if (!targetInCircle)
                circleColor = new Color(255, 64, 0, HELILENGTH);

            
            Assets.screenManager.drawmanager.Draw(Sprites.menu.hollowCircle40,
                new Vector2(Assets.screenManager.inputmanager.MousePos.X - (requestedSize/2),
                    Assets.screenManager.inputmanager.MousePos.Y - (requestedSize/2)),
                    circleColor,
                    0, new Vector2(0, 0), new Vector2(requestedSize, requestedSize), BlendMode.Add);

            DrawRadius();
        }

        /// <summary>
        /// Draws the firing radius as 48 dots spaced evenly around the sleigh's screen position.
        /// The start angle drifts with worldTimer, so the ring slowly rotates. Each dot is drawn
        /// twice, a larger dark copy under an additive coloured one, which gives it an outline.
        /// </summary>
        private void DrawRadius()
        {
            float radius = Helpers.GetScreenDistance(FIRINGRADIUS);
            int pointTotal = HELIWIDTH;
            float increaseAmount = 3.14f * 2 / pointTotal;
            float rotationAmount = Constants.worldTimer * -0.1f;

            Vector2 circleCenter = Helpers.GetCoordsFromWorld(positionX, positionY, true);

            Color pointColor = targetInCircle ? Color.White : new Color(255, HELILENGTH, 0);

            for (int i = 0; i < pointTotal; i++)
            {
                Vector2 directionVector = Helpers.GetAngledVector(radius, rotationAmount);
                float circlespotAngle = -rotationAmount + 3.14f;

                Assets.screenManager.drawmanager.Draw(
                    Sprites.radiusPoint, circleCenter + directionVector, Helpers.fadeColor(new Color(0, 0, 0, 192), 1f), circlespotAngle, 1.6f);

                Assets.screenManager.drawmanager.Draw(
                    Sprites.radiusPoint, circleCenter + directionVector, Helpers.fadeColor(pointColor, 1f), circlespotAngle, 1.3f, BlendMode.Add);

                rotationAmount += increaseAmount;
            }
        }
        public void DrawLine()
        {
            // Vertical line from the sleigh down to ground level, marking its spot over the map.
            Assets.screenManager.drawmanager.DrawLine(positionX, positionY, positionZ, positionX, positionY, 0, Constants.HELICOLOR, Constants.HELICOLOR);
        }

        public void DrawTracers()
        {
            tracerMgr.Draw();    
        }

        public void Draw3D()
        {
            // The rotor quad sits 1 unit above the hull and spins by rotorAngle.
            Assets.screenManager.drawmanager.DrawPoly(positionX, positionY, positionZ, 20.16f, 0, HELILENGTH, HELIWIDTH, angle, Sprites.helicopter.hull, Cardinal.north, Color.White);
            Assets.screenManager.drawmanager.DrawPoly(positionX, positionY, positionZ + 1f, 0, 0, ROTORSIZE, ROTORSIZE, rotorAngle, Sprites.helicopter.rotor, Cardinal.north, Color.White);
        }

    }

    /// <summary>
    /// Fixed pool of 32 tracers, reused for the sleigh's lifetime. Firing claims the first inactive
    /// slot; when all are in flight, the shot gets no tracer.
    /// </summary>
    class TracerMgr
    {
        Tracer[] tracers;


        public TracerMgr()
        {
            tracers = new Tracer[32];
            for (int i = 0; i < tracers.Length; i++)
            {
                tracers[i] = new Tracer();
            }
        }

        public void Fire(
            float startX, float startY, float startZ,
            float endX, float endY, float endZ)
        {
            int index = FindTracer();
            if (index < 0)
                return;
            tracers[index].Activate(startX, startY, startZ, endX, endY, endZ);

        }

        private int FindTracer()
        {
            for (int i = 0; i < tracers.Length; i++)
            {
                if (!tracers[i].IsActive)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Update and Draw walk the whole pool; inactive tracers return at once.
        /// </summary>
        public void Update(float gameTime)
        {
            for (int i = 0; i < tracers.Length; i++)
            {
                tracers[i].Update(gameTime);
            }
        }

        public void Draw()
        {
            for (int i = 0; i < tracers.Length; i++)
            {
                tracers[i].Draw();
            }
        }
    }
    /// <summary>
    /// One tracer streak: a segment that slides from start toward end as stateTransition rises from
    /// 0. It goes inactive on the first update that finds progress at or past 1.
    /// </summary>
    class Tracer
    {
        bool active;
        float stateTransition;

        float startX, startY, startZ;
        float endX, endY, endZ;

        float positionX, positionY, positionZ;
        float length, speed;

        public bool IsActive
        {
            get { return active; }
        }

        public Tracer()
        {

        }

        public void Update(float gameTime)
        {
            if (!active)
                return;
            if (stateTransition >= 1)
            {
                active = false;
                return;
            }

            stateTransition += Helpers.GetDelta(gameTime, speed);

        }
        public void Activate(float x, float y, float z, float x2, float y2, float z2)
        {
            stateTransition = 0;
            active = true; 
            startX = x;
            startY = y;
            startZ = z;
            endX = x2;
            endY = y2;
            endZ = z2;
            positionX = x;
            positionY = y;
            positionZ = z;
            // Streak length is 10 to 30 percent of the path and speed is random, so tracers in one
            // volley look uneven.
            length = Helpers.RandFloat(0.1f, 0.3f);
            speed = Helpers.RandFloat(0.1f, 0.5f);
        }

        public void Draw()
        {
            if (!active)
                return;
            // The tail sits at the current progress and the head length further along. Example:
            // progress 0.5 with length 0.2 spans 50 to 70 percent of the path.
            float lineX1 = Helpers.Lerp(startX, endX, stateTransition);
            float lineY1 = Helpers.Lerp(startY, endY, stateTransition);
            float lineZ1 = Helpers.Lerp(startZ, endZ, stateTransition);

            float lineX2 = Helpers.Lerp(startX, endX, stateTransition + length);
            float lineY2 = Helpers.Lerp(startY, endY, stateTransition + length);
            float lineZ2 = Helpers.Lerp(startZ, endZ, stateTransition + length);

            Assets.screenManager.drawmanager.DrawLine(
                lineX1, lineY1, lineZ1,
                lineX2, lineY2, lineZ2,
                Color.White, Color.White);
        }

    }
}
