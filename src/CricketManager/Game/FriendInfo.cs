namespace CricketManager.Game
{
    /// <summary>
    /// A Facebook friend of the user; IsFriend is false for friends who do not play yet.
    /// </summary>
    public class FriendInfo
    {
        #region Properties

        public FacebookUserInfo FacebookInfo { get; set; }
        public BaseUserInfo User { get; set; }
        public ProfileUserInfo Profile { get; set; }
        public TeamInfo Team { get; set; }
        public bool IsFriend { get; set; }

        #endregion Properties
    }
}
