/*
 * Pairs a match moment id with its text description; both start unset.
 */
namespace CricketManager.Game
{
    public class MatchMoment
    {
        public int MomentId { get; set; } 
        public string Description { get; set; }

        #region Constructors
        public MatchMoment()
        {
            
        }
        #endregion
    }
}
