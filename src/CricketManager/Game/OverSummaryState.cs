/*
 * Handles the actions available on the over-summary scene. Pressing settings opens the settings
 * scene with a fixed set of options. Fetching match statistics is asynchronous: on success, a
 * level splash screen leads the parent state machine to the statistics root state, and on failure
 * the scene is finished and the error is shown in a message box. The cached scene behaviour is
 * filled on push, and the error handler fills it again if it is still null.
 */
using PrineFen.Foundation;

namespace CricketManager.Game
{
    public class OverSummaryState : CricketSubstate<OverSummaryBehaviour>
    {
        private OverSummaryBehaviour _overSummaryBehaviour;

        public void ProcessSettingsClick()
		{
			// The scene name tells the settings scene where it was opened from.
			var settingsData = new SettingsData
			{
				SceneName = "OverSummary",
                ShowBackButton = true,
				ShowLoginButton = true,
				HideReplayTutorialButton = true,
				DisableLoginButton = true
			};

			SubSceneSwitcher.SwitchToScene("Settings", settingsData);
		}

        public void GetMatchStatisticData()
        {
            // The match id is read when this method is called. The result arrives later through
            // one of the two callbacks below.
            var oldMatchId = UserGameDataController.Match.CurrentMatchData.MatchId;
            UserGameDataController.Statistics.GetMatchStatistics(oldMatchId, OnMatchStatisticUpdated, OnMatchUpdatingError);
        }

		private void OnMatchStatisticUpdated(MatchStatisticsData statisticsData)
        {
            // The statistics data and the menu state type are both passed as arguments when the
            // statistics root state is set.
            SplashScreen.ShowLevelSplashScreen(() => SubSceneSwitcher.ParentStateSwitcher.SetState<GameStatisticsRootState>(statisticsData, typeof(GameMenuState)), false);
        }

		private void OnMatchUpdatingError(RequestErrorData errorData)
        {
			// The scene is finished with no callback before the message box appears. The box's
			// button handler finishes it again, this time with the route back to the game menu.
			GetSceneBehaviour<OverSummaryBehaviour>().FinishScene(null);
            AppTools.MessageBox(errorData.ErrorDescription, null, MessageTypeId.Default, ErrorMessageButtonHandler);
        }

        private void ErrorMessageButtonHandler(PopupButtonId typeId)
        {
            // This is a fallback in case the field was not filled when the state was pushed.
            if (_overSummaryBehaviour == null)
            {
                _overSummaryBehaviour = GetSceneBehaviour<OverSummaryBehaviour>();
            }
            
            _overSummaryBehaviour.FinishScene(() => SplashScreen.ShowLevelSplashScreen(() => SubSceneSwitcher.ParentStateSwitcher.SetState<GameMenuState>(), false));
        }

        #region Initialization

        protected override void OnPush(params object[] args)
		{
			base.OnPush(args);

            _overSummaryBehaviour = GetSceneBehaviour<OverSummaryBehaviour>();
		}

        #endregion

        #region Properties

        public OverData OverData
        {
            // Reads the live match data on every access, so the value follows whichever over is
            // current.
            get { return UserGameDataController.Match.CurrentMatchData.CurrentOverData; }
        }

        #endregion
    }
}
