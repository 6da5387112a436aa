using System;

namespace TalnoNo
{
    /// <summary>
    /// One region of the world map.
    /// </summary>
    [Serializable]
    public class Territory
    {
    }
}
