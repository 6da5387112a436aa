// Provisional: declared for the campaign files; the city issue fills it.
namespace TalnoNo
{
    /// <summary>
    /// A landmine crew for hire.
    /// </summary>
    class GdLandmine : Goodie
    {
        public GdLandmine() : base()
        {
            name = Resources.landmine;
            shortName = "landmines";
            description = "Landmines. Buried explosives.";
            iconImage = Sprites.mine.bomb;
            photoImage = Sprites.Photos.dynamite;
            zedpediaName = "landmines";
            cost = 100;
            minX = 0.6f;
            maxX = 1.0f;
        }
    }
}
