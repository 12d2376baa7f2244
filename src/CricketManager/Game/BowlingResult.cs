/*
 * Holds the outcome of one bowling action for a player and team: the delivery type, the result,
 * any extra ball or penalty, and the injuries it caused.
 */
namespace CricketManager.Game
{
    public class BowlingResult : DataControllerItem
    {
        public int PlayerId { get; set; }

        public int TeamId { get; set; }

        public EBowlerDeliveryType DeliveryType { get; set; }

        public EBowlingResult Result { get; set; }

        public EExtraBallType ExtraBall { get; set; }

        public EBowlerPenalty Penalty { get; set; }

        public PlayerInjuryResult[] InjuriesResult { get; set; }

        public BowlingResult() { }
    }
}
