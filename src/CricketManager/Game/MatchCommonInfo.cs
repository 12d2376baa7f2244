namespace CricketManager.Game
{
    /// <summary>
    /// The "commonInfo" part of match data: which match, and where it stands after the last over.
    /// </summary>
    public class MatchCommonInfo
    {
        #region Properties

        public int MatchId { get; set; }
        public int Over { get; set; }
        public int InningsPlayed { get; set; }
        public bool IsInningFinished { get; set; }
        public bool IsMatchFinished { get; set; }

        #endregion Properties
    }
}
