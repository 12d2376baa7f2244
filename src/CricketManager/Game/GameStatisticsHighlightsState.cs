/*
 * Substate behind the highlights screen. On push it stores the match data and the type to return
 * to, and it resolves the gameplay service used for moment durations. ShowKeyMoment saves the
 * moment's result in the user data, then asks the root state to leave for the game scene in
 * highlight mode with the moment, the match data and that return type.
 */
using System;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class GameStatisticsHighlightsState : CricketSubstate<GameStatisticsHighlightsBehaviour>
    {
        private Type _backScene;
        public MatchStatisticsData MatchData { get; set; }
        public IGamePlay GamePlay { get; set; }

        public void ShowKeyMoment(LastOverItem item)
        {
            UserGameDataController.ThrowBallResult = item.Result;
            var statisticsState = SubSceneSwitcher as CricketManagerState;
            statisticsState.SwitchToState<GameSceneState>(EGameType.Highlight, item, MatchData, _backScene);
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            MatchData = StateArguments[0] as MatchStatisticsData;
            // The second state argument is the type passed on to the highlight game scene.
            _backScene = StateArguments[1] as Type;

            Debug.LogWarning(_backScene);
        }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            GamePlay = ResolveDependency<IGamePlay>();
        }
    }
}
