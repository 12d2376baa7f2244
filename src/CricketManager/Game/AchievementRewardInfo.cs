namespace CricketManager.Game
{
    /// <summary>
    /// The currency and amount an achievement pays.
    /// </summary>
    public class AchievementRewardInfo
    {
        #region Properties

        public ECurrencyType RewardType { get; set; }
        public int RewardAmount { get; set; }

        #endregion Properties
    }
}
