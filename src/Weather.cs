// Provisional: declared for the campaign files; the city issue fills it.
namespace TalnoNo
{
    /// <summary>
    /// A city's weather, set by the month's card.
    /// </summary>
    public enum Weather
    {
        clear,
        rain,
    }
}
