/*
 * Seven player roles; StrikerBatsman equals Striker and Batsman equals NonStriker, so they compare
 * equal.
 */
namespace CricketManager.Game
{
    public enum EPlayerType
    {
        Striker,

        NonStriker,

        Bowler,

        WicketKeeper,

        FieldPlayer,

        Umpire,

        Unknown,

        StrikerBatsman = Striker,
        Batsman = NonStriker
    }
}
