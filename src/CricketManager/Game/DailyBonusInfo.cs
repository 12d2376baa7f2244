namespace CricketManager.Game
{
    /// <summary>
    /// The bonus collected today.
    /// </summary>
    public class DailyBonusInfo
    {
        #region Properties

        public int Amount { get; set; }

        #endregion Properties
    }
}
