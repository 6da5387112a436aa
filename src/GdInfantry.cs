namespace TalnoNo
{
    /// <summary>
    /// An infantry goodie.
    /// </summary>
    internal class GdInfantry : Goodie
    {
        public GdInfantry()
        {
            this.name = Resources.infantryName;
            this.shortName = "infantry";
            this.description = "Infantry. Shoots zed in sight.";
            this.iconImage = Sprites.menu.infantryIcon;
            this.photoImage = Sprites.Photos.infantry;
            this.zedpediaName = "infantry";
            this.cost = 100;
            this.minX = 0.0f;
            this.maxX = 0.4f;
        }

        /// <summary>
        /// A new squad under the given name joins the roster.
        /// </summary>
        public override void OnPurchase(string name, Player player)
        {
            InfantryMode squad = new InfantryMode();
            squad.SetSquadName(name);
            player.AddMode(squad);
        }
    }
}
