namespace CricketManager.Game
{
    /// <summary>
    /// The state of one tutorial for the user.
    /// </summary>
    public class UserTutorialInfo
    {
        #region Properties

        public bool IsCompleted { get; set; }
        public bool IsReseted { get; set; }
        public bool IsTutorialPlayed { get; set; }
        /// <summary>
        /// Session token sent back with the registration step of the tutorial.
        /// </summary>
        public string Token { get; set; }

        #endregion Properties
    }
}
