// Provisional: declared for the campaign files; the city issue fills it.
namespace TalnoNo
{
    /// <summary>
    /// What a city mission asks of the player.
    /// </summary>
    public enum MissionType
    {
        rescue,
        scorchedEarth,
    }
}
