namespace TalnoNo
{
    /// <summary>
    /// A barricade goodie.
    /// </summary>
    internal class GdBarricade : Goodie
    {
        public GdBarricade()
        {
            this.name = Resources.barricadeName;
            this.shortName = "barricade";
            this.description = "Barricades. Blocks streets.";
            this.iconImage = Sprites.Barricade.icon;
            this.photoImage = Sprites.Photos.barricade;
            this.zedpediaName = "barricade";
            this.cost = 100;
            this.minX = 0.0f;
            this.maxX = 0.4f;
        }

        /// <summary>
        /// A barricade crew under the given name joins the roster.
        /// </summary>
        public override void OnPurchase(string name, Player player)
        {
            BarricadeMode crew = new BarricadeMode();
            crew.SetSquadName(name);
            player.AddMode(crew);
        }
    }
}
