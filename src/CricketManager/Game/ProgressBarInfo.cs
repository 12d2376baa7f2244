namespace CricketManager.Game
{
    /// <summary>
    /// How far the loading of the game data has got, e.g. 3 of 12 requests done.
    /// </summary>
    public class ProgressBarInfo
    {
        #region Properties

        public int CurrentProgress { get; set; }
        public int TotalProgress { get; set; }
        public string MethodName { get; set; }

        #endregion Properties
    }
}
