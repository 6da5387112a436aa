/*
 * Defines two purchasable goodies. Their constructors fill in display text, images and cost, and
 * their OnPurchase hands the bought item to the player.
 */
namespace TalnoNo
{
    class GdSnipers : Goodie
    {
        public GdSnipers()
            : base()
        {
            name = Resources.sniperName;
            shortName = "sniper";
            description = "Snipers. Long-range sharpshooters.";
            iconImage = Sprites.sniper.icon;
            photoImage = Sprites.Photos.snipers;
            zedpediaName = "snipers";
            cost = 125;

            minX = 0.4f;
            maxX = 0.8f;
        }

        public override void OnPurchase(string name, Player player)
        {
            SniperMode sniperTower = new SniperMode();
            sniperTower.SetSquadName(name);
            // The same SniperMode instance is registered with the player twice, once as a merc
            // base and once as a mode.
            player.AddMercBase(sniperTower);
            player.AddMode(sniperTower);
        }
    }

    class GdNectar : Goodie
    {
        public GdNectar()
            : base()
        {
            amount = 1;
            name = Resources.nectarName;
            shortName = "zed bait";
            description = "Zed bait. Military-grade Zed attractant.";
            iconImage = Sprites.Nectar.icon;
            photoImage = Sprites.Photos.nectar;
            zedpediaName = "nectar";
            cost = 150;

            minX = 0f;
            maxX = 0.4f;
        }

        public override void OnPurchase(string name, Player player)
        {
            // Only the name is passed on; the player builds the nectar bomb from it.
            player.AddNectarBomb(name);
        }
    }
}
