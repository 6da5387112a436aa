namespace TalnoNo
{
    /// <summary>
    /// Which point of a text block its position names.
    /// </summary>
    public enum TextAlign
    {
        leftTop,
        leftCenter,
        leftBottom,
        CenterTop,
        CenterCenter,
        CenterBottom,
        RightTop,
        RightCenter
    }
}
