namespace CricketManager.Game
{
    /// <summary>
    /// One ball of an over: where it was played, its result and its key moment.
    /// </summary>
    public class LastOverItem
    {
        #region Properties

        public MatchLogInfo Log { get; set; }
        public ThrowBallResult Result { get; set; }
        public MatchKeyMomentInfo KeyMoment { get; set; }

        #endregion Properties
    }
}
