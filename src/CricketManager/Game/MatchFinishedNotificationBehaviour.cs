/*
 * Match-finished notice that loads a share image, then offers to close or to open the match
 * statistics. OnStart reads the match id and requests the texture, and the window appears only
 * once OnTextureLoaded has set the image. Show results hides the window and shows the level splash
 * screen. Once the scene is hidden, it requests the match statistics and switches to the
 * statistics state on success, or to the game menu on error.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class MatchFinishedNotificationBehaviour : CricketPopupLevel
    {
        private const string cMainShareFolderPath = "texture/sharing/main";
        private const string cPassToPlayOffAssetPath = "PassToPlayOff";
        private const float cFadeAmount = 0.7f;
        private const float cAnimationTime = 0.3f;

        [SerializeField]
        private GameObject _fadingPanel;
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private GameObject _glowEffect;
        [SerializeField]
        private Image _playerImage;

        private int _matchId;

        private IResourcesManager _resourcesManager;
        private IUserGameData _userGameData;

        #region Buttons Click Handlers

        public void OnCloseClick()
        {
            ShowWindow(false, () => ParentState.ClosePopup(ENotificationButtonType.Cancel));
        }

        public void OnShowResultsClick()
        {
            ShowWindow(false, () =>
            {
                ISplashScreen splashScreen = ResolveDependency<ISplashScreen>();
                splashScreen.ShowLevelSplashScreen(OnCurrentSceneHidden, false);
            });
        }

        #endregion

        public override void FinishScene(Action callback)
        {
            // No hide animation runs here; the glow rotation is stopped and the callback is
            // invoked at once.
            ParentState.AnimationController.StopRotation();

            if (callback != null)
            {
                callback();
            }
        }        

        public override void OnStart()
        {
            base.OnStart();      
            // The first extra argument must be a boxed int; a missing argument or another type
            // throws.
            _matchId = (int) ParentState.AdditionalArguments[0];

            _resourcesManager = ResolveDependency<IResourcesManager>();
            _userGameData = ResolveDependency<IUserGameData>();

            _resourcesManager.GetAsset<Texture2D>(cMainShareFolderPath, cPassToPlayOffAssetPath, OnTextureLoaded);
        }

        private void OnTextureLoaded(Texture2D texture2D)
        {
            Sprite sprite = _userGameData.CreateSpriteFromTexture(texture2D);
            _playerImage.sprite = sprite;

            ShowWindow(true);
        }

        private void ShowWindow(bool show, Action callback = null)
        {
            float alpha = show ? cFadeAmount : 0.0f;

            ParentState.AnimationController.FadeObject(_fadingPanel, cAnimationTime, alpha);
            // The callback rides on the scale animation, so closing and showing results both wait
            // for the panel to finish scaling out.
            ParentState.AnimationController.ScaleObject(_panel, cAnimationTime, show, true, callback);

            if (show)
            {
                // Rotation starts only when showing; FinishScene stops it.
                ParentState.AnimationController.StartRotation(_glowEffect, Vector3.forward, 0.02f);
            }
        }

        private void OnCurrentSceneHidden()
        {
            ParentState.UserGameDataController.Statistics.GetMatchStatistics(_matchId, SwitchToStatistics, OnStatisticsError);
        }

        private void SwitchToStatistics(MatchStatisticsData data)
        {
            ParentState.StateSwitcher.SetState<GameStatisticsRootState>(data, typeof(GameMenuState));
        }

        private void OnStatisticsError(RequestErrorData data)
        {
            ParentState.StateSwitcher.SetState<GameMenuState>();
        }
    }
}
