namespace CricketManager.Game
{
    /// <summary>
    /// The team's players with their salaries, and the salaries' total.
    /// </summary>
    public class FinancePlayers
    {
        #region Properties

        public GeneralPlayerInfo[] Players { get; set; }
        public int TotalSalary { get; set; }

        #endregion Properties
    }
}
