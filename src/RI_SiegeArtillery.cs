/*
 * Declares a research item with a generated contract name, a time requirement of 9 and a zedpedia
 * page; it unlocks RI_SuperArtillery and keeps the base completion behaviour.
 */
using System;
using SFML.Graphics;

namespace TalnoNo
{
    class RI_SiegeArtillery : ResearchItem
    {

        public RI_SiegeArtillery()
            : base()
        {
            contractName = Assets.screenManager.namegenerator.GenerateContractName();
            name = "Siege Artillery";
            timeRequired = 9f; 
            zedpediaPage = "siegeartillery";
            unlockItems = new Type[] { typeof(RI_SuperArtillery) };
        }

        public override void OnComplete(Player player)
        {
            base.OnComplete(player);
        }
    }
}
