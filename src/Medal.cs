namespace TalnoNo
{
    /// <summary>
    /// The medal a finished mission earns.
    /// </summary>
    public enum Medal
    {
        NoMedal,
        Bronze,
        Silver,
        Gold
    }
}
