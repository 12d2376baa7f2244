/*
 * Drives the transfers frame around the sub-scenes: the sliding panel, money panel, back and
 * settings buttons, the tab toggles, the buy checkmark and a wait panel shown while the auction is
 * closed. OnStart sizes both canvases, wires the tab, money panel and substate callbacks into
 * TransfersRootState, and asks it to call StartScene once the sub-scenes exist. Clicks go to the
 * state, which switches sub-scenes by tab index; EndScene slides everything out and, unless only
 * animating, returns to the main menu. _settingsOpened tracks whether settings is shown, so one
 * button toggles it.
 */
using System;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class TransfersRootBehaviour : UnityLevelBehaviour<TransfersRootState, AppRoot>
    {
        private const float cAnimationTime = 0.4f;
        private const float cCenterPosition = 0.5f;
        private const float cFadeAmount = 0.5f;
        private const string cAuctionWaitTextFormat = "The auction opens in {0}";
        private const string cHoursFormat = "{0} h";
        private const string cMinutesFormat = "{0} m";

        [SerializeField]
        private CanvasScaler _canvasScaler;
        [SerializeField]
        private CanvasScaler _backgroundCanvasScaler;
        [SerializeField]
        private GameObject _backButton;
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private MoneyPanel _moneyPanel;
        [SerializeField]
        private GameObject _settingsButton;
        [SerializeField]
        private ToggleTab _toggleTab;
        [SerializeField]
        private Image _buyCheckmark;
        [SerializeField]
        private Sprite[] _butCheckmarkSprites;
        [SerializeField]
        private GameObject _waitPanel;
        [SerializeField]
        private GameObject _waitImage;
        [SerializeField]
        private Text _waitText;
        [SerializeField]
        private RawImage _tutorialBackground;

        private Camera _camera;
        private int _currentSceneIndex;
        private bool _settingsOpened;

        /// <summary>
        /// Sizes pair with _butCheckmarkSprites by index, so both arrays need at least two entries
        /// for ChangeSprite(0) and ChangeSprite(1).
        /// </summary>
        private readonly Vector2[] _checkmarkSize =
            {
                new Vector2(224f, 234f),
                new Vector2(185f, 197f)
            };

        public override void OnStart()
        {
            base.OnStart();

            float heightRatio = Screen.height / ParentState.ReferenceScreenSize.y;
            float widthRatio = Screen.width / ParentState.ReferenceScreenSize.x;
            // The UI takes the smaller screen-to-reference ratio so it fits inside the screen, the
            // background the larger so it covers it; a screen twice the reference width at the
            // reference height gives 1 and 2.
            _canvasScaler.scaleFactor = Mathf.Min(heightRatio, widthRatio);
            _backgroundCanvasScaler.scaleFactor = Mathf.Max(heightRatio, widthRatio);
            _tutorialBackground.color = ParentState.StartWithCards ? Color.white : _tutorialBackground.color;
            _camera = GetComponentInChildren<Camera>();
            _toggleTab.SubscribeOnToggleClick(OnToggleClicked);
            _toggleTab.ResetTab();
            _moneyPanel.AssignCurrencyClickProcessor(OnAddButtonClicked);
            // Tab 1 is passed as the sell button, matching "TransfersSell" at index 1 of the
            // state's scene list; the second callback slides the frame out and goes to the main
            // menu whatever bool it gets.
            ParentState.SetSubstates(ChangeSprite, use =>
                {
                    EndScene();
                }, _toggleTab.ToggleGameObjects[1]);
            ParentState.OnSceneStarted(StartScene);
            ParentState.LevelOverlayCamera = _camera;
        }

        public void OnAddButtonClicked(ECurrencyType type)
        {
            ParentState.SoundController.PlayButtonClickSound();
            ParentState.ProcessCurrencyAddClick(type);
        }

        public void OnSettingsButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            // The state gets the flag before it flips: false opens settings, true returns to the
            // scene shown before settings.
            ParentState.ProcessSettingsClick(_settingsOpened);
            _settingsOpened = !_settingsOpened;
            _toggleTab.SetAllTogglesOff();
            ChangeSprite(0);
        }

        public void OnToggleClicked(bool correct, int index)
        {
            // A click switches scenes only if the tab reports it correct, it is the first tab, or
            // settings is open; any other click is ignored and nothing changes.
            if (correct || index == 0 || _settingsOpened)
            {
                ChangeSprite(0);
                _currentSceneIndex = index;
                ParentState.SoundController.PlayButtonClickSound();
                ParentState.SwitchToScene(_currentSceneIndex);
                _settingsOpened = false;
            }
        }

        public void OnBackButtonClicked()
        {
            ParentState.SoundController.PlayButtonClickSound();
            if (ParentState.CurrentScene == "TransfersAgents" ||
                ParentState.CurrentScene == "TransfersAuction")
            {
                // From the auction or agents sub-scene, back returns to tab 0, the buy selector,
                // instead of leaving transfers.
                OnToggleClicked(false, 0);
            }
            else
            {
                _settingsOpened = false;
                EndScene();
            }
        }

        public void StartScene()
        {
            if (ParentState.StartWithCards)
            {
                // The tutorial-cards start leaves the frame hidden.
                return;
            }
            
            // While the starting team is being bought, back, settings, both currency buttons and
            // the tabs are locked, keeping the player in the agents scene the state opens for this
            // case.
            _backButton.GetComponent<Button>().interactable = !ParentState.IsBuyTeam;
            _settingsButton.GetComponent<Button>().interactable = !ParentState.IsBuyTeam;
            _moneyPanel.AddHardCurrencyButton.enabled = !ParentState.IsBuyTeam;
            _moneyPanel.AddSoftCurrencyButton.enabled = !ParentState.IsBuyTeam;
            _toggleTab.LockToggleTab(ParentState.IsBuyTeam);
            ParentState.UiAnimationController.MoveObject(_panel, cAnimationTime, 0f, cCenterPosition, null);
            _moneyPanel.ShowMoneyPanel(true);
            ParentState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationTime, true, _backButton, _settingsButton);

            if (!ParentState.IsAvailable)
            {
                ShowWaitPanel(true);
            }
            else
            {
                _waitPanel.SetActive(false);
            }
        }

        public void EndScene(bool animationOnly = false)
        {
            // With animationOnly the frame hides without a callback, which the root uses to clear
            // the frame while settings is shown.
            Action callback = animationOnly ? (Action)null : () =>
                {
                    ParentState.SwitchToMainMenu();
                };
            ParentState.UiAnimationController.MoveObjectOutOfScreen(
                _panel,
                cAnimationTime,
                UiAnimationController.EMoveDirection.Left,
                callback);
            _moneyPanel.ShowMoneyPanel(false);
            ParentState.UiAnimationController.ScaleObjectGroup(cAnimationTime, cAnimationTime, false, _backButton, _settingsButton);

            if (!ParentState.IsAvailable)
            {
                ShowWaitPanel(false);
            }
        }

        private void ChangeSprite(int index = 1)
        {
            _buyCheckmark.sprite = _butCheckmarkSprites[index];
            _buyCheckmark.rectTransform.sizeDelta = _checkmarkSize[index];
        }

        private void ShowWaitPanel(bool show, System.Action callback = null)
        {
            // The wait panel is activated in both cases, then fades to half alpha when shown or to
            // zero when hidden.
            float endValue = show ? cFadeAmount : 0f;
            _waitPanel.SetActive(true);

            if (show)
            {
                TimeSpan timeToAuction = ParentState.UserGameDataController.Transfers.TimeUntilAuction;
                // Hours are shown when there is at least one, else minutes: 2 h 30 m gives "2 h",
                // 45 m gives "45 m".
                string date = timeToAuction.Hours >= 1
                    ? string.Format(cHoursFormat, timeToAuction.Hours)
                    : string.Format(cMinutesFormat, timeToAuction.Minutes);

                Debug.LogFormat("timeToAuction : {0}", timeToAuction);
                Debug.LogFormat("isAvailable : {0}", ParentState.UserGameDataController.Transfers.AuctionAvailable);
                Debug.LogFormat("DateTime.UtcNow : {0}", System.DateTime.UtcNow);
                Debug.LogFormat("AuctionStartTime : {0}", ParentState.UserGameDataController.Transfers.AuctionStartTime);

                _waitText.text = string.Format(cAuctionWaitTextFormat, date);
            }
            else
            {
                _waitText.text = string.Empty;
            }
            ParentState.UiAnimationController.FadeObject(_waitPanel, cAnimationTime, endValue, null);
            ParentState.UiAnimationController.ScaleObject(_waitImage, cAnimationTime, show, true, callback);
        }

        public override string[] Scenes
        {
            get
            {
                return ParentState.StateUiScenes;
            }
        }

        public RawImage TutorialBackground
        {
            get
            {
                return _tutorialBackground;
            }
        }

        public ToggleTab SceneToggle
        {
            get
            {
                return _toggleTab;
            }
        }
    }
}
