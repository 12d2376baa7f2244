/*
 * Holds the outcome of one fielding action: the field region and distance, the fielders in that
 * region, the result, the catching player, whether the ball came back to the pitch, and the
 * injuries and player positions.
 */
namespace CricketManager.Game
{
    public class FieldingResult : DataControllerItem
    {
        public int FieldRegion { get; set; }

        public EFieldDistance FieldDistance { get; set; }

        public int[] FieldersInRegion { get; set; }

        public EFieldingResult Result { get; set; }

        public int CatcherPlayerID { get; set; }
        
        public bool IsBallReturnedToPitch { get; set; }

        public PlayerInjuryResult[] InjuriesResult { get; set; }

        public PlayerPointPosition[] PlayerPoint { get; set; }

        #region Constructors

        public FieldingResult()
        {
            
        }
        #endregion
    }
}
