/*
 * Event card with rain and a 1.5 zombie move speed modifier, described as slower Zed, with a
 * minimum mission count of 1.
 */
namespace TalnoNo
{
    class EV_SlowZombies : Card
    {
        public EV_SlowZombies()
        {
            tickerName = "BICHO PREGUICA.";
            description = "Slower Zed movement.";
            zombieMoveSpeedModifier = 1.5f;
            minimumMissionCount = 1;

            weatherstate = Weather.rain;
        }
    }
}
