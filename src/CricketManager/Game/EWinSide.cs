/*
 * Three match outcomes; Batting, Bowling, Fielding and Bowler are aliases of the first two.
 */
namespace CricketManager.Game
{
    public enum EWinSide
    {
        BattingWin,

        BowlingWin,

        Neutral,

        Batting = BattingWin,
        Bowling = BowlingWin,
        Fielding = BowlingWin,
        Bowler = BowlingWin
    }
}
