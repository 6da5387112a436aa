namespace TalnoNo
{
    /// <summary>
    /// The kinds of mercenary whose kills the profile counts.
    /// </summary>
    public enum MercTypes
    {
        Infantry
    }
}
