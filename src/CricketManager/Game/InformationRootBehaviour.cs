/*
 * Root behaviour of the friend team information screen. On start it scales the UI and background
 * canvases to the screen, hands StartScene to the parent state and registers its camera as the
 * overlay camera. Toggle clicks switch the parent to a sub-scene by index and log a screen event.
 * The back button slides the panel out and returns to the main menu.
 */
using PrineFen.Foundation.Unity;
using UnityEngine.UI;
using UnityEngine;

namespace CricketManager.Game
{
    // game objects, monobehaviour for Information root state
    public class InformationRootBehaviour : UnityLevelBehaviour<InformationRootState, AppRoot>
    {
        private const float cAnimationTime = 0.4f;
        private const float cCenterPosition = 0.5f;

        [SerializeField] private CanvasScaler _canvasScaler;
        [SerializeField] private CanvasScaler _backgroundCanvasScaler;
        [SerializeField] private GameObject _backButton;
        [SerializeField] private GameObject _panel;
        [SerializeField] private GameObject _backgroundImage;
        private Camera _camera;

        /// <summary>
        /// Indexed by toggle index; StartScene logs entry 0.
        /// </summary>
        private readonly string[] cScreenEventNames =
        {
            "Friend_team_profile",
            "Friend_team_team",
            "Friend_team_stadium",
            "Friend_team_achievemens",
            "Friend_team_trophies"
        };

        /// <summary>
        /// Starts at -1 so the first toggle click is never ignored, whatever its index.
        /// </summary>
        private int _currentSceneIndex = -1;

        public override void OnStart()
        {
            base.OnStart();

            // Resize canvas

            float currentAspectRatioVertical = Screen.height / ParentState.ReferenceScreenSize.y;
            // The UI uses the smaller ratio so the whole reference layout fits, and the background
            // uses the larger so it covers the screen. For example, a 1920×1080 reference on a
            // 2560×1080 screen gives ratios 1 and about 1.33, so the UI scales by 1 and the
            // background by 1.33.
            float currentAspectRatioHorizontal = Screen.width / ParentState.ReferenceScreenSize.x;
            _canvasScaler.scaleFactor = Mathf.Min(currentAspectRatioVertical, currentAspectRatioHorizontal);
            _backgroundCanvasScaler.scaleFactor = Mathf.Max(currentAspectRatioVertical, currentAspectRatioHorizontal);
            _camera = GetComponentInChildren<Camera>();

            ParentState.OnSceneStarted(StartScene);
            ParentState.LevelOverlayCamera = _camera;
        }

        public void OnToggleClicked(int index)
        {
            // Clicking the current tab again does nothing, not even the click sound.
            if (index == _currentSceneIndex)
            {
                return;
            }

            // Index 0 is skipped because StartScene logs it; an index outside the array skips
            // logging but still switches scene.
            if (index > 0 && index < cScreenEventNames.Length)
            {
                AppRoot.LogScreen(cScreenEventNames[index]);
            }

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
            // Slides the panel to the horizontal centre over the animation time.
            ParentState.UiAnimationController.MoveObject(_panel, cAnimationTime, 0.0f, cCenterPosition);
            ParentState.UiAnimationController.ScaleObject(_backButton, cAnimationTime, true); // back button
            AppRoot.LogScreen(cScreenEventNames[0]);
        }

        private void EndScene()
        {
            // The switch to the main menu is requested before the exit animations start.
            ParentState.SwitchToMainMenu();
            ParentState.UiAnimationController.MoveObjectOutOfScreen(_panel, cAnimationTime, UiAnimationController.EMoveDirection.Left);
            ParentState.UiAnimationController.ScaleObject(_backButton, cAnimationTime, false); // back button
        }

        public override string[] Scenes
        {
            get { return ParentState.StateUiScenes; }
        }

        public GameObject BackgroundImage
        {
            get { return _backgroundImage; }
        }
    }
}
