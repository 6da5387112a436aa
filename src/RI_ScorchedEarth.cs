/*
 * Defines a research item that, once finished, runs the base completion logic and then turns on
 * scorched-earth mode for player one's first zeppelin whose exact type is AssaultZeppelin. If the
 * player has no such zeppelin, nothing more happens.
 */
namespace TalnoNo
{
    class RI_ScorchedEarth : ResearchItem
    {        
        public RI_ScorchedEarth() : base()
        {
            contractName = Assets.screenManager.namegenerator.GenerateContractName();
            name = "Scorched Earth Protocol";
            timeRequired = 7f;
            zedpediaPage = "scorchedearth";
        }
        public override void OnComplete(Player player)
        {
            base.OnComplete(player);
            AssaultZeppelin zeppelin = FindAssaultZeppelin(player);
            if (zeppelin == null)
                return;
            zeppelin.SetScorchedEarth(true);
        }
        private AssaultZeppelin FindAssaultZeppelin(Player player)
        {
            for (int i = 0; i < player.Zeppelins.Length; i++)
            {
                // The GetType equality matches AssaultZeppelin itself only, not types derived from
                // it.
                if (player.Zeppelins[i].GetType() == typeof(AssaultZeppelin))
                    return (AssaultZeppelin)player.Zeppelins[i];
            }
            return null;
        }
    }
}
