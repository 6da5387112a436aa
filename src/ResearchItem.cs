using System;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// Research project. Progress is added until it reaches timeRequired; OnComplete then shows a
    /// popup and then the zedpedia page.
    /// </summary>
    class ResearchItem
    {
        protected string contractName; //the name of the contract. "Operation: Thundershot", etc. 
        public string ContractName { get { return contractName; } }

        protected string name; //the display name of the research item. "Siege Artillery", etc
        public string Name { get { return name; } }

        protected int unlockKeys = 1; //how many keys it takes to complete this research item
        public int UnlockKeys { get { return unlockKeys; } }

        protected float progress = 0; //the progress applied (in time - radio towers return seconds*numberOfTowers each second)
        public float Progress { get { return progress; } }

        protected float timeRequired; //the amount of progress required to finish
        public float TimeRequired { get { return timeRequired; } }

        protected Type[] unlockItems; //whatever the researc hunlocks, eg a spawnable mechanic or a goodie or something
        public Type[] UnlockItems { get { return unlockItems; } }

        protected string zedpediaPage; //id of the zedpedia page that informs general population about this research item on completion

        public void ModifyKeys(int amount) 
        { 
            unlockKeys += amount; 
        }

        public void AdvanceProgress(float amount)
        {
            // Progress stays between 0 and timeRequired, so extra progress after completion is
            // dropped.
            progress = Helpers.Clamp(progress + amount, 0f, timeRequired);
        }

        /// <summary>
        /// Kept so the popup's done handler can reach the player; set by OnComplete, so
        /// ShowZedpediaPage expects OnComplete to have run first.
        /// </summary>
        Player player1;
        public virtual void OnComplete(Player player)
        {
            player1 = player;
            Assets.screenManager.audiomanager.PlaySound("researchcomplete");
            Popup popup = new ResearchPopup("RESEARCH COMPLETE!",name);
            // The zedpedia page opens only once the popup is closed.
            popup.doneEvent += ShowZedpediaPage;
            Assets.screenManager.AddScreen(popup);
        }

        void ShowZedpediaPage(object sender, EventArgs e)
        {
            player1.AddZedpediaPage(zedpediaPage);
            Zedpedia page = new Zedpedia(player1.zedpedia_Pages, zedpediaPage);
            Assets.screenManager.AddScreen(page);
        }
    }
}
