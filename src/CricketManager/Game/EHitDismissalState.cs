/*
 * Four distinct values; Bowled, NoBall and StumpOut are aliases that share the values of Bowler,
 * None and LegBeforeWicket.
 */
namespace CricketManager.Game
{
    public enum EHitDismissalState
    {
        None,

        Bowler,

        Batsman,

        LegBeforeWicket,

        Bowled = Bowler,
        NoBall = None,
        StumpOut = LegBeforeWicket
    }
}
