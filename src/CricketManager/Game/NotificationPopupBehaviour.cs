/*
 * Shows a timed notification popup. On start it takes its text from the parent state's message and
 * picks a background sprite from the first additional argument, defaulting to Blue. It then fades
 * the panel in together with a dimming overlay. Once the fade-in completes, a coroutine waits two
 * seconds, fades everything out and closes the popup with a Cancel result. FinishScene fades out
 * and passes the caller's callback to the fade.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using PrineFen.Foundation.Unity;

    public class NotificationPopupBehaviour : CricketPopupLevel
    {
        private const float cAnimationTime = 0.3f;
        private const float cFadeLevel = 0.5f;
        [SerializeField] private GameObject _fadingPanel;
        [SerializeField] private CanvasGroup _popupPanel;
        [SerializeField] private Text _popupText;
        [SerializeField] private Sprite[] _colors;

        public enum EPopupColor
        {
            White,
            Blue,
            Red
        };

        /// <summary>
        /// The single readonly instance is reused on every run of the waiter instead of creating a
        /// new one each time.
        /// </summary>
        private readonly WaitForSeconds _popupTime = new WaitForSeconds(2); // time the message shows

        private IUiAnimation _uiAnimationController;

        public override void OnStart()
        {
            base.OnStart();
            _uiAnimationController = ParentState.ResolveDependency<IUiAnimation>();
            if (!string.IsNullOrEmpty(ParentState.Message))
            {
                _popupText.text = ParentState.Message;
            }
            EPopupColor lColor = EPopupColor.Blue;
            if (ParentState.AdditionalArguments.Length > 0)
            {
                lColor = (EPopupColor)ParentState.AdditionalArguments[0];
            }
            // The enum value is used directly as an index, so _colors needs one sprite per member
            // in declaration order: Red (2) needs at least three sprites.
            _popupPanel.GetComponent<Image>().sprite = _colors[(int)lColor];
            // The waiter only starts once the fade-in callback fires, so the two seconds count
            // from full visibility.
            ShowNotificationWindow(true, () => { StartCoroutine(PopupWaiter()); });
        }

        public void OnCancel()
        {
            ParentState.ClosePopup(ENotificationButtonType.Cancel);
        }

        public override void FinishScene(System.Action callback)
        {
            ShowNotificationWindow(false, callback);
        }

        // the show time for the popup call OnCancel after waiting
        private IEnumerator PopupWaiter()
        {
            yield return _popupTime;
            ShowNotificationWindow(false, OnCancel);
        }

        private void ShowNotificationWindow(bool show, System.Action callback = null)
        {
            // Only the panel fade carries the callback. The overlay fades over the same 0.3 s to
            // half opacity when showing and to zero when hiding.
            _uiAnimationController.FadeUiElement(_popupPanel, cAnimationTime, show ? 1 : 0, callback);
            _uiAnimationController.FadeObject(_fadingPanel, cAnimationTime, show ? cFadeLevel : 0, null);
        }
    }
}
