using System;

namespace TalnoNo
{
    /// <summary>
    /// The kinds of city mission; a mode's missionFilters says which it takes part in.
    /// </summary>
    [Flags]
    public enum MissionType
    {
        rescue = 1,
        scorchedEarth = 2
    }
}
