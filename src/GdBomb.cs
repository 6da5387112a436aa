/*
 * Defines a goodie that costs 150. Buying it raises the player's maximum bomb count by its amount,
 * which is 1, and passes along the name given at purchase.
 */
namespace TalnoNo
{
    /// <summary>
    /// A weapon that can be stockpiled and used.
    /// </summary>
    class GdBomb : Goodie
    {
        public GdBomb() : base()
        {
            amount = 1;
            name = Resources.bombName;

            shortName = "artillery";

            description = "Artillery. 421mm siege cannon.";
            iconImage = Sprites.menu.bombIcon;
            photoImage = Sprites.Photos.artillery;
            zedpediaName = "siegeartillery";

            cost = 150;
            minX = 0.0f;
            maxX = 0.4f;
        }

        public override void OnPurchase(string name, Player player)
        {
            // Adds only to the player's capacity for bombs. No bomb is placed or used here.
            player.AddMaxBombs(amount, name);
        }
    }
}
