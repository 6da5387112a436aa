/*
 * Event card with a 0.5 move speed modifier and a 0.5 wave-amount modifier, described as extremely
 * fast Zed, with a minimum mission count of 4.
 */
namespace TalnoNo
{
    class EV_SuperFastZombies : Card
    {
        public EV_SuperFastZombies()
        {
            tickerName = "RAPIDAMENTE.";
            description = "Extremely fast Zed.";
            minimumMissionCount = 4;

            zombieMoveSpeedModifier = 0.5f;
            zombieWaveAmountModifier = 0.5f;
        }
    }
}
