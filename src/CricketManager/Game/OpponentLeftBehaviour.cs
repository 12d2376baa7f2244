/*
 * Shows a two-button popup whose wording depends on the first additional argument, which defaults
 * to true. True gives EXIT/PLAY with the user-left message, and false gives CANCEL/OK with the
 * leave-match message. The panel scales in alongside a dimming overlay. The two click handlers
 * close the popup with continue-playing or auto-resolve results. FinishScene scales the panel back
 * out before running the callback.
 */
namespace CricketManager.Game
{
    using UnityEngine;
    using UnityEngine.UI;

    public class OpponentLeftBehaviour : CricketPopupLevel
    {
        private const float cAnimationTime = 0.3f;
        private const float cFadeLevel = 0.5f;
        private const string cAutoResolveText = "EXIT";
        private const string cPlayText = "PLAY";
        private const string cCancelText = "CANCEL";
        private const string cOkText = "OK";

        [SerializeField] private GameObject _fadingPanel;
        [SerializeField] private GameObject _panel;
        [SerializeField] private Text _leftButtonText;
        [SerializeField] private Text _rightButtonText;
        [SerializeField] private GameObject _leaveMatchText;
        [SerializeField] private GameObject _userLeftText;

        private IUiAnimation _uiAnimationController;

        public override void OnStart()
        {
            base.OnStart();
            _uiAnimationController = ParentState.ResolveDependency<IUiAnimation>();
            var lisInvited = true;
            if (ParentState.AdditionalArguments.Length > 0)
            {
                // The cast unboxes the argument, so a first argument that is not a bool throws
                // instead of falling back to the default.
                lisInvited = (bool) ParentState.AdditionalArguments[0];
            }
            _leftButtonText.text = lisInvited ? cAutoResolveText : cCancelText;
            _rightButtonText.text = lisInvited ? cPlayText : cOkText;
            // Exactly one of the two message objects is active, chosen by the same flag as the
            // button labels.
            _userLeftText.SetActive(lisInvited);
            _leaveMatchText.SetActive(!lisInvited);
            ShowInvitationWindow(true);
        }

        public void OnPlayClicked()
        {
            ParentState.ClosePopup(ENotificationButtonType.OnContinuePlaying);
        }

        public void OnAutoClicked()
        {
            ParentState.ClosePopup(ENotificationButtonType.OnAutoResolveClicked);
        }

        public override void FinishScene(System.Action callback)
        {
            ShowInvitationWindow(false, callback);
        }

        private void ShowInvitationWindow(bool show, System.Action callback = null)
        {
            var lEndFade = show ? cFadeLevel : 0;
            // Only the scale animation carries the callback, so FinishScene's callback fires when
            // the panel finishes scaling. The overlay fades in parallel over the same 0.3 s.
            _uiAnimationController.ScaleObject(_panel, cAnimationTime, show, true, callback);
            _uiAnimationController.FadeObject(_fadingPanel, cAnimationTime, lEndFade, null);
        }
    }
}
