/*
 * Game kinds: Match, Highlight and Tutorial, valued 0, 1 and 2.
 */
namespace CricketManager.Game
{
    public enum EGameType
    {
        Match,
        Highlight,
        Tutorial
    }
}
