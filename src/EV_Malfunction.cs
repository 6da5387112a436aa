/*
 * Event card that sets heliSpeed to 1.5, described as reduced helicopter speed, adds rain, and
 * needs a minimum mission count of 4.
 */
namespace TalnoNo
{
    class EV_Malfunction : Card
    {
        public EV_Malfunction()
        {
            tickerName = "MALFUNCTION JUNCTION.";
            description = "Reduced helicopter speed.";
            minimumMissionCount = 4;

            heliSpeed = 1.5f;
            weatherstate = Weather.rain;
        }
    }
}
