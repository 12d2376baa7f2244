/*
 * Lists login methods, with Empty set apart at -1.
 */
namespace CricketManager.Game
{
    public enum ELoginMethod
    {
        Empty = -1,
        Email = 0,
        Facebook = 1,
        Google = 2
    }
}
