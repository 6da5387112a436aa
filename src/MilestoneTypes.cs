// Provisional: declared for the city files; the campaign issue fills it.
namespace TalnoNo
{
    public enum MilestoneTypes
    {
        VM_Research,
        VM_BigOutbreaks,
        VM_Superzombies,
        VM_ExplosiveBuildings,
        VM_Catbird,
        VM_Elephantbird,
        VM_LlamaBomb,
        VM_LlamaPurchaseable,
        VM_Cabin
    }
}
