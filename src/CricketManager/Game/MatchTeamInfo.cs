namespace CricketManager.Game
{
    /// <summary>
    /// One side of a match and its score so far.
    /// </summary>
    public class MatchTeamInfo
    {
        #region Properties

        public int TeamId { get; set; }
        public string TeamName { get; set; }
        public string TeamLogoUrl { get; set; }
        public int Runs { get; set; }
        public int Wickets { get; set; }
        public int Overs { get; set; }
        public int Balls { get; set; }
        public bool IsInGame { get; set; }
        /// <summary>
        /// Marks a side played by a bot rather than a user.
        /// </summary>
        public bool IsBot { get; set; }

        #endregion Properties
    }
}
