/*
 * Drives the team screen's UI. It sizes the canvases to the screen, hands the tab buttons and a
 * scene-start callback to the parent state, turns tab clicks into scene switches, and animates the
 * panel and back button in and out. AddSubstates is called ahead of OnSceneStarted because the
 * start callback switches scenes through the substate table that AddSubstates builds.
 */
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;


namespace CricketManager.Game
{
    public class TeamRootBehaviour : UnityLevelBehaviour<TeamRootState, AppRoot>
    {
        private const float cAnimationTime = 0.4f;

        private const float cCenterPosition = 0.5f;

        [SerializeField]
        private CanvasScaler _canvasScaler;
        [SerializeField]
        private CanvasScaler _backgroundCanvasScaler;
        [SerializeField]
        private GameObject _backButton;
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private GameObject _teamButton;
        [SerializeField]
        private GameObject _teamStrategy;
        [SerializeField]
        private ToggleTab _toggleTab;

        private Camera _camera;
        private int _currentSceneIndex = -1;

        public TeamRootBehaviour()
        {
        }

        public override void OnStart()
        {
            base.OnStart();

            _toggleTab.SubscribeOnToggleClick(OnToggleClicked);

            // The UI takes the smaller of the two ratios so it stays fully on screen, while the
            // background takes the larger so it covers the screen. For a 1280x1080 screen against
            // a 1920x1080 reference, the UI scales by 0.67 and the background by 1.
            float scale =
                Mathf.Min
                    (Screen.height / ParentState.ReferenceScreenSize.y, Screen.width / ParentState.ReferenceScreenSize.x);

            _canvasScaler.scaleFactor = scale;
            _backgroundCanvasScaler.scaleFactor = Mathf.Max
                    (Screen.height / ParentState.ReferenceScreenSize.y, Screen.width / ParentState.ReferenceScreenSize.x);

            _camera = GetComponentInChildren<Camera>();
			
			
            ParentState.AddSubstates(_teamButton, _teamStrategy);
            ParentState.OnSceneStarted(StartScene);
            ParentState.LevelOverlayCamera = _camera;
			
            // ParentState resets PlayerId to -1 unless it was pushed with a true flag. In that
            // case index 1, which is the players scene in StateUiScenes, is preselected.
            if (ParentState.PlayerId != -1)
                _toggleTab.SetToggleIndex(1);
        }

        /// <summary>
        /// Clicks on the tab already shown, or clicks with isCorrect false, are ignored, so a scene
        /// is not switched onto itself.
        /// </summary>
        public void OnToggleClicked(bool isCorrect, int index)
        {
            if (_currentSceneIndex == index || isCorrect == false)
                return;

            _currentSceneIndex = index;

            ParentState.SoundController.PlayButtonClickSound();
            ParentState.SwitchToScene(_currentSceneIndex);
        }

        public void OnBackButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();

            EndScene();
        }

        public void StartScene()
        {
            ParentState.AnimationController.MoveObject
                    (_panel, cAnimationTime, 0.0f, cCenterPosition, null);

            ParentState.AnimationController.ScaleObject(_backButton, cAnimationTime, true, false, null);
        }

        private void EndScene()
        {
            ParentState.SwitchToMainMenu(_panel, _backButton);
        }

        public override string[] Scenes
        {
            get
            {
                return ParentState.StateUiScenes;
            }
        }
    }
}
