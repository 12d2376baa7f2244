namespace CricketManager.Game
{
    /// <summary>
    /// An over played by the server: its balls, the players and the score after it. Runs,
    /// HitDirections and OverResults hold one entry per ball. The player objects are looked up
    /// by the client from the ids.
    /// </summary>
    public class OverData
    {
        #region Properties

        public MatchCommonInfo CommonInfo { get; set; }
        public EInningType InningType { get; set; }

        public int StrikerId { get; set; }
        public int NonStrikerId { get; set; }
        public int BowlerId { get; set; }
        public int NextBowlerId { get; set; }
        public int StrategyId { get; set; }
        public PlayerInfo Striker { get; set; }
        public PlayerInfo NonStriker { get; set; }
        public PlayerInfo Bowler { get; set; }
        public EAggressionLevel StrikerAggression { get; set; }
        public EAggressionLevel NonStrikerAggression { get; set; }

        public int[] Runs { get; set; }
        public EBatsmanDirectionType[] HitDirections { get; set; }
        public LastOverItem[] OverResults { get; set; }
        public StatisticsBattingItem[] BatsmenData { get; set; }
        public StatisticsBowlingItem[] BowlersData { get; set; }

        public MatchTeamInfo HostTeam { get; set; }
        public MatchTeamInfo GuestTeam { get; set; }
        public bool OpponentLeft { get; set; }

        #endregion Properties
    }
}
