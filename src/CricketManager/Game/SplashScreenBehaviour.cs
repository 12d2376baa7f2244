/*
 * Drives the loading screen. It scales the canvas, then starts a coroutine that eases a progress
 * bar toward a target fraction, which the data controller's progress callbacks write into shared
 * fields. Once the bar passes 0.99 it is filled, the fading panel fades, and the state's
 * EndSplashScreen is passed on to the level splash screen.
 */
using System;
using System.Collections;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace CricketManager.Game
{
    public class SplashScreenBehaviour : UnityLevelBehaviour<SplashScreenState,
        AppRoot>
    {
        private const float cFadeTime = 0.3f;
        private const float cAnimationTime = 2.0f;
        private const float cProgressPrecision = 0.99f;
        [SerializeField] private Image _progressBar;
        [SerializeField] private GameObject _camera;
        [SerializeField] private GameObject _fadingPanel;
        private IUiAnimation _uiAnimationController;

        private float _targetLoadingLevel;
        private ProgressBarInfo _progress;

        public override void OnStart()
        {
            base.OnStart();
            AdaptCanvas();
            AppRoot.LogScreen("Loading");
            ParentState.SplashScreen.ShowHintScreen(false);
            ParentState.ShowFadingScreenEffect(true, cAnimationTime);
            // Set before loading starts because Loader fades the panel through this controller
            // once the bar is full.
            _uiAnimationController = GameControllerRoot.InitializeUiAnimationController(gameObject);
            ResetSceneActions();
        }

        private void ResetSceneActions()
        {
            // Loader polls _progress and _targetLoadingLevel every frame, and the callbacks below
            // write them. The completion callback's target of 1.0 is what lets the loop end.
            StartCoroutine(Loader());
            ParentState.UserGameDataController.StartTrackProgress(info =>
            {
                _progress = info;
                _targetLoadingLevel = (float) info.CurrentProgress / (float) info.TotalProgress;
            }, () => { _targetLoadingLevel = 1.0f; });
            ParentState.UserGameDataController.UpdateAllData();
        }

        private IEnumerator Loader()
        {
            // Ends once the fill passes 0.99, since the eased step only approaches the target and
            // would take very long to reach 1.0 exactly. The bar starts empty, so only the
            // completion's target of 1.0 ends it.
            _progressBar.fillAmount = 0f;
            while (_progressBar.fillAmount <= cProgressPrecision)
            {
                if (_progress != null)
                {
                    // Each step is a fraction of the remaining gap, so the bar slows as it nears
                    // the target: with a 0.016 s frame, target 0.5 and fill 0.1 it grows by
                    // 0.0064. The bar stays still until a progress report sets _progress.
                    _progressBar.fillAmount += Mathf.Clamp(Time.deltaTime * (_targetLoadingLevel - _progressBar.fillAmount),
                        float.MinValue, 1.0f);
                }

                yield return null;
            }
            _progressBar.fillAmount = 1.0f;
            ParentState.ShowFadingScreenEffect(false, cAnimationTime);
            // The level splash screen opens only after the panel's 0.3 s fade completes, and it
            // receives EndSplashScreen.
            _uiAnimationController.FadeObject(_fadingPanel, cFadeTime, 1.0f,
                () =>
                {
                    ParentState.SplashScreen.ShowLevelSplashScreen(ParentState.EndSplashScreen, false);
                });
        }
        
        private void AdaptCanvas()
        {
            CanvasScaler panel = gameObject.GetComponentInChildren<CanvasScaler>();
            // The larger of the two ratios wins: a 2160x1080 screen against a 1920x1080 reference
            // gives 1.125 and 1.0, so the factor is 1.125.
            float scaleHeight = (Screen.height / ParentState.ReferenceScreenSize.y);
            float scaleWidth = (Screen.width / ParentState.ReferenceScreenSize.x);
            float scaleFactor = Mathf.Max(scaleHeight, scaleWidth);
            panel.scaleFactor = scaleFactor;
        }
    }
}
