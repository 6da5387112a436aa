// Provisional: declared for the city files; the campaign issue fills it.
namespace TalnoNo
{
    public enum MercTypes
    {
        Infantry
    }
}
