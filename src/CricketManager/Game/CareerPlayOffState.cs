/*
 * Opens the statistics screen for a career play-off match once its data has been fetched.
 */
namespace CricketManager.Game {
	public class CareerPlayOffState : CricketSubstate<CareerPlayOffBehaviour> {
		public void ShowMatchStatistics(int matchId) {
            var baseState = SubSceneSwitcher as CricketManagerState;
			// Does nothing if the switcher is not a CricketManagerState.
			UserGameDataController.Statistics.GetMatchStatistics(matchId, data => {
				if (baseState != null) {
					baseState.SwitchToState<GameStatisticsRootState>(data, typeof(CareerSceneState));
				}
			});
		}
	}
}
