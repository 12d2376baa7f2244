/*
 * Upgrade states Buy, Boost and Accept, valued 0 to 2.
 */
namespace CricketManager.Game
{
    public enum EUpgradeState
    {
        Buy,
        Boost,
        Accept
    }
}
