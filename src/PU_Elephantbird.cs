/*
 * Sets up the shop entry for the elephantbird upgrade from the owner's current upgrade level. It
 * either marks the upgrade as having no more levels, or builds the level text and takes the next
 * price from the cost table; the entry stays locked until the elephantbird milestone flag is set.
 */
namespace TalnoNo
{
    /// <summary>
    /// Elephantbird upgrade.
    /// </summary>
    internal class PU_Elephantbird : Purchaseable
    {
        /// <summary>
        /// Called when initializing.
        /// </summary>
        public override void Initialize()
        {
            this.upgradeType = UpgradeType.elephantbirdLevel;

            //// get cost
            this.costArray = Constants.ELEPHANTBIRDCOSTS;  
            
            // clamping
            if (!this.IsPurchaseable())
            {
                this.NoMoreUpgradesAvailable();
                return;
            }

            // Create text
            string str = string.Format(
                "Current level: {0}\n\nUpgrade clip size and shells per barrage. Increase to level {1}.",
                this.ownerPlayer.UpgradeArray(this.upgradeType) + 1,
                this.ownerPlayer.UpgradeArray(this.upgradeType) + 2);

            this.name = "ELEPHANTBIRD";
            this.description = str;

            // Set price.
            this.price = this.costArray[this.ownerPlayer.UpgradeArray(this.upgradeType) + 1];

            this.SetupData();
        }

        protected override bool IsLocked()
        {
            return !this.ownerPlayer.MilestoneFlag(MilestoneTypes.VM_Elephantbird);
        }
    }
}
