/*
 * Allocates every particle once and reuses them. Spawn scans from index zero for the first
 * inactive particle and activates it with a lifetime, start and end colours and sizes, a start and
 * end point in 3D, and two random values drawn from 0 to 6.28 and from -2 to 2. Each public effect
 * method is a fixed recipe of one or more Spawn calls. Update and Draw pass over the whole pool
 * each frame, and Clear resets every particle.
 */
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// A fixed pool of particles for the city's effects: smoke, explosions, muzzle flashes and
    /// tracers. New effects are dropped while the pool is full.
    /// </summary>
    public class ParticleManager
    {
        const int MAXPARTICLES = 512;
        /// <summary>
        /// The pool never grows; once all 512 particles are active, Spawn returns without adding
        /// anything.
        /// </summary>
        Particle[] particles = new Particle[MAXPARTICLES];

        public ParticleManager()
        {
            for (int i = 0; i < particles.Length; i++)
                particles[i] = new Particle();
        }

        void Spawn(SpriteData img, float lifetime, Color start, Color end, int startSize, int endSize, float x, float y, float z, float ex, float ey, float ez)
        {
            // First-free linear search, so each spawn makes at most 512 checks, more when many
            // particles ahead of the free slot are still active.
            for (int i = 0; i < particles.Length; i++)
            {
                if (!particles[i].isactive)
                {
                    particles[i].Activate(img, lifetime, start, end, startSize, endSize, Helpers.RandFloat(0f, 6.28f), Helpers.RandFloat(-2f, 2f), x, y, z, ex, ey, ez);
                    return;
                }
            }
        }

        public void DoSmokeRing(float x, float y, float scale)
        {
            // Twelve particles at even angles 6.28/12 apart, about 30 degrees, each drifting one
            // scaled tile out from the centre at height 5.
            for (int i = 0; i < 12; i++)
            {
                Vector2 dir = Helpers.GetAngledVector(Constants.TILESIZE * scale, i * 6.28f / 12);
                Spawn(Sprites.particles.glow16, 0.8f, new Color(200, 200, 200, 160), new Color(200, 200, 200, 0), 16, 32, x, y, 5, x + dir.X, y + dir.Y, 5);
            }
        }

        public void DoBombExplosion(float x, float y)
        {
            for (int i = 0; i < 16; i++)
            {
                // Sixteen particles, each with a random direction and a distance of 0.5 to 1.5
                // tiles, rising from height 6 to 20 while fading from yellow-orange to transparent
                // dark grey.
                Vector2 dir = Helpers.GetAngledVector(Helpers.RandFloat(0.5f, 1.5f) * Constants.TILESIZE, Helpers.RandFloat(0f, 6.28f));
                Spawn(Sprites.particles.glow16, 1f, new Color(255, 200, 60, 255), new Color(60, 60, 60, 0), 32, 64, x, y, 6, x + dir.X, y + dir.Y, 20);
            }
        }

        public void DoMissileSmoke(float x, float y, float z)
        {
            Spawn(Sprites.particles.glow16, 1f, new Color(180, 180, 180, 160), new Color(180, 180, 180, 0), 8, 24, x, y, z, x, y, z + 10);
        }

        public void DoInfantryMuzzle(float x, float y, float scale, float angle)
        {
            Vector2 dir = Helpers.GetAngledVector(12 * scale, angle);
            Spawn(Sprites.particles.glow16, 0.1f, new Color(255, 230, 120, 255), new Color(255, 120, 0, 0), 12, 6, x + dir.X, y + dir.Y, 5, x + dir.X, y + dir.Y, 5);
        }

        public void DoSantaMuzzle(float x, float y, float scale, float angle)
        {
            DoInfantryMuzzle(x, y, scale, angle);
        }

        public void DoTracerFire(float x, float y, float targetX, float targetY)
        {
            Spawn(Sprites.particles.glow16, 0.15f, new Color(255, 255, 180, 255), new Color(255, 255, 180, 0), 4, 4, x, y, 5, targetX, targetY, 5);
        }

        public void DoNectarSmoke(Point[] tiles, int centerX, int centerY)
        {
            // Only every second tile, at indices 0, 2, 4 and so on, gets a puff, so 10 tiles give
            // 5. A null array spawns nothing, and tile coordinates are scaled to world units by
            // TILESIZE.
            for (int i = 0; tiles != null && i < tiles.Length; i += 2)
            {
                float x = tiles[i].X * Constants.TILESIZE, y = tiles[i].Y * Constants.TILESIZE;
                Spawn(Sprites.particles.glow16, 1.5f, new Color(255, 120, 0, 120), new Color(255, 120, 0, 0), 24, 64, x, y, 5, x, y, 10);
            }
        }

        public void DoNectarZombieglow(float x, float y)
        {
            Spawn(Sprites.particles.glow16, 0.5f, new Color(255, 64, 0, 160), new Color(255, 64, 0, 0), 16, 24, x, y, 5, x, y, 5);
        }

        public void Update(float elapsedTime)
        {
            for (int i = 0; i < particles.Length; i++)
                particles[i].Update(elapsedTime);
        }

        /// <summary>
        /// Drawn inside the city's 3D pass.
        /// </summary>
        public void Draw()
        {
            for (int i = 0; i < particles.Length; i++)
                particles[i].Draw();
        }

        public void Clear()
        {
            for (int i = 0; i < particles.Length; i++)
                particles[i].Reset();
        }
    }
}
