/*
 * Shop upgrade that raises the Catbird cannon unlock rate one level at a time. It stays locked
 * until the player has the Catbird milestone.
 */
namespace TalnoNo
{
    class PU_Catbird : Purchaseable
    {
        public override void Initialize()
        {
            upgradeType = UpgradeType.catbirdLevel;
            costArray = Constants.CATBIRDCOSTS;

            if (!IsPurchaseable())
            {
                NoMoreUpgradesAvailable();
                return;
            }

            // The rates are read at the player's current level and the next level and multiplied
            // by 100 for display. At level 0, for example, it shows CATBIRDAMOUNTS[0] and [1] and
            // charges CATBIRDCOSTS[1].
            string descript = string.Format("Current rate: {0}%\n\nImprove rate at which Catbird cannon unlocks. Increase rate to {1}%.",
                Constants.CATBIRDAMOUNTS[ownerPlayer.UpgradeArray(upgradeType)]*100f, Constants.CATBIRDAMOUNTS[ownerPlayer.UpgradeArray(upgradeType) + 1]*100f);

            name = "CATBIRD";
            description = descript;
            price = costArray[ownerPlayer.UpgradeArray(upgradeType) + 1];

            SetupData();
        }

        protected override bool IsLocked()
        {
            if (ownerPlayer.MilestoneFlag(MilestoneTypes.VM_Catbird)) { return false; }
            return true;
        }
    }
}
