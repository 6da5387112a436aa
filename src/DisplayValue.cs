using System;

namespace TalnoNo
{
    /// <summary>
    /// One key whose value in a mod differs from the default mod's.
    /// </summary>
    public class DisplayValue
    {
        public string key;
        public object modValue;
        public object originalValue;
    }
}
