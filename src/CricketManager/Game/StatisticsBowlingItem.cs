/*
 * Carries one bowler's figures as settable values; the three rates are floats stored as given,
 * never computed here from runs, balls or wickets.
 */
namespace CricketManager.Game
{
    /// <summary>
    /// A bowler's figures in a match or an innings.
    /// </summary>
    public class StatisticsBowlingItem
    {
        #region Properties

        public int PlayerId { get; set; }
        public string PlayerName { get; set; }
        public int Overs { get; set; }
        /// <summary>
        /// Kept beside Overs with no conversion between the two, so how they relate is decided by
        /// whoever fills them.
        /// </summary>
        public int Balls { get; set; }
        public int Maidens { get; set; }
        public int Runs { get; set; }
        public int Wickets { get; set; }
        public int Wides { get; set; }
        public float EconomyRate { get; set; }
        public float RunRate { get; set; }
        public float StrikeRate { get; set; }

        #endregion Properties
    }
}
