/*
 * Holds the data for starting a new match: its id, the start time as a string and the rival team's
 * info.
 */
namespace CricketManager.Game
{
    public class InitNewMatchInfo : DataControllerItem
    {
        public int MatchId { get; set; }

        public string StartedAt { get; set; }
        
        public RivalTeamInfo RivalTeamInfo { get; set; }

        #region Constructors
        #endregion
    }
}
