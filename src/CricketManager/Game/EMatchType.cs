/*
 * Marks a tournament match as group or playoff.
 */
namespace CricketManager.Game
{
    public enum EMatchType
    {
        Group,
        Playoff
    }
}
