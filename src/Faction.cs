namespace TalnoNo
{
    /// <summary>
    /// Who holds a territory.
    /// </summary>
    public enum Faction
    {
        unclaimed,
        human,
        zombie,
    }
}
