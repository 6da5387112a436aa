/*
 * Event card with rain, a 0.5 wave-amount modifier and a 0.5 daytime modifier, described as
 * shorter daytime and fewer Zed, with a minimum mission count of 1.
 */
namespace TalnoNo
{
    class EV_MidnightSun : Card
    {
        public EV_MidnightSun()
        {
            tickerName = "MIDNIGHT SUN.";
            description = "Shorter daytime. Less Zed.";
            minimumMissionCount = 1;

            zombieWaveAmountModifier = 0.5f;
            daytimeModifier = 0.5f;

            weatherstate = Weather.rain;
        }
    }
}
