/*
 * Match-invitation notice. It slides a panel up from below the screen over a dimmed background,
 * fills in the team name and rival logo from the parent state, and closes with Ok or Cancel.
 * FinishScene slides the panel back down before calling back.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class NewInviteBehaviour : CricketPopupLevel 
    {
        private const float cAnimationTime = 0.3f;
        private const float cFadeLevel = 0.5f;
        private const float cCenterPosition = 0.5f;
        private const float cOffscreenPositionY = -0.5f;

        [SerializeField]
        private GameObject _fadingPanel;
        [SerializeField]
        private GameObject _invitationPanel;
        [SerializeField]
        private Text _invitationTeamName;
        [SerializeField]
        private Image _teamLogoImage;

        private IUiAnimation _uiAnimationController;
        private MessageBoxData _messageBoxData;

        #region Scene Callbacks

        public override void OnStart()
        {
            base.OnStart();

            _uiAnimationController = ParentState.ResolveDependency<IUiAnimation>();

            if (!String.IsNullOrEmpty(ParentState.Message))
            {
                _invitationTeamName.text = ParentState.Message;
            }

            foreach (object arg in ParentState.AdditionalArguments)
            {
                // Each argument is tried as MessageBoxData, and the first match sets the logo and
                // ends the loop. With no match the field ends null and the logo keeps its scene
                // setup.
                _messageBoxData = arg as MessageBoxData;
                if (_messageBoxData != null)
                {
                    _teamLogoImage.enabled = true;
                    _teamLogoImage.sprite = _messageBoxData.RivalTeamSprite;
                    break;
                }
            }            

            // Starts the panel off-screen at vertical -0.5 so the show animation slides it in to
            // 0.
            _uiAnimationController.SetObjectViewportPos(_invitationPanel, cCenterPosition, cOffscreenPositionY);
            ShowInvitationWindow(true);
        }      

        public void OnOk()
        {
            ParentState.ClosePopup(ENotificationButtonType.Ok);
        }

        public void OnCancel()
        {
            ParentState.ClosePopup(ENotificationButtonType.Cancel);
        }

        public override void FinishScene(Action callback)
        {
            ShowInvitationWindow(false, callback);
        }

        #endregion

        private void ShowInvitationWindow(bool show, Action callback = null)
        {
            float alpha = show ? cFadeLevel : 0f;

            // The callback is tied to the move; the fade runs alongside without one.
            _uiAnimationController.MoveObject(_invitationPanel, cAnimationTime, cCenterPosition, show ? 0f : cOffscreenPositionY, callback);
            _uiAnimationController.FadeObject(_fadingPanel, cAnimationTime, alpha);
        }        
    }
}
