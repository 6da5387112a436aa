/*
 * A placeable landmine that grows in after placement and polls the zombie tile beneath it at a
 * fixed interval. Once zombies are present, it runs a fuse and then explodes. PlaceMine activates
 * an instance, after which Update drives the idle, triggered and detonated sequence, and Draw
 * renders the mine with a blinking or flashing light. Detonation damages the area through
 * World.Detonate and reports the kill count to the handler given at construction.
 */
using System;

using SFML.Graphics;

namespace TalnoNo
{
    class Landmine
    {
        private enum MineState
        {
            idle,
            triggered
        }

        /// <summary>
        /// The mine is idle while it polls for zombies. Once a zombie is detected it is triggered,
        /// and from then on it can only count down and explode.
        /// </summary>
        private MineState mineState;
        private float stateTimer;
        private float thinkTimer;

        private const float THINKTIME = 0.8f;
        private const int MINESIZE = 40;

        private bool isActive;
        public bool isactive
        {
            get
            {
                return isActive;
            }
        }

        private int positionX;
        public int PosX
        {
            get
            {
                return positionX;
            }
        }

        private int positionY;
        public int PosY
        {
            get
            {
                return positionY;
            }
        }

        private float angle;
        private float activationTransition;

        /// <summary>
        /// A random phase, so mines placed together do not blink in step.
        /// </summary>
        private float blinkOffset;

        /// <summary>
        /// A new mine stays inactive until PlaceMine is called. If onKill is null, kills are not
        /// reported.
        /// </summary>
        public Landmine(EventHandler<GenericArgs> onKill)
        {
            blinkOffset = Helpers.RandFloat(0f, 3.0f);

            onKillZombie = onKill;
        }

        /// <summary>
        /// Removes the mine without exploding or reporting anything.
        /// </summary>
        public void Deactivate()
        {
            isActive = false;
        }

        public void Update(float elapsedTime, World world, GameMessageManager gameMessageManager)
        {
            if (!isActive) { return; }

            if (activationTransition < 1f)
            {
                activationTransition = Helpers.Clamp(activationTransition + Helpers.GetDelta(elapsedTime, 0.2f));
            }

            // A triggered mine stops polling and only runs its fuse, detonating when stateTimer
            // fills to 1. Detonate clears isActive, and the early return at the top of Update then
            // keeps the mine from firing twice.
            if (mineState == MineState.triggered)
            {
                stateTimer = Helpers.Clamp(stateTimer + Helpers.GetDelta(elapsedTime, Constants.MINE_TRIGGERTIME));
                if (stateTimer >= 1f)
                {
                    Detonate(world, gameMessageManager);
                }
                return;
            }

            // Zombie presence is checked only when thinkTimer fills, once per THINKTIME interval
            // rather than every frame.
            thinkTimer = Helpers.Clamp(thinkTimer + Helpers.GetDelta(elapsedTime, THINKTIME));
            if (thinkTimer >= 1f)
            {
                thinkTimer = 0f;
                if (world.zombietile[positionX, positionY].maxIndex > 0)
                {
                    mineState = MineState.triggered;
                    Assets.screenManager.audiomanager.PlaySound("minetrigger");
                }
            }
        }

        private void Detonate(World world, GameMessageManager gameMessageManager)
        {
            // Cleared first, so the mine is spent before damage is applied and events run.
            isActive = false;

            int damage = Helpers.RandInt(Constants.MINE_MINDAMAGE, Constants.MINE_MAXDAMAGE);
            // The random damage is applied over the Get5x5Footprint pattern at the mine's tile,
            // and the returned count is reported as kills.
            int kills = world.Detonate(positionX, positionY, Helpers.Get5x5Footprint, damage);

            Assets.screenManager.particlemanager.DoBombExplosion(positionX * Constants.TILESIZE, positionY * Constants.TILESIZE);
            Assets.screenManager.audiomanager.PlaySound("explosion");

            gameMessageManager.AddMessage(new string[] { "HIT", "MINE" }, positionX, positionY, Color.White);

            if (onKillZombie != null)
            {
                GenericArgs args = new GenericArgs();
                args.int01 = kills;

                // The kill count travels in int01, and the sender is null.
                onKillZombie.Invoke(null, args);
            }
        }

        /// <summary>
        /// Reuses an instance: it resets the grow-in and arms the mine afresh.
        /// </summary>
        public void PlaceMine(int x, int y)
        {
            isActive = true;
            mineState = MineState.idle;
            stateTimer = 0f;
            thinkTimer = 0f;

            angle = Helpers.RandFloat(-6f, 6f);

            positionX = x;
            positionY = y;

            activationTransition = 0f;
        }

        public void Draw()
        {
            if (!isActive) { return; }

            int size = (int)Helpers.PopLerp(0, 60, MINESIZE, activationTransition);

            Assets.screenManager.drawmanager.DrawPoly(positionX * Constants.TILESIZE, positionY * Constants.TILESIZE, 1f, 0f, 0f, size, size, angle, Sprites.mine.bomb, Cardinal.north, Constants.MINECOLOR);
            switch (mineState)
            {
                case MineState.idle:
                    // The idle light toggles every 0.5 of worldTimer plus the offset: (t + offset)
                    // * 2 truncates to an even number on [0, 0.5) and to an odd number on [0.5,
                    // 1).
                    bool flash = (int)((Constants.worldTimer + blinkOffset) * 2f) % 2 == 0;

                    if (flash)
                    {
                        Color lightColor = Color.White;
                        Assets.screenManager.drawmanager.DrawPoly(positionX * Constants.TILESIZE, positionY * Constants.TILESIZE, 1f, 0f, 0f, size, size, angle, Sprites.mine.light, Cardinal.north, lightColor);
                    }

                    break;
                case MineState.triggered:
                    // A triggered mine alternates between red and cyan every 0.125 of worldTimer,
                    // four times as fast as the idle blink.
                    bool triggerflash = (int)(Constants.worldTimer * 8f) % 2 == 0;

                    Color triggerColor = triggerflash ? Color.Red : new Color(0, 255, 255);
                    Assets.screenManager.drawmanager.DrawPoly(positionX * Constants.TILESIZE, positionY * Constants.TILESIZE, 1f, 0f, 0f, size, size, angle, Sprites.mine.light, Cardinal.north, triggerColor);
                    break;
            }
        }

        private event EventHandler<GenericArgs> onKillZombie;
    }
}
