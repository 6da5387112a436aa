namespace TalnoNo
{
    /// <summary>
    /// A landmine goodie.
    /// </summary>
    internal class GdLandmine : Goodie
    {
        public GdLandmine()
        {
            this.name = Resources.landmine;
            this.shortName = "landmines";
            this.description = "Landmines. Blow up the Zed that step on them.";
            this.iconImage = Sprites.mine.icon;
            this.photoImage = Sprites.Photos.landmine;
            this.zedpediaName = "landmine";
            this.cost = 100;
            this.minX = 0.0f;
            this.maxX = 0.4f;
        }

        /// <summary>
        /// A minefield crew under the given name joins the roster.
        /// </summary>
        public override void OnPurchase(string name, Player player)
        {
            LandmineMode crew = new LandmineMode();
            crew.SetSquadName(name);
            player.AddMode(crew);
        }
    }
}
