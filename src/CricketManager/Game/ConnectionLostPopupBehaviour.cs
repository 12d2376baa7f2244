/*
 * Shows a blocking "No connection" notice over a dimmed background, checks the network, and closes
 * itself once the link is back. OnStart paints the red lost state, fades in the status and dimming
 * panels, and runs OnRetry. OnRetry collapses the retry panel and, after that animation, starts
 * the connection check coroutine. OnConnectionChecked then either cross-fades to the blue restored
 * state and closes with Cancel after a pause, or scales the retry panel back in.
 */
using Cricket.Messaging;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using PrineFen.Foundation.Unity;
using PrineFen.Foundation;

namespace CricketManager.Game
{
    public class ConnectionLostPopupBehaviour : CricketPopupLevel
    {
        public enum EPopupColor
        {
            White,
            Blue,
            Red
        }

        private const float cAnimationTime = 0.3f;
        private const float cFadeLevel = 0.5f;

        private const string cConnectionLost = "No connection";
        private const string cConnectionRestored = "Connection restored";

        /// <summary>
        /// A single cached wait, reused by every HidePopup run, sets the two-second pause between
        /// showing "Connection restored" and closing.
        /// </summary>
        private readonly WaitForSeconds _popupTime = new WaitForSeconds(2.0f);

        [SerializeField]
        private GameObject _fadingPanel;
        [SerializeField]
        private CanvasGroup _popupPanel;
        [SerializeField]
        private GameObject _retryPanel;
        [SerializeField]
        private Text _popupText;
        /// <summary>
        /// Indexed by EPopupColor, so it needs at least three sprites in White, Blue, Red order;
        /// only Blue and Red are read here.
        /// </summary>
        [SerializeField]
        private Sprite[] _colors;

        private IUiAnimation _uiAnimationController;
        private IWebSocketRequests _websocketController;

        private bool _reconnected;
        /// <summary>
        /// When true, a passing internet check alone counts as reconnected.
        /// </summary>
        private bool _ignoreWebsocketController;

        #region Scene Callbacks

        public override void OnStart()
        {
            base.OnStart();

            _uiAnimationController = ParentState.ResolveDependency<IUiAnimation>();
            _websocketController = ResolveDependency<IWebSocketRequests>();

            if (ParentState.AdditionalArguments.Length > 0)
            {
                // The first extra argument, if present, must be a boxed bool or the cast throws.
                _ignoreWebsocketController = (bool)ParentState.AdditionalArguments[0];
            }

            SetStatus(false);
            ShowStatusNotification(true);
            ShowFadingPanel(true);
            OnRetry();

            // HACK: Changing position of popup container.
            transform.parent.parent.localPosition = Vector3.zero;
        }

        public void OnRetry()
        {
            ShowRetryPanel(false, () => { StartCoroutine(ConnectionChecker.CheckInternetConnection(this, OnConnectionChecked)); });
        }

        public override void FinishScene(Action callback)
        {
            if (_reconnected)
            {
                HideSceneObjects(callback);
            }
            else
            {
                // The status is switched to the blue restored look before all panels are hidden,
                // so closing always ends on "Connection restored".
                ChangeStateToReconnected(() => { HideSceneObjects(callback); });
            }
        }

        #endregion

        private void HideSceneObjects(Action callback)
        {
            ShowRetryPanel(false);
            ShowStatusNotification(false);
            ShowFadingPanel(false, callback);
        }

        private void ChangeStateToReconnected(Action callback)
        {
            // The text and sprite are swapped while the status is faded out, and the callback runs
            // only after it has faded back in.
            ShowStatusNotification(false, () =>
            {
                SetStatus(true);
                ShowStatusNotification(true, callback);
            });
        }

        private void SetStatus(bool connectionAvailable)
        {
            var color = connectionAvailable ? EPopupColor.Blue : EPopupColor.Red;
            _popupPanel.GetComponent<Image>().sprite = _colors[(int)color];
            _popupText.text = connectionAvailable ? cConnectionRestored : cConnectionLost;
        }

        private void OnConnectionChecked(bool connectionAvailable)
        {
            // Internet up but websocket down, with the ignore flag false, still leaves this false
            // and brings back the retry panel.
            _reconnected = connectionAvailable &&
                           (_ignoreWebsocketController || _websocketController.IsConnected);

            if (_reconnected)
            {
                ChangeStateToReconnected(() => { StartCoroutine(HidePopup()); });
            }
            else
            {
                ShowRetryPanel(true);
            }
        }

        private IEnumerator HidePopup()
        {
            yield return _popupTime;
            ParentState.ClosePopup(ENotificationButtonType.Cancel);
        }

        private void ShowRetryPanel(bool show, Action callback = null)
        {
            _uiAnimationController.ScaleObject(_retryPanel, cAnimationTime, show, false, callback);
        }

        private void ShowStatusNotification(bool show, Action callback = null)
        {
            _uiAnimationController.FadeUiElement(_popupPanel, cAnimationTime, show ? 1.0f : 0.0f, callback);
        }

        private void ShowFadingPanel(bool show, Action callback = null)
        {
            _uiAnimationController.FadeObject(_fadingPanel, cAnimationTime, show ? cFadeLevel : 0.0f, callback);
        }
    }
}
