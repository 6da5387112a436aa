/*
 * Defines a research item with a generated contract name and a time requirement of 6. It lists two
 * research types in unlockItems, and OnComplete only defers to the base class.
 */
namespace TalnoNo
{
    internal class RI_ZombieCorpse : ResearchItem
    {
        public RI_ZombieCorpse()
        {
            this.contractName = Assets.screenManager.namegenerator.GenerateContractName();

            this.name = "Zed Autopsy";
            this.timeRequired = 6f;
            this.zedpediaPage = "zedautopsy";

            // Unlocks
            this.unlockItems = new System.Type[] { typeof(RI_SuperArtillery), typeof(RI_ScorchedEarth) };
        }

        public override void OnComplete(Player player)
        {
            base.OnComplete(player);
        }
    }
}
