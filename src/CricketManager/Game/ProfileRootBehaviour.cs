/*
 * Level behaviour for the profile root scene. On start it scales the foreground and background
 * canvases, connects the tab toggle to sub-scene switching, and can preselect the achievements
 * tab. It also registers StartScene to run once the parent state has loaded every sub-scene.
 * Pressing back asks the state to return to the main menu while the panel slides out and the back
 * button shrinks.
 */
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class ProfileRootBehaviour : UnityLevelBehaviour<ProfileRootState, AppRoot>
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
        private ToggleTab _tab;

        private Camera _camera;
        private int _currentSceneIndex = -1;

        public override void OnStart()
        {
            base.OnStart();

            float scaleFactor1 = Screen.height / ParentState.ReferenceScreenSize.y;
            float scaleFactor2 = Screen.width / ParentState.ReferenceScreenSize.x;
            // The foreground uses the smaller ratio so it fits inside the screen. The background
            // uses the larger ratio so it covers the whole screen.
            _canvasScaler.scaleFactor = Mathf.Min(scaleFactor1, scaleFactor2);
            _backgroundCanvasScaler.scaleFactor = Mathf.Max(scaleFactor1, scaleFactor2);
            _camera = GetComponentInChildren<Camera>();

            _tab.SubscribeOnToggleClick(OnToggleClicked);
            // Tab index 1 matches the achievements entry in the state's scene list, which is
            // ordered user, achievements, trophies.
            if (ParentState.StartWithAchievements)
            {
                _tab.SetToggleIndex(1);
                _currentSceneIndex = 1;
            }

            // StartScene runs only after the state has found every sub-scene and hidden its splash
            // screen.
            ParentState.OnSceneStarted(StartScene);

            ParentState.LevelOverlayCamera = _camera;
        }
        
        public void OnToggleClicked(bool isCorrect, int index)
        {
            // Clicks that report false are ignored and leave the current scene in place.
            if (isCorrect)
            {
                _currentSceneIndex = index;
                ParentState.SoundController.PlayButtonClickSound();
                ParentState.SwitchToScene(_currentSceneIndex);
            }
        }

        public void OnBackButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            EndScene();
        }

        public void StartScene()
        {
            ParentState.UiAnimationController.MoveObject(_panel, cAnimationTime, 0.0f, cCenterPosition);
            ParentState.UiAnimationController.ScaleObject(_backButton, cAnimationTime, true);
        }

        private void EndScene()
        {
            // The state first finishes the active sub-scene and then changes state. The panel and
            // button animations below start alongside it.
            ParentState.SwitchToMainMenu();
            ParentState.UiAnimationController.MoveObjectOutOfScreen(_panel, cAnimationTime, UiAnimationController.EMoveDirection.Down);
            ParentState.UiAnimationController.ScaleObject(_backButton, cAnimationTime, false);
        }

        #region Properties

        public override string[] Scenes
        {
            get { return ParentState.StateUIScenes; }
        }

        #endregion
    }
}
