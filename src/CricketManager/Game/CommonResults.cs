/*
 * Holds the shared state after one delivery: runs, over and ball, batting team, innings, and
 * counts of hit wickets and injuries.
 */
namespace CricketManager.Game
{
    public class CommonResults : DataControllerItem
    {
        #region Properties
        public int Runs { get; set; }
        public int Over { get; set; }
        public int Ball { get; set; }
        public int BattingTeamId { get; set; }
        public int Innings { get; set; }
        public int CountOfHitWickets { get; set; }
        public int Injuries { get; set; }
        #endregion Properties
    }
}
