using System;

namespace TalnoNo
{
    /// <summary>
    /// The four compass directions as flags: tile rotations and the map edges that spawn zed.
    /// </summary>
    [Flags]
    public enum Cardinal
    {
        north = 1,
        east = 2,
        south = 4,
        west = 8
    }
}
