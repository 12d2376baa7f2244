namespace CricketManager.Game
{
    /// <summary>
    /// An injured player in the hospital's list; the game reads none of its fields.
    /// </summary>
    public class PlayerHealingInfo
    {
    }
}
