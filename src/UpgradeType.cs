namespace TalnoNo
{
    /// <summary>
    /// The player's purchasable upgrades; Player.UpgradeArray gives each one's level.
    /// </summary>
    public enum UpgradeType
    {
        catbirdLevel,
        elephantbirdLevel,
        heliCarryLevel,
    }
}
