/*
 * Runs the frame of the post-match statistics screen: canvas scaling, the tab bar, and the back
 * and settings buttons. Tab and settings clicks go to the parent state, which swaps the
 * sub-scenes, and the back button slides the panel out before the parent leaves for the return
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public class GameStatisticsRootBehaviour : UnityLevelBehaviour<GameStatisticsRootState, AppRoot>
    {
        private const int cScoreSceneIndex = 0;
        private const int cHihglightSceneIndex = 2;
        private const float cAnimationTime = 0.4f;
        private const float cCenterPosition = 0.5f;

        [SerializeField] private CanvasScaler _canvasScaler;
        [SerializeField] private CanvasScaler _backgroundCanvasScaler;
        [SerializeField] private GameObject _backButton;
        [SerializeField] private GameObject _panel;
        [SerializeField] private GameObject _moneyPanel;
        [SerializeField] private GameObject _settingsButton;
        [SerializeField] private ToggleTab _toggleTab;
        [SerializeField] private Text _scText;
        [SerializeField] private Text _hcText;

        private Camera _camera;
        private int _currentSceneIndex;
        private bool _settingsOpened;

        public override string[] Scenes
        {
            get { return ParentState.StateUiScenes; }
        }

        #region Unity event functions

        public override void OnStart()
        {
            base.OnStart();

            // The main canvas takes the smaller ratio so it fits and the background takes the
            // larger so it covers: with a 1920×1080 reference on a 2560×1080 screen, they get 1
            // and about 1.33.
            float scaleY = Screen.height / ParentState.ReferenceScreenSize.y;
            float scaleX = Screen.width / ParentState.ReferenceScreenSize.x;

            _canvasScaler.scaleFactor = Mathf.Min(scaleY, scaleX);
            _backgroundCanvasScaler.scaleFactor = Mathf.Max(scaleY, scaleX);

            _camera = GetComponentInChildren<Camera>();

            _toggleTab.SubscribeOnToggleClick(OnToggleClicked);
            _toggleTab.ResetTab(0);
            // Tab 2 is the highlights scene and tab 0 the score scene, matching the order of
            // StateUiScenes and the root state's start scene.
            _toggleTab.SetToggleIndex(ParentState.IsLeftHighlight ? cHihglightSceneIndex : cScoreSceneIndex);

            // The parent waits for every sub-scene to load and hides the splash before the panel
            // animation starts.
            ParentState.OnSceneStarted(StartScene);
            ParentState.LevelOverlayCamera = _camera;
        }

        #endregion

        #region Editor Calls

        public void OnAddButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
        }

        /// <summary>
        /// Passes the state before the toggle: the parent opens settings when it was closed and
        /// returns to the earlier scene when it was open. All tabs are then cleared.
        /// </summary>
        public void OnSettingsButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            ParentState.ProcessSettingsClick(_settingsOpened);

            _settingsOpened = !_settingsOpened;
            _toggleTab.SetAllTogglesOff();
        }

        public void OnToggleClicked(bool correct, int index)
        {
            // A call with correct false is dropped for tab 0 or while settings are open; every
            // other call switches the sub-scene and marks settings closed.
            if (!correct && (index == 0 || _settingsOpened))
                return;

            _currentSceneIndex = index;
            ParentState.SoundController.PlayButtonClickSound();
            ParentState.SwitchToScene(_currentSceneIndex);

            _settingsOpened = false;
        }

        public void OnBackButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            _settingsOpened = false;
            EndScene();
        }

        #endregion

        #region Other functions

        public void StartScene()
        {
            ParentState.UiAnimationController.MoveObject(_panel, cAnimationTime, 0, cCenterPosition);
            ParentState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationTime, true, _backButton);
        }

        /// <summary>
        /// The parent switches away only after the panel has left the screen.
        /// </summary>
        private void EndScene()
        {
            ParentState.UiAnimationController.MoveObjectOutOfScreen(_panel, cAnimationTime, UiAnimationController.EMoveDirection.Left,
                () => { ParentState.SwitchToMainMenu(); });
            ParentState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationTime, false, _backButton);
        }

        #endregion
    }
}
