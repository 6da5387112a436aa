namespace TalnoNo
{
    /// <summary>
    /// The four facings of a tile or sprite drawn on the ground; each turns it a quarter more.
    /// </summary>
    public enum Cardinal
    {
        north,
        east,
        south,
        west,
    }
}
