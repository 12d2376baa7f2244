namespace CricketManager.Game
{
    /// <summary>
    /// Today's quests and the main reward for finishing them all.
    /// </summary>
    public class DailyQuestInfo
    {
        #region Properties

        public DailyQuestItem[] DailyQuests { get; set; }
        public int MainQuestId { get; set; }
        public EDailyQuestRewardType MainRewardType { get; set; }
        public int MainRewardAmount { get; set; }
        public int CurrentQuestProgress { get; set; }
        public int TotalQuestsProgress { get; set; }
        public bool CanBeCollected { get; set; }
        public bool IsCollected { get; set; }

        #endregion Properties
    }
}
