namespace CricketManager.Game
{
    /// <summary>
    /// A player in the hospital's healing queue; the game reads none of its fields.
    /// </summary>
    public class PlayerHealingQueueInfo
    {
    }
}
