// Provisional: declared for the city files; a later issue fills it.
namespace TalnoNo
{
    public class SuperBombMode : ControlMode
    {
    }
}
