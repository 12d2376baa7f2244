/*
 * Two crowd states, idle or movable, passed to ChangeFansState.
 */
namespace CricketManager.Game
{
    public enum EFansState
    {
        Idle,
        Movable
    }
}
