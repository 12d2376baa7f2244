/*
 * Confirm-exit dialog: on start it scales the main panel in over a half-dimmed background. The
 * buttons report Ok or Cancel to the parent state with a click sound, and FinishScene plays the
 * reverse animation before calling back.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class ExitPopupBehaviour : CricketPopupLevel
    {
        private const float cAnimationTime = 0.3f;
        private const float cFadeLevel = 0.5f;

        [SerializeField]
        private GameObject _fadingPanel;
        [SerializeField]
        private GameObject _mainPanel;

        private IUiAnimation _uiAnimationController;

        #region Scene Callbacks

        public override void OnStart()
        {
            base.OnStart();

            _uiAnimationController = ParentState.ResolveDependency<IUiAnimation>();
            ShowPopup(true);
        }

        public void OnOk()
        {
            ParentState.SoundController.PlayButtonClickSound();
            ParentState.ClosePopup(ENotificationButtonType.Ok);
        }

        public void OnCancel()
        {
            ParentState.SoundController.PlayButtonClickSound();
            ParentState.ClosePopup(ENotificationButtonType.Cancel);
        }

        public override void FinishScene(Action callback)
        {
            ShowPopup(false, callback);
        }

        #endregion

        private void ShowPopup(bool show, Action callback = null)
        {
            // Only the scale animation carries the callback; the background fade runs alongside it
            // over the same 0.3 s.
            _uiAnimationController.ScaleObject(_mainPanel, cAnimationTime, show, true, callback);
            _uiAnimationController.FadeObject(_fadingPanel, cAnimationTime, show ? cFadeLevel : 0f);
        }
    }
}
