namespace CricketManager.Game
{
    /// <summary>
    /// The user's avatar constructor data; the game reads none of its fields.
    /// </summary>
    public class AvatarConstructorInfo
    {
    }
}
