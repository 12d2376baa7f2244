/*
 * Tournament entry kinds: tournament, tournament match, play-off and won play-off.
 */
namespace CricketManager.Game
{
    public enum ETournamentMatchType
    {
        Tournament,
        TournamentMatch,
        PlayOff,
        WonPlayOff,
    }
}
