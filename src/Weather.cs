namespace TalnoNo
{
    /// <summary>
    /// The weather a card brings to a city.
    /// </summary>
    public enum Weather
    {
        clear,
        rain
    }
}
