using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// One team's statistics for a finished match.
    /// </summary>
    public class TeamStatisticsData
    {
        #region Properties

        public int TeamId { get; set; }
        public string TeamName { get; set; }
        public string LogoUrl { get; set; }
        /// <summary>
        /// The logo loaded from LogoUrl.
        /// </summary>
        public Sprite Logo { get; set; }
        public bool IsWinner { get; set; }
        public int Runs { get; set; }
        public int Wickets { get; set; }
        public bool FirstInningBatting { get; set; }
        public StatisticsBattingItem[] BattingStats { get; set; }
        public StatisticsBowlingItem[] BowlingStats { get; set; }
        public ExperienceItem[] Experiences { get; set; }

        #endregion Properties
    }
}
