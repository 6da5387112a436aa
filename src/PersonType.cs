namespace TalnoNo
{
    /// <summary>
    /// What a person in the city is.
    /// </summary>
    public enum PersonType
    {
        civilian,
        scientist,
        zombie,
        infantry
    }
}
