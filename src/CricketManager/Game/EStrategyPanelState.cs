/*
 * Strategy panel content: batsman, bowler or strategy info, or None last.
 */
namespace CricketManager.Game
{
    public enum EStrategyPanelState
    {
        BatsmanInfo,
        BowlerInfo,
        StrategyInfo,
        None
    }
}
