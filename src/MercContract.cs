// Provisional: declared for the campaign files; another issue fills it.
using System;

namespace TalnoNo
{
    /// <summary>
    /// Signs a free mercenary on: until its issue lands, the squad takes a generated name.
    /// </summary>
    public class MercContract : Popup
    {
        public MercContract(Goodie goodie, Player player)
            : base("NEW MERCENARIES", goodie.Name + " join the cause.")
        {
            goodie.OnPurchase(Assets.screenManager.namegenerator.GenerateSquadName(), player);
        }
    }
}
