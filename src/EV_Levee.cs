/*
 * Event card that sets outbreakAmount to 5, with a minimum mission count of 2.
 */
namespace TalnoNo
{
    class EV_Levee : Card
    {
        public EV_Levee()
        {
            tickerName = "LEVEE BREAKS.";
            description = "Multiple Zed outbreaks.";
            minimumMissionCount = 2;

            outbreakAmount = 5;
        }
    }
}
