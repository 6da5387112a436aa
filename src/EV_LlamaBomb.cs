/*
 * Event card that only turns on llamaBombActive, with a minimum mission count of 5.
 */
namespace TalnoNo
{
    class EV_LlamaBomb : Card
    {
        public EV_LlamaBomb()
        {
            tickerName = "LLAMA BOMBS.";
            description = "Extinction-level bioweapon.";
            minimumMissionCount = 5;

            llamaBombActive = true;
        }
    }
}
