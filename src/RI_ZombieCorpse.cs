namespace TalnoNo
{
    internal class RI_ZombieCorpse : ResearchItem
    {
        public RI_ZombieCorpse()
        {
            this.contractName = Assets.screenManager.namegenerator.GenerateContractName();

            this.name = "Zed Autopsy";
            // Time units for the autopsy research to complete.
            this.timeRequired = 6f;
            this.zedpediaPage = "zedautopsy";

            // Unlocks
            this.unlockItems = new System.Type[] { typeof(RI_SuperArtillery) };
            // This assignment replaces the array set on the line above, so only RI_ScorchedEarth
            // ends up in unlockItems.
            this.unlockItems = new System.Type[] { typeof(RI_ScorchedEarth) };
        }

        public override void OnComplete(Player player)
        {
            base.OnComplete(player);
        }
    }
}
