/*
 * Shows the buy-side choice between auction and agents: on start the two buttons scale in, and
 * after a click, or when the root finishes the scene, they scale out before the chosen callback
 * runs. The parent TransfersBuySelectorState, cached when the scene is enabled, supplies sound,
 * popups, splash screen and switchers, so OnSceneEnabled must run before any start or click. While
 * the transfer tutorial is unplayed, the tutorial popup opens once the buttons finish appearing.
 */
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class TransfersBuySelectorBehaviour : CricketSceneBehaviour
    {
        private const float cAnimationTime = 0.1f;

        [SerializeField]
        private GameObject _auctionButton;
        [SerializeField]
        private GameObject _agentsButton;

        private TransfersBuySelectorState _parentSubState;

        public override void FinishScene(System.Action callback)
        {
            base.FinishScene(callback);
            // Hiding the buttons holds the callback until the scale-out animation ends, so the
            // root's scene switch happens only after the buttons have vanished.
            EndScene(callback);
        }

        public void OnAuctionButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // The state's click handler is passed as the animation callback, so the scene switch
            // starts only after the buttons have scaled out.
            EndScene(_parentSubState.ProcessAuctionButtonClick);
        }

        public void OnAgentsButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            EndScene(_parentSubState.ProcessAgentsButtonClick);
        }

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();
            _parentSubState = GetParentState<TransfersBuySelectorState>();
        }

        protected override void ProcessSceneStart(System.Action callback)
        {
            base.ProcessSceneStart(callback);
            ShowSelectionButtons(true, () =>
                {
                    // The popup gets the tutorial id, 0, and the auction, agents and sell buttons;
                    // when it closes, the level splash is shown and TransfersRootState is then set
                    // again on the parent switcher.
                    if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Transfer].IsTutorialPlayed)
                    {
                        object[] parameters =
                            {
                                ETutorialState.Transfer,
                                0,
                                _auctionButton,
                                _agentsButton,
                                _parentSubState.SellButton
                            };
                        _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, delegate
                            {
                                _parentSubState.SplashScreen.ShowLevelSplashScreen(delegate
                                    {
                                        _parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<TransfersRootState>();
                                    }, false);
                            }, string.Empty, string.Empty, parameters);
                    }
                });

            AppRoot.LogScreen("Transfer_main");
        }

        private void ShowSelectionButtons(bool show, System.Action callback = null)
        {
            _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, cAnimationTime, show, callback, _auctionButton, _agentsButton);
        }

        private void EndScene(System.Action callback = null)
        {
            ShowSelectionButtons(false, callback);
        }
    }
}
