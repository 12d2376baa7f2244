namespace CricketManager.Game
{
    /// <summary>
    /// One team's standing in a tournament.
    /// </summary>
    public class TournamentStatistic
    {
        #region Properties

        public TeamInfo TeamInfo { get; set; }
        public int PlayedMatches { get; set; }
        public int Points { get; set; }

        #endregion Properties
    }
}
