// Provisional: declared for the city files; the campaign issue fills it.
namespace TalnoNo
{
    public class GeoScape : Screen
    {
        Player player = new Player();
        Territory[] territories = new Territory[0];

        public Player player1 { get { return player; } }
        public Territory[] Territories { get { return territories; } }

        public void ReturnToGeoscape( int peopleRescued, int scientistsRescued, int territoryIndex, CityScape.VictoryState victoryState )
        {
        }
    }
}
