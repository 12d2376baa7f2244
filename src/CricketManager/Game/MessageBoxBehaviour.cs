/*
 * View for message boxes. The state calls Show, which on the next frame fills in the texts and
 * opens the window that fits the popup type. The Ok and Cancel handlers close that same window and
 * then report the pressed button through ParentState.Exit. Wait activates the wait window, and
 * OkCancel1 shows the dialog with the middle Ok button. OkCancel2 either slides in the invitation
 * panel or shows the dialog with right Ok and Cancel buttons. The stored popup and message types
 * tell the handlers which window to close.
 */
using System.Collections;

using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class MessageBoxBehaviour : UnityLevelBehaviour<UnityMessageBoxState, AppRoot>, IUnityMessageBoxView
    {
        private const float cAnimationTime = 0.3f;
        private const float cFadeLevel = 0.5f;
        private const float cCenterPosition = 0.5f;

        /// <summary>
        /// Reference size in pixels for the scale factor computed in OnStart.
        /// </summary>
        private readonly Vector2 _referenceScreenSize = new Vector2(1536, 2048);
        
        [SerializeField]
        private GameObject _fadingPanel;
        [SerializeField]
        private GameObject _dialogWindow;
        [SerializeField]
        private GameObject _waitWindow;
        [SerializeField]
        private Text _title;
        [SerializeField]
        private Text _messageText;
        [SerializeField]
        private Button _okMiddleButton;
        [SerializeField]
        private Button _okRightButton;
        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private GameObject _invitationPanel;
        [SerializeField]
        private Text _invitationTeamName;

        private IUiAnimation _uiAnimationController;

        private PopupTypeId _popupType;
        private MessageTypeId _messageType;
        private ISoundsController _soundsController;
        
        public override void OnStart()
        {
            base.OnStart();

            _uiAnimationController = ParentState.ResolveDependency<IUiAnimation>();
            _soundsController = ParentState.ResolveDependency<ISoundsController>();

            // HACK: Counting canvas scaler factor
            float smallerDimension = Screen.width < Screen.height ? Screen.width : Screen.height;
            float greaterDimension = Screen.width > Screen.height ? Screen.width : Screen.height;

            float scaleFactorWidth = smallerDimension / _referenceScreenSize.x;
            float scaleFactorHeight = greaterDimension / _referenceScreenSize.y;

            // The larger ratio wins: 1080 by 1920 gives 1080/1536 ≈ 0.70 and 1920/2048 = 0.9375,
            // so the factor is 0.9375.
            float scaleFactor = Mathf.Max(scaleFactorWidth, scaleFactorHeight);
            GetComponentInChildren<CanvasScaler>().scaleFactor = scaleFactor;

            // HACK: Changing position of popup container.
            transform.parent.parent.localPosition = Vector3.zero;
        }

        public void Show(string title, string message, PopupTypeId popupType, MessageTypeId messageType)
        {
            // Runs as a coroutine on this behaviour, so Show returns before anything changes on
            // screen.
            StartCoroutine(ProcessShowMessage(title, message, popupType, messageType));
        }

        private IEnumerator ProcessShowMessage(string title, string message, PopupTypeId popupType, MessageTypeId messageType)
        {
            // Waits one frame before touching any UI element.
            yield return null;

            _title.text = title;
            _messageText.text = message;
            // The message goes to both labels, so it doubles as the team name when the invitation
            // panel is used.
            _invitationTeamName.text = message;
            _popupType = popupType;
            _messageType = messageType;

            switch (popupType)
            {
                // Only activates the wait window, with no animation; OnOk and OnCancel do nothing
                // for this type.
                case PopupTypeId.Wait:
                {
                    _waitWindow.SetActive(true);
                    break;
                }
                case PopupTypeId.OkCancel1:
                {
                    _dialogWindow.SetActive(true);
                    _okMiddleButton.gameObject.SetActive(true);                    
                    ShowMessageWindow(true);
                    break;
                }
                case PopupTypeId.OkCancel2:
                {
                    // An invitation message replaces the dialog with the sliding invitation panel.
                    if (messageType == MessageTypeId.Invitation)
                    {
                        _invitationPanel.SetActive(true);
                        ShowInvitationWindow(true);
                    }
                    else
                    {
                        _dialogWindow.SetActive(true);
                        _okRightButton.gameObject.SetActive(true);
                        _cancelButton.gameObject.SetActive(true);
                        ShowMessageWindow(true);
                    }
                    break;
                }
                case PopupTypeId.YesNo:
                {
                    break;
                }
            }
        }        

        public void OnOk()
        {
            _soundsController.PlayButtonClickSound();
            switch (_popupType)
            {
                case PopupTypeId.Wait:
                {
                    break;
                }
                case PopupTypeId.OkCancel1:                
                {
                    // ParentState.Exit runs only after the scale-out animation completes.
                    ShowMessageWindow(false, () => ParentState.Exit(PopupButtonId.Ok));
                    break;
                }
                case PopupTypeId.OkCancel2:
                {
                    // The stored message type is checked the same way as in ProcessShowMessage, so
                    // the window that was opened is the one that gets closed.
                    if (_messageType == MessageTypeId.Invitation)
                    {
                        ShowInvitationWindow(false, () => ParentState.Exit(PopupButtonId.Ok));
                    }
                    else
                    {
                        ShowMessageWindow(false, () => ParentState.Exit(PopupButtonId.Ok));
                    }                    
                    break;
                }
                case PopupTypeId.YesNo:
                {
                    break;
                }
            }
        }

        public void OnCancel()
        {
            _soundsController.PlayButtonClickSound();
            switch (_popupType)
            {
                case PopupTypeId.Wait:
                {
                    break;
                }
                case PopupTypeId.OkCancel1:
                {
                    break;
                }
                case PopupTypeId.OkCancel2:
                {
                    if (_messageType == MessageTypeId.Invitation)
                    {
                        ShowInvitationWindow(false, () => ParentState.Exit(PopupButtonId.Cancel));
                    }
                    else
                    {
                        ShowMessageWindow(false, () => ParentState.Exit(PopupButtonId.Cancel));
                    }                    
                    break;
                }
                case PopupTypeId.YesNo:
                {
                    break;
                }
            }
        }

        private void ShowMessageWindow(bool show, System.Action callback = null)
        {
            float alpha = show ? cFadeLevel : 0f;

            // Completion is defined by the dialog scaling out; the fade runs alongside it without
            // a callback.
            _uiAnimationController.ScaleObject(_dialogWindow, cAnimationTime, show, true, callback);
            _uiAnimationController.FadeObject(_fadingPanel, cAnimationTime, alpha);
        }

        private void ShowInvitationWindow(bool show, System.Action callback = null)
        {
            float alpha = show ? cFadeLevel : 0f;

            if (show)
            {
                // Moves the panel to the horizontal center at vertical 0, with no callback; only
                // hiding reports completion.
                _uiAnimationController.MoveObject(_invitationPanel, cAnimationTime, cCenterPosition, 0.0f);
            }
            else
            {
                // Hiding slides the panel off the bottom and runs the callback when the move ends.
                _uiAnimationController.MoveObjectOutOfScreen(_invitationPanel, cAnimationTime, UiAnimationController.EMoveDirection.Bottom, callback);
            }
            
            _uiAnimationController.FadeObject(_fadingPanel, cAnimationTime, alpha);
        }
    }
}
