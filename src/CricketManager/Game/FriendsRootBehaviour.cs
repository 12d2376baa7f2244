/*
 * Root behaviour of the friends level. It sizes two canvases to the screen, registers a scene
 * substate with its players fade action, and loads player artwork from an asset bundle. It also
 * handles the back, settings and scene toggle buttons. The back and settings buttons scale in when
 * the scene starts and scale out before the switch to the main menu.
 */
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class FriendsRootBehaviour : UnityLevelBehaviour<FriendsRootState, AppRoot>
    {
        private const float cAnimationTime = 0.4f;
        private const string cCharactersMainBundleName = "texture/players/main";

        [SerializeField]
        private CanvasScaler _canvasScaler;
        [SerializeField]
        private CanvasScaler _backgroundCanvasScaler;
        [SerializeField]
        private GameObject _backButton;
        [SerializeField]
        private GameObject _settingsButton;
        [SerializeField]
        private CanvasGroup _players;
        [SerializeField]
        private Image[] _playerImage;

        private int _currentSceneIndex = 0;

        private Camera _camera;
        private bool _settingsOpened;

        public override string[] Scenes
        {
            get
            {
                return ParentState.StateUiScenes;
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            // The foreground canvas takes the smaller scale so it fits inside the screen, and the
            // background takes the larger so it covers it. For example, a 1280×720 reference on a
            // 2400×1080 screen gives width 1.875 and height 1.5, so the canvases get 1.5 and
            // 1.875.
            float scaleHeight = Screen.height / ParentState.ReferenceScreenSize.y;
            float scaleWidth = Screen.width / ParentState.ReferenceScreenSize.x;
            _canvasScaler.scaleFactor = Mathf.Min(scaleHeight, scaleWidth);
            _backgroundCanvasScaler.scaleFactor = Mathf.Max(scaleHeight, scaleWidth);
            _camera = GetComponentInChildren<Camera>();
            ParentState.AddSceneSubstate(ShowPlayers);
            ParentState.OnSceneStarted(StartScene);
            ParentState.LevelOverlayCamera = _camera;
            LoadPlayerSprites();
        }

        public void OnAddButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
        }

        public void OnSettingsButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            // The state receives the flag as it was before the click, and then the flag is
            // flipped.
            ParentState.ProcessSettingsClick(_settingsOpened);
            _settingsOpened = !_settingsOpened;
        }

        public void OnToggleClicked(bool correct, int index)
        {
            // Switches only when the toggle reports correct, when the index is 0, or while
            // settings are open. Switching clears the settings flag.
            if (correct || index == 0 || _settingsOpened)
            {
                _currentSceneIndex = index;
                ParentState.SoundController.PlayButtonClickSound();
                ParentState.SwitchToScene(_currentSceneIndex);
                _settingsOpened = false;
            }
        }

        public void OnBackButtonClicked()
        {
            // Back first closes an open settings panel, and only a later press ends the scene.
            if (_settingsOpened)
            {
                ParentState.ProcessSettingsClick(_settingsOpened);
                _settingsOpened = false;
            }
            else
            {
                ParentState.SoundController.PlayButtonClickSound();
                EndScene();
            }
        }

        public void StartScene()
        {
            ParentState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationTime, true, true, null, _backButton, _settingsButton);
        }

        private void EndScene()
        {
            ParentState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationTime, false, true, () =>
            {
                ParentState.SwitchToMainMenu();
            }, _backButton, _settingsButton);
        }

        private void ShowPlayers(bool show)
        {
            float alpha = show ? 1 : 0;
            ParentState.UiAnimationController.FadeUiElement(_players, cAnimationTime, alpha);
        }

        private void LoadPlayerSprites()
        {
            foreach (Image image in _playerImage)
            {
                // A per-iteration copy, so each load callback sets the image it was started for.
                // The image's name is the asset key in the bundle.
                Image tempImage = image;
                ParentState.ResourcesManager.GetAsset<Texture2D>(cCharactersMainBundleName, image.name, (texture) => OnPlayerTextureLoaded(texture, tempImage));
            }
        }

        private void OnPlayerTextureLoaded(Texture2D texture, Image playerImage)
        {
            playerImage.sprite = ParentState.UserGameDataController.CreateSpriteFromTexture(texture);
            // Each image stays disabled until its sprite arrives.
            playerImage.enabled = true;
        }
    }
}
