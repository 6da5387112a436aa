/*
 * Keeps a fixed pool of 64 bombs and turns player placement requests into armed bombs, switching
 * between a placing mode and a reloading mode. Each accepted request spends one of maxBombs
 * charges. When the charges run out the manager switches to reloading, and Update counts a timer
 * down from 1 to 0 before restoring every charge. Spawning takes the first ready pooled bomb,
 * gives it a cluster of randomised impact points around the cursor, and queues falling display
 * bombs timed to those impacts. The cannon, when one was given, is told to refresh its aim
 * whenever a bomb is spawned or BombDetonated is called.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    class BombManager
    {
        enum BombManagerState
        {
            placing,
            reloading
        }

        /// <summary>
        /// Size of the pool allocated once in the constructor; it bounds how many bombs can be busy
        /// at the same time, while maxBombs only limits the charges per reload.
        /// </summary>
        private const int TOTALMAXBOMBS = 64;
        DisplayBombManager displayBombManager;
        BombManagerState bombManagerState;
        Bomb[] bombs;
        float reloadTimer;
        /// <summary>
        /// Counts charges used since the last reload; set back to 0 when reloading finishes or on
        /// Reset.
        /// </summary>
        int bombIndex;

        /// <summary>
        /// Defaults used until SetStats supplies other values.
        /// </summary>
        float statFuseTime = 5f;
        float statReloadTime = 6f;
        int statBarrageAmount = 1;
        /// <summary>
        /// Largest random offset, on each axis, added to the cursor position for each impact point.
        /// </summary>
        int deviation = 2; 
        int maxBombs = 1;

        BombCannon bombCannon;

        public bool isReloading
        {
            get { return bombManagerState == BombManagerState.reloading; }
        }

        public int MaxBombs
        {
            get { return maxBombs; }
        }

        public Bomb[] allbombs
        {
            get { return bombs; }
        }

        public float ReloadTimer
        {
            get { return reloadTimer; }
        }

        public BombManager(EventHandler<GenericArgs> killEvent, BombCannon cannon)
        {
            displayBombManager = new DisplayBombManager();

            bombCannon = cannon;
            
            // create Bomb objects
            bombs = new Bomb[TOTALMAXBOMBS];
            for (int i = 0; i < bombs.Length; i++)
            {
                bombs[i] = new Bomb(killEvent);
            }

            SetMaxBombs(maxBombs);
        }

        public void Reset()
        {
            for (int i = 0; i < bombs.Length; i++)
            {
                bombs[i].Reset();
            }

            bombIndex = 0;
            bombManagerState = BombManagerState.placing;

            displayBombManager.Reset();
        }

        public void SetStats(float reload, float fuse, int barrageLevel, int Deviation)
        {
            statFuseTime = fuse;
            statReloadTime = reload;
            // Out-of-range levels are clamped to the table instead of throwing; with a four-entry
            // BARRAGEAMOUNTS, a level of 7 reads entry 3 and -1 reads entry 0.
            int level = Helpers.Clamp(barrageLevel, 0, Constants.BARRAGEAMOUNTS.Length - 1);
            statBarrageAmount = Constants.BARRAGEAMOUNTS[level];
            deviation = Deviation;
        }

        public void SetMaxBombs(int amount)
        {
            maxBombs = amount;
        }

        public void Update(float elapsedTime, float gameTime, World world, GameMessageManager gameMessageManager, Point bldCenter)
        {
            displayBombManager.Update(gameTime);

            if (bombManagerState == BombManagerState.reloading)
            {
                // negative reloadTimer is over, player can now place bomb
                reloadTimer = Helpers.Clamp(reloadTimer - Helpers.GetDelta(gameTime, statReloadTime), 0f, 1f);

                // reloadTimer starts at 1 in ActivateReloadMode and is clamped at 0, so this block
                // runs once per reload; after it the state is placing and the outer branch is
                // skipped.
                if (reloadTimer <= 0f)
                {
                    Assets.screenManager.audiomanager.PlaySound("reloaddone", Helpers.RandFloat(0.95f, 1.05f));
                    // Restores every charge at once rather than one at a time.
                    bombIndex = 0;
                    ActivatePlacingMode();

                    // The completion message is only shown when a building centre is known; its
                    // position is divided by TILESIZE to give a tile position.
                    if (bldCenter != null)
                    {
                        gameMessageManager.AddMessage(new string[] { "RELOAD", "COMPLETE" }, bldCenter.X / Constants.TILESIZE, bldCenter.Y / Constants.TILESIZE, Color.White);
                    }
                }
            }

            // Every pooled bomb is updated each frame, including during a reload, so fuses set
            // before the reload keep counting down; this manager is passed to each bomb.
            for (int i = 0; i < bombs.Length; i++)
            {
                bombs[i].Update(elapsedTime, gameTime, world, this);
            }
        }

        public void BombDetonated()
        {
            if (bombCannon == null)
            {
                return;
            }

            bombCannon.ShouldUpdateAimData();
        }

        // amount of bombs on the field
        private int GetActiveBombs
        {
            // Returns the charges used in this cycle rather than a count of live bombs;
            // detonations do not lower it.
            get { return bombIndex; }
        }

        // amount of bombs willing to be placed
        public int GetAvailableBombs
        {
            // With maxBombs 3 and two charges used this gives 1; it goes negative if SetMaxBombs
            // lowers maxBombs below bombIndex.
            get { return maxBombs - bombIndex; }
        }

        public bool PlayerBombRequest(int cursorX, int cursorY)
        {
            return PlayerBombRequest(cursorX, cursorY, 1);
        }

        public bool PlayerBombRequest(int cursorX, int cursorY, int amount)
        {
            // Requests are refused while reloading or when no charge remains.
            if (bombManagerState == BombManagerState.placing &&
                GetActiveBombs < maxBombs)
            {
                // amount only multiplies the bombs spawned, while one request always spends one
                // charge; amount 3 spawns up to three bombs for a single charge.
                for (int i = 0; i < amount; i++)
                {
                    SpawnBomb(cursorX, cursorY);
                }
                bombIndex += 1;

                // Spending the last charge starts the reload at once.
                if (GetActiveBombs >= maxBombs)
                {
                    ActivateReloadMode();
                }

                return true;
            }

            return false;
        }

        public void ActivateReloadMode()
        {
            Assets.screenManager.audiomanager.PlaySound("artyreload");
            bombManagerState = BombManagerState.reloading;
            // The timer runs from 1 down to 0, as the fraction of the reload that remains.
            reloadTimer = 1f;
        }

        private void ActivatePlacingMode()
        {
            bombManagerState = BombManagerState.placing;
        }

        private bool SpawnBomb(int cursorX, int cursorY)
        {
            int i = findAvailableBomb();
            // Every pooled bomb is busy, so nothing is placed.
            if (i < 0)
            {
                return false;
            }

            // One more point than the barrage amount is generated, and the bomb receives all of
            // them.
            Point[] points = GenerateImpactPoints(statBarrageAmount, cursorX, cursorY);
            bombs[i].PlaceBomb(cursorX, cursorY, statFuseTime, points);
            
            // Display bombs are queued for every point except the last, one gap apart, each offset
            // by the fall time; for j = 2 and a 5 second fuse the time is 5 + 2 × GAME_BARRAGEGAP
            // − GAME_DISPLAYBOMB_FALLTIME.
            for (int j = 0; j < (points.Length-1); j++)
            {
                float time = statFuseTime + (j*Constants.GAME_BARRAGEGAP) - Constants.GAME_DISPLAYBOMB_FALLTIME;
                displayBombManager.AddDisplayBomb(points[j].X, points[j].Y, time);
            }

            if (bombCannon != null)
            {
                bombCannon.ShouldUpdateAimData();
            }

            return true;
        }

        private Point[] GenerateImpactPoints(int amount, int cursorX, int cursorY)
        {
            Point[] p = new Point[amount+1];
            for (int i = 0; i < p.Length; i++)
            {
                // Each axis gets its own random offset from Helpers.RandInt between −deviation and
                // deviation, so the points scatter around the cursor.
                p[i] = new Point(cursorX + Helpers.RandInt(-deviation, deviation), cursorY + Helpers.RandInt(-deviation, deviation));
            }

            return p;
        }

        private int findAvailableBomb()
        {
            // Linear scan that returns the first bomb reporting isReady, or -1 when none does.
            for (int i = 0; i < bombs.Length; i++)
            {
                if (bombs[i].isReady)
                {
                    return i;
                }
            }

            return -1;
        }

        public void Draw()
        {
            for (int i = 0; i < bombs.Length; i++)
            {
                bombs[i].Draw();
            }
        }

        /// <summary>
        /// The falling display bombs are drawn here, apart from the pooled bombs drawn by Draw.
        /// </summary>
        public void Draw3D()
        {
            displayBombManager.Draw3D();
        }
    }
}
