namespace CricketManager.Game
{
    /// <summary>
    /// A batsman's runs in a match or an innings.
    /// </summary>
    public class StatisticsBattingItem
    {
        #region Properties

        public int PlayerId { get; set; }
        public string PlayerName { get; set; }
        public int Runs { get; set; }

        #endregion Properties
    }
}
