namespace CricketManager.Game
{
    /// <summary>
    /// A league; Id also gives its rank, starting at 1.
    /// </summary>
    public class LeagueInfo
    {
        #region Properties

        public int Id { get; set; }
        public string Name { get; set; }

        #endregion Properties
    }
}
