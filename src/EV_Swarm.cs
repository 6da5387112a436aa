/*
 * Event card with a 2.0 wave-amount modifier and a 1.25 daytime modifier, described as longer
 * daytime and more Zed, with a minimum mission count of 2.
 */
namespace TalnoNo
{
    class EV_Swarm : Card
    {
        public EV_Swarm()
        {
            tickerName = "SWARM SEASON.";
            description = "Longer daytime. More Zed.";
            minimumMissionCount = 2;

            zombieWaveAmountModifier = 2.0f;
            daytimeModifier = 1.25f;
        }
    }
}
