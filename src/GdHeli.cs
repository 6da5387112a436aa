namespace TalnoNo
{
    /// <summary>
    /// An evac heli goodie.
    /// </summary>
    internal class GdHeli : Goodie
    {
        /// <summary>
        /// Constructor for GD heli.
        /// </summary>
        public GdHeli()
        {
            this.name = Resources.heliName;
            this.shortName = "evac heli";
            this.description = "Evacuation helicopter.";

            this.iconImage = Sprites.helicopter.icon32;
            this.photoImage = Sprites.Photos.helicopter;

            this.zedpediaName = "evacheli";

            // Price of this goodie.
            this.cost = 150;

            // minX and maxX bound this goodie to the range 0 to 0.4.
            this.minX = 0.0f;
            this.maxX = 0.4f;
        }
    }
}
