/*
 * Strategy screen substate that stores the chosen batting order, bowlers and strategy, tells the
 * server over the web socket that the player is ready, and switches to the match scene once the
 * current scene has finished and a level splash screen has run.
 */
namespace CricketManager.Game
{
	public class StrategyUiState : CricketSubstate<StrategyUiBehaviour>
	{
		public void GoToGame()
		{
			SceneView.FinishScene(
				() =>
				{
					SplashScreen.ShowLevelSplashScreen(() =>
						{
							SubSceneSwitcher.ParentStateSwitcher.SetState<GameSceneState>(EGameType.Match);
						}, false);
				});
		}

		public void SaveMatchSettings(TacticsItem[] batsmenOrder, TacticsItem[] bowlersOrder, int selectedStrategy)
		{
			// Only the batsmen order also goes into the in-memory match data; the bowlers and the
			// strategy are only passed to the game save calls.
			UserGameDataController.Match.CurrentMatchData.BatsmenOrder = batsmenOrder;
			UserGameDataController.Game.SaveMatchBatsmenOrder(batsmenOrder, null, null);
			UserGameDataController.Game.SaveMatchBowlers(bowlersOrder, null, null);
			UserGameDataController.Game.SaveMatchStrategy(selectedStrategy, null, null);
		}

		public void SetReadyToMatch()
		{
			WebSocketConnection.SendReadyToMatch(UserGameDataController.Match.CurrentMatchData.MatchId, null);
		}

		public bool IsBattingStrategy
		{
			get
			{
				return UserGameDataController.Match.CurrentMatchData.IsFirstBatting;
			}
		}
	}
}
