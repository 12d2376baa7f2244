/*
 * Groups a player's career totals into batting, bowling and fielding values, all plain settable
 * integers with no validation and no derived figures.
 */
namespace CricketManager.Game
{
    /// <summary>
    /// A player's career statistics for batting, bowling, fielding and keeping.
    /// </summary>
    public class DetailedPlayerInfo
    {
        #region Properties

        public int Matches { get; set; }

        // Batting
        public int Innings { get; set; }
        public int NotOuts { get; set; }
        public int HighestScore { get; set; }
        /// <summary>
        /// Both rates in this class are int, so unlike the float rates in StatisticsBowlingItem
        /// they hold no fractional part.
        /// </summary>
        public int StrikeRate { get; set; }
        public int Centuries { get; set; }
        public int HalfCenturies { get; set; }

        // Bowling
        public int Overs { get; set; }
        public int Maidens { get; set; }
        public int BowlingRuns { get; set; }
        public int Wickets { get; set; }
        public int EconomyRate { get; set; }
        public int NoBall { get; set; }
        public int Wides { get; set; }

        // Fielding and keeping
        public int Catches { get; set; }
        public int RunOuts { get; set; }
        public int Stumpings { get; set; }

        #endregion Properties
    }
}
