using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// A big zed that takes several hits; it appears once VM_Superzombies is unlocked.
    /// </summary>
    public class SuperZombie : Person
    {
        int health = 5;

        public SuperZombie(int x, int y) : base(x, y)
        {
        }

        /// <summary>
        /// Tougher on hardcore campaigns.
        /// </summary>
        public override void SetStats(Player player)
        {
            health = Helpers.GameFlag(CampaignModifier.hardcore, player.GameModifiers) ? 8 : 5;
        }

        public override void HitByBullet(World world)
        {
            health--;
            if (health <= 0)
                Kill(world, true);
        }

        public override void Draw3D(float elapsedTime)
        {
            if (IsDead)
                return;
            Color c = personType == PersonType.zombie ? Constants.SUPERZOMBIECOLOR : skinColor;
            Assets.screenManager.drawmanager.DrawPerson(Constants.SUPERZOMBIEWIDTH / 2, Position.X, Position.Y, c.R, c.G, c.B);
        }
    }
}
