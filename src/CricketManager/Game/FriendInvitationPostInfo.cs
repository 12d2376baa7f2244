namespace CricketManager.Game
{
    /// <summary>
    /// The title and text of a Facebook invitation to the game.
    /// </summary>
    public class FriendInvitationPostInfo
    {
        #region Properties

        public string Name { get; set; }
        public string Message { get; set; }

        #endregion Properties
    }
}
