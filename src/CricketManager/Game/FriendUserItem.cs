namespace CricketManager.Game
{
    /// <summary>
    /// A friend in the server's friend list; the game reads none of its fields.
    /// </summary>
    public class FriendUserItem
    {
    }
}
