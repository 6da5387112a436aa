/*
 * Event card with a 0.7 zombie move speed modifier, described as faster Zed, and a minimum mission
 * count of 4.
 */
namespace TalnoNo
{
    class EV_FastZombies : Card
    {
        public EV_FastZombies()
        {
            tickerName = "FIRECANE.";
            description = "Faster Zed.";
            minimumMissionCount = 4;

            zombieMoveSpeedModifier = 0.7f;
        }
    }
}
