namespace CricketManager.Game
{
    /// <summary>
    /// A notification; the game reads none of its fields.
    /// </summary>
    public class NotificationInfo
    {
    }
}
