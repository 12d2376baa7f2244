/*
 * Top level of a match schedule: a match type, a message, and the matches grouped by date.
 */
namespace CricketManager.Game
{
    public class ScheduledMatchesInfo
    {
        public EMatchType MatchType { get; set; }
        public string MatchMessage { get; set; }
        public ScheduleDateMatchInfo[] ScheduleDateMatchInfo { get; set; }

        #region Constructors

        public ScheduledMatchesInfo()
        {
        }
        #endregion
    }
}
