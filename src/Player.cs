using System;

namespace TalnoNo
{
    /// <summary>
    /// The player's campaign state.
    /// </summary>
    [Serializable]
    public class Player
    {
    }
}
