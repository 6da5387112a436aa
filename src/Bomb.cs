using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// One artillery shell order: after its fuse its impact points blow up one after another,
    /// GAME_BARRAGEGAP apart, each over a 5x5 circle of tiles. Its target is marked on the map
    /// until the last impact.
    /// </summary>
    class Bomb
    {
        enum BombState
        {
            ready,
            falling,
            exploding
        }

        /// <summary>
        /// The strength each impact hands to World.Detonate.
        /// </summary>
        public const int SHELLDAMAGE = 100;
        const int MARKERSIZE = 5 * 64;

        BombState bombState;
        Point[] impactPoints;
        int impactIndex;
        int targetX;
        int targetY;
        float fuseTime;
        float fuseTimer;
        float gapTimer;

        event EventHandler<GenericArgs> onKill;

        /// <summary>
        /// The handler receives the kills of each impact in int01.
        /// </summary>
        public Bomb(EventHandler<GenericArgs> kill)
        {
            onKill = kill;
        }

        public bool isReady
        {
            get { return bombState == BombState.ready; }
        }

        public int TargetX
        {
            get { return targetX; }
        }

        public int TargetY
        {
            get { return targetY; }
        }

        public void Reset()
        {
            bombState = BombState.ready;
            impactPoints = null;
        }

        /// <summary>
        /// Fires the shell at a tile; the points are the tiles its impacts hit.
        /// </summary>
        public void PlaceBomb(int x, int y, float fuse, Point[] points)
        {
            targetX = x;
            targetY = y;
            fuseTime = fuse;
            fuseTimer = 0f;
            gapTimer = 0f;
            impactIndex = 0;
            impactPoints = points;
            bombState = BombState.falling;
        }

        public void Update(float elapsedTime, float gameTime, World world, BombManager bombManager)
        {
            if (bombState == BombState.ready)
                return;

            if (bombState == BombState.falling)
            {
                fuseTimer += gameTime;
                if (fuseTimer < fuseTime)
                    return;
                bombState = BombState.exploding;
                gapTimer = 0f;
            }

            gapTimer -= gameTime;
            while (gapTimer <= 0f && impactIndex < impactPoints.Length)
            {
                Explode(impactPoints[impactIndex], world);
                impactIndex++;
                gapTimer += Constants.GAME_BARRAGEGAP;
            }

            if (impactIndex >= impactPoints.Length)
            {
                bombState = BombState.ready;
                bombManager.BombDetonated();
            }
        }

        void Explode(Point p, World world)
        {
            int kills = world.Detonate(p.X, p.Y, Helpers.Get5x5Circle, SHELLDAMAGE);
            Assets.screenManager.particlemanager.DoBombExplosion(p.X * Constants.TILESIZE, p.Y * Constants.TILESIZE);
            Assets.screenManager.audiomanager.PlaySound("explosion", Helpers.RandFloat(0.8f, 1.2f));
            if (onKill != null)
                onKill(this, new GenericArgs { int01 = kills });
        }

        /// <summary>
        /// The target marker, shrinking as the fuse burns; drawn in the city's 3D pass.
        /// </summary>
        public void Draw()
        {
            if (bombState == BombState.ready)
                return;
            float fuse = fuseTime > 0f ? Helpers.Clamp(fuseTimer / fuseTime) : 1f;
            int size = (int)Helpers.Lerp(MARKERSIZE, Constants.TILESIZE, fuse);
            Color color = (int)(Constants.worldTimer * 6f) % 2 == 0 ? Constants.BOMBCOLOR : Helpers.fadeColor(Constants.BOMBCOLOR, 0.4f);
            Assets.screenManager.drawmanager.DrawPoly(targetX * Constants.TILESIZE, targetY * Constants.TILESIZE, 3f, 0f, 0f, size, size, Constants.worldTimer, Sprites.bomb.target, Cardinal.north, color);
        }
    }
}
