using System;

namespace CricketManager.Game
{
    /// <summary>
    /// The statistics of a finished match, with its key moments.
    /// </summary>
    public class MatchStatisticsData
    {
        #region Properties

        public int MatchId { get; set; }
        public string LeagueType { get; set; }
        public DateTime StartedAt { get; set; }
        public DateTime FinishedAt { get; set; }
        public TeamStatisticsData HostTeam { get; set; }
        public TeamStatisticsData GuestTeam { get; set; }
        public LastOverItem[] Highlights { get; set; }

        #endregion Properties
    }
}
