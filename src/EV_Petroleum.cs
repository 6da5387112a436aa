/*
 * Event card that sets heliSpeed to 0.5, which its description presents as a faster helicopter.
 */
namespace TalnoNo
{
    class EV_Petroleum : Card
    {
        public EV_Petroleum()
        {
            tickerName = "SEVEN SISTERS PETROLEUM.";
            description = "Increased helicopter speed.";

            heliSpeed = 0.5f;
        }
    }
}
