/*
 * Runs the finance level's root screen. On start it scales the canvases, registers the four
 * sub-scenes with the parent state and hooks up the money panel and badge counter. When the parent
 * state finishes initializing, it calls StartScene to slide the panel and back button in. Each tab
 * click goes through OnToggleClicked, which shows a splash, requests the data that tab needs and
 * switches scene only once the responses arrive. A failed request shows a message and hides the
 * splash. _currentSceneIndex is shared by the tab and back handlers, and the background
 * cross-fades between the main and stadium images.
 */
using System.Collections;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
	public class FinanceRootBehaviour : UnityLevelBehaviour<FinanceRootState, AppRoot>
	{
		private const float cAnimationTime = 0.4f;
		private const float cCenterPosition = 0.5f;

		private bool _isMainBackground = true;

		private const int cReportInfoSceneIndex = 0;
		private const int cTeamInfoSceneIndex = 1;
		private const int cStadiumInfoSceneIndex = 2;
		private const int cContractsInfoSceneIndex = 3;

		[SerializeField]
		private CanvasScaler _canvasScaler;
		[SerializeField]
		private CanvasScaler _backgroundCanvasScaler;
		[SerializeField]
		private GameObject _backButton;
		[SerializeField]
		private GameObject _panel;
		[SerializeField]
		private RawImage _mainBackGroundImage;
		[SerializeField]
		private RawImage _stadiumInfoBackGroundImage;
		[SerializeField]
		private MoneyPanel _moneyPanel;

		[Header("Marks Counters")]
		[SerializeField]
		private Image _contractsCounterImage;
		[SerializeField]
		private GameObject _sidePanelLocker;

		private Camera _camera;
		/// <summary>
		/// Starts at 0, the report tab, which matches the parent's start scene FinanceReport; so a
		/// first click on the report tab is ignored.
		/// </summary>
		private int _currentSceneIndex;

		public override string[] Scenes
		{
			get
			{
				return ParentState.StateUIScenes;
			}
		}

		public MoneyPanel MoneyPanel
		{
			get
			{
				return _moneyPanel;
			}
		}

		public override void OnStart()
		{
			base.OnStart();
			float verticalScale = Screen.height / ParentState.ReferenceScreenSize.y;
			float horizontalScale = Screen.width / ParentState.ReferenceScreenSize.x;
			// Min keeps the whole reference layout visible, while Max makes the background cover
			// the screen and crop any overflow. For example, with a 2048x1536 reference on a
			// 1920x1080 screen, vertical is 0.703 and horizontal is 0.9375, so the UI gets 0.703
			// and the background 0.9375.
			_canvasScaler.scaleFactor = Mathf.Min(verticalScale, horizontalScale);
			_backgroundCanvasScaler.scaleFactor = Mathf.Max(verticalScale, horizontalScale);
			_camera = GetComponentInChildren<Camera>();
			ParentState.AddSubstates(OnToggleClicked);
			ParentState.OnSceneStarted(StartScene);
			ParentState.LevelOverlayCamera = _camera;
			// The side-panel lock stays active until the finance tutorial has been played.
			_sidePanelLocker.SetActive(!ParentState.UserGameDataController.User.TutorialStates[ETutorialState.Finance].IsTutorialPlayed);

			_moneyPanel.InitializeMoneyPanel(ParentState, ParentState.UiAnimationController);
			ParentState.UserGameDataController.User.UpdateMarkCounters(UpdateMarkCounters);
			// Moving the money panel to last sibling makes Unity UI draw it above the other
			// children.
			_moneyPanel.transform.SetAsLastSibling();
		}

		public void OnToggleClicked(int index)
		{
			// Clicking the tab that is already open does nothing, so no request is sent and no
			// splash is shown.
			if(index == _currentSceneIndex)
			{
				return;
			}
			// The index is stored before any request, because ProcessSceneSwitching reads it when
			// the responses come back.
			_currentSceneIndex = index;

			ParentState.SoundController.PlayButtonClickSound();
			ParentState.SplashScreen.ShowSceneSplashScreen();
			switch(index)
			{
				case cReportInfoSceneIndex:
					// The season report is fetched only after the daily one; the scene is switched
					// only when both have returned. A failure of either request is handled by
					// OnRequestFailed, which hides the splash.
					ParentState.UserGameDataController.UserFinance.GetDailyReport((dailyReport)=>
					{
						ParentState.UserGameDataController.UserFinance.GetSeasonReport((seasonReport)=>
						{
							ProcessSceneSwitching();
						}, OnRequestFailed);
					}, OnRequestFailed);
					// The background fades right away instead of waiting for the requests.
					ChangeBackground(true);
					break;

				case cTeamInfoSceneIndex:
					ProcessSceneSwitching();
					ChangeBackground(true);
					break;

				case cStadiumInfoSceneIndex:
					// No direct request is made here. OnTournamentInfoUpdated is registered as the
					// handler for the tournament-info response, and that handler then fetches
					// stadium info and switches the scene.
					ResolveDependency<IRequestDependencyController>().SetResponseCallback<CareerSceneState, ServerApiData.GetCurrentTournamentInfo>(OnTournamentInfoUpdated);
					ChangeBackground(false);
					break;

				case cContractsInfoSceneIndex:
					ParentState.UserGameDataController.UserFinance.GetFinanceContracts((contracts)=>
					{
						ProcessSceneSwitching();
					}, OnRequestFailed);
					ChangeBackground(true);
					break;
			}
		}

		public void OnBackButtonClicked()
		{
			ParentState.SoundController.PlayButtonClickSound();

			// Leaving from the stadium tab first sends the ticket price to the server if the
			// slider moved.
			if(_currentSceneIndex == cStadiumInfoSceneIndex)
			{
				ParentState.CheckStadiumTicketPrice();
			}

			EndScene();
		}

		public void StartScene()
		{
			ParentState.UiAnimationController.MoveObject(_panel, cAnimationTime, 0f, cCenterPosition, null);
			ParentState.UiAnimationController.ScaleObject(_backButton, cAnimationTime, true);
		}
		
		public void UpdateMarkCounters(ServerApiData.UpdateMarkCounters countersInfo)
		{
			// The contracts badge shows only while the finance counter is positive.
			_contractsCounterImage.gameObject.SetActive(countersInfo.MarkCountersInfo.FinanceCounter > 0);
		}

		private void ProcessSceneSwitching()
		{
			// Hides the splash that OnToggleClicked showed before switching the parent to the
			// stored index.
			ParentState.SplashScreen.HideSceneSplashScreen();
			ParentState.SwitchToScene(_currentSceneIndex);
		}

		private void EndScene()
		{
			ParentState.SwitchToMainMenu();
			ParentState.UiAnimationController.MoveObjectOutOfScreen(_panel, cAnimationTime, UiAnimationController.EMoveDirection.DOWN);
			ParentState.UiAnimationController.ScaleObject(_backButton, cAnimationTime, false);
		}

		private void ChangeBackground(bool setMainBackground)
		{
			StartCoroutine(ProcessChangeBackground(setMainBackground));
		}

		private IEnumerator ProcessChangeBackground(bool setMainBackground)
		{
			// Requesting the background that is already shown does nothing, so switching among
			// report, team and contracts never re-fades.
			if(_isMainBackground == setMainBackground)
			{
				yield break;
			}
			// The flag is set before the fade runs, so a second call during a fade sees the new
			// target.
			_isMainBackground = setMainBackground;

			float lerpDelta = 0;
			float startTime = Time.time;
			RawImage imageToHide = setMainBackground ? _stadiumInfoBackGroundImage : _mainBackGroundImage;
			RawImage imageToShow = setMainBackground ? _mainBackGroundImage : _stadiumInfoBackGroundImage;
			Color showColor = imageToShow.color;
			Color hideColor = imageToHide.color;

			// The target image may be inactive from an earlier fade-out, so it is activated before
			// its alpha rises.
			imageToShow.gameObject.SetActive(true);

			while(lerpDelta < 1f)
			{
				// Alpha follows elapsed seconds, so the fade lasts about one second whatever
				// cAnimationTime is. For example, 0.25 s in, the shown image has alpha 0.25 and
				// the hidden one 0.75.
				lerpDelta = Time.time - startTime;
				showColor.a = lerpDelta;
				hideColor.a = 1f - lerpDelta;
				imageToHide.color = hideColor;
				imageToShow.color = showColor;
				yield return 0;
			}
		}

		private void OnRequestFailed(RequestErrorData requestErrorData)
		{
			ParentState.AppTools.MessageBox(requestErrorData.ErrorDescription);
			ParentState.SplashScreen.HideSceneSplashScreen();
		}

		private void OnTournamentInfoUpdated(ServerApiData.GetCurrentTournamentInfo getCurrentTournamentInfo)
		{
			// Stadium info is fetched only after the tournament info arrives, and the scene
			// switches only if this second request succeeds.
			ParentState.UserGameDataController.UserFinance.GetStadiumInfo(-1, (info) =>
			{
				ProcessSceneSwitching();
			}, OnRequestFailed);
		}
	}
}
