/*
 * Outcome of a tournament game: Win is 0 and Loss is 1.
 */
namespace CricketManager.Game
{
    public enum ETournamentGameResult
    {
        Win,
        Loss
    }
}
