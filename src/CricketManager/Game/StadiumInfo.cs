namespace CricketManager.Game
{
    /// <summary>
    /// The main stadium's level and fans.
    /// </summary>
    public class StadiumInfo
    {
        #region Properties

        public int Level { get; set; }
        public int FansAmount { get; set; }

        #endregion Properties
    }
}
