namespace CricketManager.Game
{
    /// <summary>
    /// A match and its two sides, as sent with the match events.
    /// </summary>
    public class MatchInfo
    {
        #region Properties

        public MatchCommonInfo CommonInfo { get; set; }
        public MatchTeamInfo HostTeam { get; set; }
        public MatchTeamInfo GuestTeam { get; set; }

        #endregion Properties
    }
}
