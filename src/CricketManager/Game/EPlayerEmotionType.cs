/*
 * Emotion kinds with three distinct values; every other name is an alias of one of them, so a
 * dictionary keyed by this enum sees only three possible keys.
 */
namespace CricketManager.Game
{
    public enum EPlayerEmotionType
    {
        Happy,

        Sad,

        WicketKeeperHappyBowledWicket,

        // Only the three above have animations (Player.PlayerEmotions)
        Win = Happy,
        Lost = Sad,
        Neutral = Happy,
        NotOut = Sad,
        Idle = Sad,
        Aggressive = WicketKeeperHappyBowledWicket,
        FieldHellYea = WicketKeeperHappyBowledWicket
    }
}
