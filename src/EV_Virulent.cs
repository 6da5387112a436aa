/*
 * Event card with a single outbreak and virulentExplosions turned on, with a minimum mission count
 * of 9.
 */
namespace TalnoNo
{
    class EV_Virulent : Card
    {
        public EV_Virulent()
        {
            tickerName = "EXPLOSIVE VIRULENCE.";
            description = "Level-4 Zed outbreak.";
            minimumMissionCount = 9;

            outbreakAmount = 1;
            virulentExplosions = true;
        }
    }
}
