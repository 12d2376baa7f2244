/*
 * Describes one scheduled match: its start time and match type, and the host and guest team info,
 * with logo URLs kept apart from the team info objects.
 */
using System;

namespace CricketManager.Game
{
    public class ScheduledMatchInfo : DataControllerItem
    {
        public DateTime MatchTime { get; set; }
        public MatchTeamInfo HostInfo { get; set; }
        public string HostTeamLogoUrl { get; set; }
        public MatchTeamInfo GuestInfo { get; set; }
        public string GuestTeamLogoUrl { get; set; }
        public EMatchType MatchType { get; set; }

        #region Constructors

        public ScheduledMatchInfo()
        {
        }

        #endregion
    }
}
