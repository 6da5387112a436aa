namespace TalnoNo
{
    /// <summary>
    /// Features unlocked as the campaign's score passes the Constants.MS_* thresholds.
    /// </summary>
    public enum MilestoneTypes
    {
        VM_Research,
        VM_Catbird,
        VM_Elephantbird,
        VM_Cabin,
        VM_ExplosiveBuildings,
        VM_LlamaBomb,
        VM_Superzombies,
        VM_BigOutbreaks,
        VM_LlamaPurchaseable,
    }
}
