/*
 * Links a player id to a field position id and that position's name.
 */
namespace CricketManager.Game
{
    public class PlayerPointPosition : DataControllerItem
    {
        public int PlayerID { get; set; }

        public int PositionID { get; set; }

        public string PositionName { get; set; }

        #region Constructors
        #endregion
    }
}
