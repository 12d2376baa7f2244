/*
 * Hosts the career screen, whose four toggles switch between the schedule, group, net and friendly
 * sub-scenes. OnStart scales the canvases, syncs the toggles to the parent state's StartSceneIndex
 * and registers StartScene with the parent state. Each toggle click locks input with the fading
 * panel, shows a splash and requests that tab's data. On the response, ProcessSceneSwitch switches
 * the sub-scene and removes both. The back button slides the panel out, unloads resources and
 * moves to GameMenuState behind a level splash.
 */
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game {
    public class CareerSceneBehaviour : UnityLevelBehaviour<CareerSceneState, AppRoot> {
        private const float cAnimationTime = 0.4F;
        private const float cCenterPosition = 0.5F;
        private const int cPlayerListPage = 1;

        private const int cScheduleSceneIndex = 0;
        private const int cGroupSceneIndex = 1;
        private const int cNetSceneIndex = 2;
        private const int cFriendlySceneIndex = 3;

        public readonly int cPlayerListLimit = 4;

        [SerializeField] private GameObject _fadingPanel;
        [SerializeField] private CanvasScaler _canvasScaler;
        [SerializeField] private CanvasScaler _canvasBgScaler;
        [SerializeField] private GameObject _backButton;
        [SerializeField] private GameObject _panel;
        [SerializeField] private Toggle[] _toggles;

        private Camera _camera;
        private int _currentSceneIndex;
        /// <summary>
        /// Set during ResetToggles so that toggle callbacks fired by isOn changes are ignored until
        /// OnStart clears it.
        /// </summary>
        private bool _isResetting;
        private int _currentTeamPageIndex;

        public override void OnStart() {
            base.OnStart();
            // The UI canvas uses the smaller ratio so it fits the screen, and the background uses
            // the larger so it covers it. A 1280x1024 screen against a 1920x1080 reference gives
            // 0.667 for the UI and about 0.948 for the background.
            var heightRatio = Screen.height / ParentState.ReferenceScreenSize.y;
            var widthRatio = Screen.width / ParentState.ReferenceScreenSize.x;
            var minRatio = Mathf.Min(heightRatio, widthRatio);
            _canvasScaler.scaleFactor = minRatio;
            var maxRatio = Mathf.Max(heightRatio, widthRatio);
            _canvasBgScaler.scaleFactor = maxRatio;
            _camera = GetComponentInChildren<Camera>();
            ResetToggles();
            _isResetting = false;
            ParentState.OnSceneStarted(StartScene);
            ParentState.LevelOverlayCamera = _camera;
            OnToggleClicked(_currentSceneIndex);
            _currentTeamPageIndex = 0;
        }

        /// <summary>
        /// Ignores the active tab and any clicks during a reset. The schedule, net and group
        /// requests pass the same handler for success and failure, so the sub-scene switches and
        /// the splash closes either way.
        /// </summary>
        public void OnToggleClicked(int index) {
            if (index == _currentSceneIndex || _isResetting) {
                return;
            }
            _currentSceneIndex = index;
            ParentState.SoundController.PlayButtonClickSound();
            _fadingPanel.SetActive(true);
            ParentState.SplashScreenController.ShowSceneSplashScreen(string.Empty, null);
            switch (_currentSceneIndex) {
                case cScheduleSceneIndex:
                    ParentState.UserGameDataController.Tournament.GetScheduledMatches(OnScneduleResponse, OnScneduleResponse);
                    break;
                case cNetSceneIndex:
                    ParentState.UserGameDataController.Tournament.GetCurrentTournamentInfo(OnPlayOffResponse, OnPlayOffResponse);
                    break;
                case cGroupSceneIndex:
                    ResolveDependency<IRequestDependencyController>().
                        SetResponseCallback<ProfileRootState, ServerApiData.GetProfileTrophies>(OnTrophiesUpdated, OnTrophiesUpdated);
                    break;
                case cFriendlySceneIndex:
                    // The friendly tab asks for the next page of global teams, cPlayerListLimit
                    // per page.
                    ParentState.UserGameDataController.Team.FindTeams(IncrementTeamListPageIndex(), cPlayerListLimit, ETeamsSearchType.Global,
                        EPlayerStatus.Any, false, ProcessSceneSwitch);
                    break;
            }
        }

        /// <summary>
        /// Pages run from 1 and wrap back to 1 past PageCount, so with 3 pages the calls give 1, 2,
        /// 3, 1. Without meta info the index keeps growing.
        /// </summary>
        public int IncrementTeamListPageIndex() {
            _currentTeamPageIndex++;
            // ReSharper disable once PossibleInvalidOperationException
            if (ParentState.UserGameDataController.Team.TeamsMetaInfo != null && _currentTeamPageIndex > ParentState.UserGameDataController.Team.TeamsMetaInfo.PageCount) {
                _currentTeamPageIndex = 1;
            }
            return _currentTeamPageIndex;
        }

        public void OnBackButtonClicked() {
            ParentState.SoundController.PlayButtonClickSound();
            EndScene();
        }

        /// <summary>
        /// On a first career visit, the tutorial popup receives the four toggle objects.
        /// </summary>
        public void StartScene() {
            ParentState.UiAnimationController.MoveObject(_panel, cAnimationTime, 0F, cCenterPosition);
            ParentState.UiAnimationController.ScaleObject(_backButton, cAnimationTime, true);
            if (!ParentState.UserGameDataController.User.TutorialStates[ETutorialState.Career].IsTutorialPlayed) {
                object[] paramObjects = {
                    ETutorialState.Career,
                    cScheduleSceneIndex,
                    _toggles[cScheduleSceneIndex].gameObject,
                    _toggles[cGroupSceneIndex].gameObject,
                    _toggles[cNetSceneIndex].gameObject,
                    _toggles[cFriendlySceneIndex].gameObject
                };
                ParentState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, type => { }, string.Empty, string.Empty, paramObjects);
            }
        }

        private void EndScene() {
            ParentState.SplashScreenController.ShowLevelSplashScreen(() => ParentState.ParentStateSwitcher.SetState<GameMenuState>());
            ParentState.UiAnimationController.MoveObjectOutOfScreen(_panel, cAnimationTime, UiAnimationController.EMoveDirection.Down);
            ParentState.UiAnimationController.ScaleObject(_backButton, cAnimationTime, false);
            ParentState.UnloadResources();
        }

        /// <summary>
        /// The common end of every tab request: it switches the sub-scene, then releases the input
        /// lock and the splash.
        /// </summary>
        private void ProcessSceneSwitch() {
            ParentState.SwitchToScene(_currentSceneIndex);
            _fadingPanel.SetActive(false);
            ParentState.SplashScreenController.HideSceneSplashScreen(null);
        }

        /// <summary>
        /// Toggles are detached from their group while isOn is set, so the group cannot override
        /// the single-selection values. The first toggle's group is then assigned to all of them.
        /// _isResetting stays true until the caller clears it.
        /// </summary>
        public void ResetToggles() {
            _isResetting = true;
            _currentSceneIndex = ParentState.StartSceneIndex;
            var toggleGroup = _toggles[0].group;
            for (var i = 0; i < _toggles.Length; i++) {
                _toggles[i].group = null;
            }
            for (var i = 0; i < _toggles.Length; i++) {
                _toggles[i].group = null;
                _toggles[i].isOn = i == _currentSceneIndex;
                _toggles[i].group = toggleGroup;
            }
        }

        public void UnloadResources() {
            ParentState.UnloadResources();
        }

        /// <summary>
        /// Once trophies arrive, tournament statistics are loaded before the scene switches.
        /// </summary>
        private void OnTrophiesUpdated(object data) {
            ParentState.UserGameDataController.Tournament.GetTournamentStatistics(statistics => ProcessSceneSwitch());
        }

        private void OnScneduleResponse(object data) {
            ProcessSceneSwitch();
        }

        /// <summary>
        /// After the tournament info, the play-off matches are loaded, and either result switches
        /// the scene.
        /// </summary>
        private void OnPlayOffResponse(object data) {
            ParentState.UserGameDataController.Tournament.GetPlayOffMatches(matches => ProcessSceneSwitch(),
                matches => ProcessSceneSwitch());
        }

        public override string[] Scenes {
            get { return ParentState.StateUiScenes; }
        }
    }
}
