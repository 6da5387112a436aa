/*
 * Aurora event card: sets the daytime modifier to 0.5, described as shorter daytime.
 */
namespace TalnoNo
{
    class EV_Aurora : Card
    {
        public EV_Aurora()
        {
            tickerName = "AURORA AUSTRALIS.";
            description = "Shorter daytime.";

            daytimeModifier = 0.5f;
        }
    }
}
