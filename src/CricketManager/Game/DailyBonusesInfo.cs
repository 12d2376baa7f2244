namespace CricketManager.Game
{
    /// <summary>
    /// The daily bonus calendar, one item per day.
    /// </summary>
    public class DailyBonusesInfo
    {
        #region Properties

        public DailyBonusItem[] DailyBonusItems { get; set; }
        public bool IsCollectedToday { get; set; }

        #endregion Properties
    }
}
