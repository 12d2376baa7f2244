/*
 * Single-member enum; None is its only value and also its default.
 */
namespace CricketManager.Game
{
    public enum ETraumas
    {
        None
    }
}
