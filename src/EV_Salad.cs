/*
 * SOLSTICE event card: sets the daytime modifier to 1.5 for longer daytime, with a minimum mission
 * count of 1.
 */
namespace TalnoNo
{
    class EV_Salad : Card
    {
        public EV_Salad()
        {
            tickerName = "SOLSTICE.";
            description = "Longer daytime.";
            minimumMissionCount = 1;

            daytimeModifier = 1.5f;
        }
    }
}
