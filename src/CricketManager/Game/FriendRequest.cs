namespace CricketManager.Game
{
    /// <summary>
    /// A friend request; the game reads none of its fields.
    /// </summary>
    public class FriendRequest
    {
    }
}
