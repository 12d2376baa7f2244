/*
 * Holds a player's wicket outcome: catch and wicket flags plus injuries.
 */
namespace CricketManager.Game
{
    public class WicketResult
    {
        #region Properties
        public int PlayerId { get; set; }
        public bool BallCatched { get; set; }
        public bool WicketHit { get; set; }
        public PlayerInjuryResult[] InjuriesResult { get; set; }
        #endregion Properties
    }
}
