/*
 * Holds the match statistics and back-scene type given when the score screen is pushed;
 * GameStatisticsScoreBehaviour reads both from here, and an entry of another type becomes null.
 */
namespace CricketManager.Game
{
    public class GameStatisticsScoreState : CricketSubstate<GameStatisticsScoreBehaviour>
    {
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            MatchData = StateArguments[0] as MatchStatisticsData;
            BackSceneType = StateArguments[1] as System.Type;
        }

        public MatchStatisticsData MatchData { get; set; }
        public System.Type BackSceneType { get; set; }
    }
}
