// Provisional: declared for the campaign files; the city issue fills it.
namespace TalnoNo
{
    /// <summary>
    /// A city's map.
    /// </summary>
    public class World
    {
    }
}
