/*
 * Pairs a tournament with the match type, group or playoff, being played.
 */
namespace CricketManager.Game
{
    public class CurrentTournamentInfo
    {
        #region Properties
        public EMatchType MatchType { get; set; }
        public TournamentInfo TournamentInfo { get; set; }
        #endregion Properties
    }
}
