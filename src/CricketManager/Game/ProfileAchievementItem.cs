/*
 * Holds one user achievement as loaded for the profile screen: its texts, level, progress counts,
 * reward entries, and flags for whether its reward can be or was collected.
 */
namespace CricketManager.Game
{
    /// <summary>
    /// An achievement of the user, its progress and its reward.
    /// </summary>
    public class ProfileAchievementItem
    {
        #region Properties

        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Level { get; set; }
        public int CurrentProgress { get; set; }
        public int TotalProgress { get; set; }
        public bool CanCollectReward { get; set; }
        /// <summary>
        /// The collect button is active only when CanCollectReward is true and this is false.
        /// </summary>
        public bool RewardCollected { get; set; }
        public AchievementRewardInfo[] RewardInfo { get; set; }

        #endregion Properties
    }
}
