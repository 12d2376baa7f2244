/*
 * Groups the bowling, batting, fielding and shared results of one delivery with its key moment.
 */
namespace CricketManager.Game
{
    public class ThrowBallResult : DataControllerItem
    {
        #region Properties
        /// <summary>
        /// When left unset, this reads as Bowled, the enum's zero value.
        /// </summary>
        public ESpecialMoments MatchKeyMomentType { get; set; }
        public BowlingResult BowlingThrowResult { get; set; }
        public BattingResult BattingResult { get; set; }
        public FieldingResult FieldingResult { get; set; }
        public CommonResults CommonResult { get; set; }
        #endregion Properties
    }
}
