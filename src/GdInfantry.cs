// Provisional: declared for the campaign files; the city issue fills it.
namespace TalnoNo
{
    /// <summary>
    /// An infantry squad for hire.
    /// </summary>
    class GdInfantry : Goodie
    {
        public GdInfantry() : base()
        {
            name = Resources.infantryName;
            shortName = "infantry";
            description = "Infantry. Mobile rifle squad.";
            iconImage = Sprites.menu.infantryIcon;
            photoImage = Sprites.Photos.infantry;
            zedpediaName = "infantry";
            cost = 150;
            minX = 0.4f;
            maxX = 0.8f;
        }
    }
}
