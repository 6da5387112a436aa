namespace TalnoNo
{
    /// <summary>
    /// The fixed tracks, in the order of the first lines of content/data/music.txt.
    /// </summary>
    public enum MusicTypes
    {
        title,
        worldmap,
        victory,
        defeat
    }
}
