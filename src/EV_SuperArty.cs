/*
 * Event card that only enables superArty, with a minimum mission count of 3.
 */
namespace TalnoNo
{
    class EV_SuperArty : Card
    {
        public EV_SuperArty()
        {
            tickerName = "CHANTICO INDUSTRIAL COMPLEX.";
            description = "Test ELEPHANTBIRD Cannon.";
            minimumMissionCount = 3;

            superArty = true;
        }
    }
}
