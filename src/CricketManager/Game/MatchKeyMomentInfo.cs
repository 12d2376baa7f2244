namespace CricketManager.Game
{
    /// <summary>
    /// A key moment of a match, e.g. a wicket or a six.
    /// </summary>
    public class MatchKeyMomentInfo
    {
        #region Properties

        public int MatchKeyMomentId { get; set; }
        public ESpecialMoments MomentType { get; set; }
        public string Description { get; set; }

        #endregion Properties
    }
}
