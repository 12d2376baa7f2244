/*
 * Holds the outcome of one batting action: the striker and non-striker, the hit direction and
 * result, runs scored, any dismissal and its reason, and the injuries it caused, all as plain
 * settable properties.
 */
namespace CricketManager.Game
{
    public class BattingResult : DataControllerItem
    {
        public int StrikerPlayerId { get; set; }

        public string StrikerPlayerName { get; set; }

        public int NonStrikerPlayerId { get; set; }

        public EBatsmanDirectionType Direction { get; set; }

        public int DismissalPlayerId { get; set; }

        public EBatsmanDismissals DismissalReason { get; set; }

        public EBatsmanHitResult Result { get; set; }

        public int Runs { get; set; }

        public PlayerInjuryResult[] InjuriesResult { get; set; }

        public BattingResult() { }
    }
}
