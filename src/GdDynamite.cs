/*
 * Dynamite goodie that costs 150 and sets its display data in the constructor. When bought, it
 * raises the player's maximum dynamite by its amount of 4 through AddMaxDynamite and passes the
 * purchase name along.
 */
namespace TalnoNo
{
    class GdDynamite : Goodie
    {
        public GdDynamite()
        {
            amount = 4;

            name = Resources.dynamiteName;
            shortName = "dynamite";

            description = "Dynamite. Remote-detonated charges.";

            iconImage = Sprites.Dynamite.icon;
            photoImage = Sprites.Photos.dynamite;

            zedpediaName = "dynamite";

            cost = 150;

            minX = 0.0f;
            maxX = 0.4f;
        }

        public override void OnPurchase(string name, Player player)
        {
            player.AddMaxDynamite(amount, name);
        }
    }
}
