/*
 * Holds the match statistics passed in when the stats screen is pushed;
 * GameStatisticsStatsBehaviour reads it for every label and table.
 */
namespace CricketManager.Game
{
    public class GameStatisticsStatsState : CricketSubstate<GameStatisticsStatsBehaviour>
    {
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            MatchData = StateArguments[0] as MatchStatisticsData;
        }

        public MatchStatisticsData MatchData { get; set; }
    }
}
