/*
 * Carries one day of a bonus calendar with no constructor and no logic, so every value, including
 * the collected flag, is only what its creator last set.
 */
namespace CricketManager.Game
{
    /// <summary>
    /// One day of the daily bonus calendar.
    /// </summary>
    public class DailyBonusItem
    {
        #region Properties

        public int DayIndex { get; set; }
        public EDailyBonusDayType DayType { get; set; }
        public EDailyBonusType BonusType { get; set; }
        public EDailyQuestRewardType BonusRewardType { get; set; }
        public int BonusAmount { get; set; }
        public bool IsCollected { get; set; }

        #endregion Properties
    }
}
