/*
 * Carries one daily quest's text, section, reward and progress as freely settable values with no
 * logic of their own.
 */
namespace CricketManager.Game
{
    /// <summary>
    /// One daily quest, its progress and its reward.
    /// </summary>
    public class DailyQuestItem
    {
        #region Properties

        public int QuestId { get; set; }
        public string Description { get; set; }
        public EDailyquestSectionType SectionType { get; set; }
        public EDailyQuestRewardType RewardType { get; set; }
        public int RewardAmount { get; set; }
        public int CurrentProgressPoints { get; set; }
        public int TotalProgressPoints { get; set; }
        /// <summary>
        /// Set independently of the progress values; nothing here derives it from
        /// CurrentProgressPoints reaching TotalProgressPoints.
        /// </summary>
        public bool CanCollectReward { get; set; }
        public bool IsCollected { get; set; }

        #endregion Properties
    }
}
