/*
 * Shop upgrade that raises the helicopter's evacuee capacity one level at a time.
 */
using SFML.Graphics;

namespace TalnoNo
{
    class PU_HeliCapacity : Purchaseable
    {
        public override void Initialize()
        {
            upgradeType = UpgradeType.heliCarryLevel;
            costArray = Constants.HELICARRYCOSTS;

            // Name, description and price are filled in only while another level remains.
            // Otherwise the upgrade is marked exhausted and this method leaves those fields unset.
            if (!IsPurchaseable())
            {
                NoMoreUpgradesAvailable();
                return;
            }

            // The current and next capacities come from HELICARRYCAPACITIES at the player's level
            // and at that level plus one. The price is the cost at the level plus one.
            string descript = string.Format("Current capacity: {0}\n\nUpgrade maximum amount of evacuees the helicopter can carry. Increase to {1}.",
                Constants.HELICARRYCAPACITIES[ownerPlayer.UpgradeArray(upgradeType)], Constants.HELICARRYCAPACITIES[ownerPlayer.UpgradeArray(upgradeType) + 1]);

            name = "HELI CABIN";
            description = descript;
            price = costArray[ownerPlayer.UpgradeArray(upgradeType) + 1];

            SetupData();
        }
    }
}
