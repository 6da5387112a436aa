using System;
using System.Collections.Generic;
using SFML.Graphics;

namespace TalnoNo
{
    /// <summary>
    /// The month's start: the month advances (but for the campaign's first), a card is drawn from
    /// those the missions played allow, and its banner shows. It ends with int01 set to the
    /// month's outbreak count for ZombieMode.
    /// </summary>
    public class CardMode : GeoControlMode
    {
        GeoScape ownerGeoscape;
        event EventHandler<GenericArgs> onDone;

        public CardMode(GeoScape geoscape, EventHandler<GenericArgs> doneEvent)
        {
            ownerGeoscape = geoscape;
            onDone = doneEvent;
            fanfareFontSize = 3.0f;
        }

        public override void Activate(int playerIndex, GenericArgs e)
        {
            Player player = ownerGeoscape.player1;
            if (player.IsCampaignOver)
            {
                CampaignEnd.Finish(ownerGeoscape);
                return;
            }
            if (player.StartMonth())
                ownerGeoscape.TimeAdvance();
            player.SetActiveCard(DrawCard(player));
            ownerGeoscape.SetHoverDraw(false);
            Assets.screenManager.audiomanager.PlaySound("fanfare");
            base.Activate(playerIndex, e);
        }

        /// <summary>
        /// A random card among those whose minimum mission count has been reached, or the neutral
        /// card when none is.
        /// </summary>
        public static Card DrawCard(Player player)
        {
            List<Card> eligible = player.GetEligibleCards();
            if (eligible.Count <= 0)
                return new Card();
            return eligible[Helpers.RandInt(0, eligible.Count)];
        }

        /// <summary>
        /// The card's own outbreak count, else the month's.
        /// </summary>
        public static int GetOutbreakCount(Card card, int month)
        {
            if (card.OutbreakAmount >= 0)
                return card.OutbreakAmount;
            return Constants.GAME_NEWOUTBREAKAMOUNTS[month];
        }

        public override void StartOrders()
        {
            Player player = ownerGeoscape.player1;
            player.AddLog(String.Format("{0} {1}: {2} {3}\n", Helpers.GetMonthName(ownerGeoscape.DateMonth).ToUpper(), ownerGeoscape.DateYear + Constants.START_YEAR, player.ActiveCard.Name, player.ActiveCard.Description));
            GenericArgs args = new GenericArgs();
            args.int01 = GetOutbreakCount(player.ActiveCard, ownerGeoscape.DateMonth);
            onDone(this, args);
        }

        protected override void UpdateInput(float elapsedTime, InputManager inputManager, int cursorX, int cursorY, World world)
        {
            UpdateFanfare(elapsedTime, inputManager);
        }

        public override void Draw(float elapsedTime)
        {
            string month = String.Format("{0} {1}", Helpers.GetMonthName(ownerGeoscape.DateMonth).ToUpper(), ownerGeoscape.DateYear + Constants.START_YEAR);
            DrawFanfare(ownerGeoscape.player1.ActiveCard.Name, month + ". " + ownerGeoscape.player1.ActiveCard.Description, Color.White);
        }
    }
}
