/*
 * Substate for the experience screen; on push it reads the match statistics from the first state
 * argument for its behaviour.
 */
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public class GameStatisticsExpState : CricketSubstate<GameStatisticsExpBehaviour>
    {
        public MatchStatisticsData MatchData { get; set; }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            MatchData = StateArguments[0] as MatchStatisticsData;
        }
    }
}
