/*
 * Runs the between-overs settings screen, where the user reorders the batting line-up, picks the
 * next bowler or picks a fielding strategy. The parent state's SettingIndex chooses which of the
 * three. OnSceneEnabled binds the parent state and the scrolling controller. ResetSceneState then
 * loads the data for the chosen setting, ResetScene lays out the pooled rows, and StartScene
 * animates everything in. A tap goes through OnClick into the scrolling controller, which calls
 * back OnUiElementClicked and OnSetUiElementText; _currentClickEvent carries which control inside
 * the row was pressed between those calls. Saving sends the choice through the game controller,
 * and ProcessSuccess hands control back to the parent state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using static CricketManager.Game.ServerApiData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class OverStrategyBehaviour : CricketSceneBehaviour
    {
        /// <summary>
        /// Selects what the side panel shows when a row is tapped; OnClick sets it from the current
        /// filter index before the tap is forwarded.
        /// </summary>
        private enum ESidePanelContentType
        {
            FieldStrategy,
            BowlerInfo,
            BatsmanInfo
        }

        /// <summary>
        /// Records which control inside a row started a tap; set before OnClick runs, read in
        /// OnUiElementClicked, then reset to None there.
        /// </summary>
        private enum EStrategyClickEvent
        {
            None,
            ArrowUp,
            ArrowDown,
            ToggleBowlers,
            ToggleTactics
        }

        private const float cCenterPosition = 0.5f;
        private const float cAnimationDelay = 0.05f;
        private const float cAnimationTime = 0.1f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;

        // element overlap
        private const float cUiOverlapModifier = 1.1f;
        /// <summary>
        /// Alpha the shadow image fades to when shown; hiding fades it to zero.
        /// </summary>
        private const float cShadowCoefficient = 0.4f;
        /// <summary>
        /// Width applied to every row text rect for the batting and bowling lists; the long width
        /// below is used only for the tactics list.
        /// </summary>
        private const float cUiElementTextLengthShort = 374;
        private const float cUiElementTextLengthLong = 530;
        /// <summary>
        /// Horizontal position the right panel slides to when hidden, with 0.5 being centred.
        /// </summary>
        private const float cOutOfScreenPosition = 1.5f;
        /// <summary>
        /// Gap added above the right panel's top edge to get the first row's position in
        /// ResetScene.
        /// </summary>
        private const float cElementOffset = 0.0514f;
        /// <summary>
        /// SaveBowlers sends a bowler change only while the next over number is at most this value.
        /// </summary>
        private const int cOverCount = 20;
        /// <summary>
        /// Batting orders are read and written as exactly this many entries, so both the player
        /// list and the server order must hold at least 11.
        /// </summary>
        private const int cMaxPlayerLimit = 11;
        /// <summary>
        /// These three indexes match SettingIndex and _currentFilterIndex, and SetPanelState casts
        /// the filter index straight to EStrategyPanelState, so their order matters.
        /// </summary>
        private const int cBattingIndex = 0;
        private const int cBowlingIndex = 1;
        private const int cTacticsIndex = 2;

        /// <summary>
        /// EnableInputLock places the fading panel at childCount minus 2, which is the
        /// second-to-last sibling, leaving the last child drawn above it.
        /// </summary>
        private const int cFadingPositionOrderModifier = -2;

        private IUiScrolling _uiScrollingController;

        // behaviour elements
        [SerializeField]
        private Canvas _canvas;

        [SerializeField]
        private CanvasScaler _canvasScaler;

        [SerializeField]
        private GameObject _fadingPanel;

        [SerializeField]
        private GameObject _shadowImage;

        [SerializeField]
        private UiElemContainerStrategy[] _elemButtons;

        [SerializeField]
        private GameObject _rightPanel;

        // local ui elements
        [SerializeField]
        private GameObject _tempContentPanel;

        [SerializeField]
        private GameObject _nextButton;

        [SerializeField]
        private Text[] _uiElementTexts;

        [SerializeField]
        private SceneStrategyPanel _strategyPanel;

        [Header("Scene elements")]
        [SerializeField]
        private Text _timerText;

        [SerializeField]
        private GameObject _timerBg;

        [SerializeField]
        private GameObject _settingsButton;

        [Header("Bottom summary panel")]
        [SerializeField]
        private GameObject _bottomSummaryPanel;

        [SerializeField]
        private Text _botFirstTeamName;

        [SerializeField]
        private Text _botSecondTeamName;

        [SerializeField]
        private Text _botFirstTeamScore;

        [SerializeField]
        private Text _botSecondTeamScore;

        [Header("Top summary panel")]
        [SerializeField]
        private GameObject _topSummaryPanel;

        [SerializeField]
        private Text _topTeamName;

        [SerializeField]
        private Text _topTeamScore;

        [SerializeField]
        private Text _topTeamOvers;

        [Header("User status panel")]
        [SerializeField]
        private GameObject _statusPanel;

        [SerializeField]
        private GameObject _opponentLeftPanel;

        [SerializeField]
        private GameObject _statusPanelInfo;

        [SerializeField]
        private Text _teamOne;

        [SerializeField]
        private Text _teamTwo;

        [SerializeField]
        private SpriteSwitchToggle _teamOneStatus;

        [SerializeField]
        private SpriteSwitchToggle _teamTwoStatus;

        /// <summary>
        /// Grey tint for rows the user cannot change: locked batsmen, the current bowler and the
        /// already saved strategy.
        /// </summary>
        private readonly Color _lockedColor = new Color(0.47f, 0.47f, 0.47f, 1.0f);
        private readonly Color _lightColor = Color.white;
        private readonly Color _darkColor = new Color(0.255f, 0.847f, 0.828f);

        /// <summary>
        /// Wrappers for the first five element buttons, rebuilt by FillElementData each time the
        /// list changes; the scrolling controller reuses them for any number of content rows.
        /// </summary>
        private List<IUIScrollingElement> _elementUiComponents;
        private OverStrategyState _parentSubState;
        /// <summary>
        /// Resting vertical position of each element button; the first one sits at
        /// _startPosForElements and each next one is DragLimit lower.
        /// </summary>
        private float[] _elementsPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;

        private Color[] _buttonColors;
        private Color[] _textColors;

        /// <summary>
        /// Idle state last seen by Update; only a change of this value toggles the input lock, so
        /// the lock is not reset every frame.
        /// </summary>
        private bool _isIdleAnimation;
        /// <summary>
        /// Which list is shown: 0 batting, 1 bowling, 2 tactics. ResetScene starts it at
        /// SettingIndex.
        /// </summary>
        private int _currentFilterIndex;
        private ESidePanelContentType _currentContentType = ESidePanelContentType.BowlerInfo;
        /// <summary>
        /// Current batting order shown and saved. It starts as the same array as _userPlayers, so
        /// swaps made before a server order arrives also reorder _userPlayers.
        /// </summary>
        private PlayerInfo[] _playersOrder;
        /// <summary>
        /// Index into _bowlingOrder of the bowler chosen for the next over.
        /// </summary>
        private int _selectedBowlerIndex;
        /// <summary>
        /// Row of the bowler who bowled the current over; that row cannot be selected and is
        /// greyed. UpdateSelectedBowlers moves it to row 0.
        /// </summary>
        private int _previousBowlerIndex;
        /// <summary>
        /// Holds a strategy id, not a row index; GetStrategyIndexById converts it when rows are
        /// drawn.
        /// </summary>
        private int _selectedStrategy;

        private EStrategyClickEvent _currentClickEvent;
        private PlayerInfo[] _userPlayers;
        private PlayerInfo[] _bowlingOrder;
        /// <summary>
        /// Stays false from ResetScene until StartScene, so filter and state toggles are ignored
        /// while the scene is being built.
        /// </summary>
        private bool _sceneReseted;
        /// <summary>
        /// Starts true so the timer and status part of Update stays idle until OnSceneEnabled
        /// clears it.
        /// </summary>
        private bool _isSceneFinished = true;
        /// <summary>
        /// First batting row that may move. Rows before it are fixed, and this row itself cannot
        /// move up.
        /// </summary>
        private int _currentUnlockedIndex;
        /// <summary>
        /// Strategy id currently stored for the match; its row is greyed while another one may be
        /// selected.
        /// </summary>
        private int _currentSavedStrategyId;

        public void OnSettingsButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.ProcessSettingsClick();
        }

        public override void FinishScene(Action callback)
        {
            // Marking the scene finished first stops Update from refreshing the timer and status
            // panel during the exit animation.
            _isSceneFinished = true;
            EndScene(callback);
        }

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<OverStrategyState>();
            // Clearing this lets Update start counting down the timer.
            _isSceneFinished = false;
            _parentSubState.SplashScreen.HideLevelSplashScreen();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
        }

        public void OnSaveClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            switch (_parentSubState.SettingIndex)
            {
                case cBattingIndex:
                {
                    // The batting order is saved as 11 entries taken from the top of
                    // _playersOrder, each with that player's current aggression.
                    var batsmen = new TacticsItem[cMaxPlayerLimit];

                    for (int i = 0; i < cMaxPlayerLimit; i++)
                    {
                        batsmen[i] = new TacticsItem
                        {
                            PlayerId = _playersOrder[i].PlayerId,
                            PlayerAggression = _playersOrder[i].Aggression
                        };
                    }

                    SaveBatsmen(batsmen);
                    break;
                }

                case cBowlingIndex:
                {
                    // _selectedBowlerIndex is set against _bowlingOrder but is used here to index
                    // UserPlayers.
                    SaveBowlers(_parentSubState.UserGameDataController.UserPlayers[_selectedBowlerIndex]);
                    break;
                }

                case cTacticsIndex:
                {
                    SaveStrategy();
                    break;
                }
            }
        }

        public void OnDragEnded()
        {
            _uiScrollingController.OnDragEnded();
        }

        // called from raw image
        public void OnElementButtonDown()
        {
            _uiScrollingController.OnUiElementDown();
        }

        public void OnElementButtonUp()
        {
            _uiScrollingController.OnUiElementUp();
        }

        // invisibile buttons
        public void OnArrowButtonClicked(bool left)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        public void OnFilterToggleClicked(int index)
        {
            // A tap on the filter already shown, or any tap before StartScene has run, is ignored.
            if (index == _currentFilterIndex || !_sceneReseted)
                return;

            _parentSubState.SoundController.PlayButtonClickSound();

            _currentFilterIndex = index;
            SwitchElementFilter();
        }

        public void OnDrag(BaseEventData data)
        {
            _uiScrollingController.OnDrag(data);
        }

        public void ProcessShadow(bool show)
        {
            // The shadow is scaled and faded together over the same short time; this method is
            // passed to the scrolling controller as its shadow callback.
            float finalAlpha = show ? cShadowCoefficient : 0;

            _parentSubState.UiAnimationControllerBase.ScaleObject(_shadowImage, cAnimationTime, show);
            _parentSubState.UiAnimationControllerBase.FadeObject(_shadowImage, cAnimationTime, finalAlpha);
        }

        public void OnStrategyStateToggleClick(int index)
        {
            if (!_sceneReseted)
                return;

            _parentSubState.SoundController.PlayButtonClickSound();

            // Any index other than 0 maps to the bowling filter, so index 2 also gives 1.
            // SetPanelState then rebuilds the rows and the panel for that filter.
            _currentFilterIndex = index == 0 ? 0 : 1;

            SetPanelState();
        }

        // triggered from content generator
        public void OnSetUiElementText(int index, int contentIndex)
        {
            // Called by the scrolling controller whenever a pooled row (index) is given a content
            // row (contentIndex). Only the block matching the current filter writes to the row.
            _parentSubState.SoundController.PlayScrolling();

            var strategyElement = _elementUiComponents[index] as UiElementStrategy;

            if (strategyElement == null)
                return;

            if (_currentFilterIndex == cBattingIndex)
            {
                // With _currentUnlockedIndex = 2 and 11 players, rows 0 and 1 have both arrows
                // off, row 2 can only move down, rows 3 to 9 can move both ways, and row 10 can
                // only move up. The EventTrigger is switched with the button so that a disabled
                // arrow cannot start a tap either.
                strategyElement.UpButton.interactable = contentIndex > _currentUnlockedIndex;
                strategyElement.UpButton.GetComponent<EventTrigger>().enabled = strategyElement.UpButton.interactable;

                strategyElement.DownButton.interactable = contentIndex != _playersOrder.Length - 1 && contentIndex >= _currentUnlockedIndex;
                strategyElement.DownButton.GetComponent<EventTrigger>().enabled = strategyElement.DownButton.interactable;

                Helper.Gui.SetTextWithEllipsisByPreferredWith(strategyElement.Name, _playersOrder[contentIndex].ShortName);
                strategyElement.LevelText.text = Convert.ToString(_playersOrder[contentIndex].Level);
                strategyElement.LevelFiller.fillAmount = _playersOrder[contentIndex].ExperienceInfo.CurrentExperiencePercent;

                // Rows that cannot move up are greyed; in the example above these are rows 0 to 2.
                var imageColor = strategyElement.UpButton.interactable ? Color.white : _lockedColor;
                strategyElement.UiGameObject.GetComponent<Image>().color = imageColor;
            }

            if (_currentFilterIndex == cBowlingIndex)
            {
                Helper.Gui.SetTextWithEllipsisByPreferredWith(strategyElement.Name, _bowlingOrder[contentIndex].ShortName);

                // The row of the chosen bowler shows its toggle on, and the current bowler's
                // toggle is disabled and greyed.
                strategyElement.SelectToggle.isOn = contentIndex == _selectedBowlerIndex;
                strategyElement.SelectToggle.interactable = contentIndex != _previousBowlerIndex;
                strategyElement.LevelText.text = Convert.ToString(_bowlingOrder[contentIndex].Level);
                strategyElement.LevelFiller.fillAmount = _bowlingOrder[contentIndex].ExperienceInfo.CurrentExperiencePercent;

                var imageColor = contentIndex == _previousBowlerIndex ?  _lockedColor : Color.white;
                strategyElement.UiGameObject.GetComponent<Image>().color = imageColor;
            }

            if (_currentFilterIndex == cTacticsIndex)
            {
                strategyElement.Name.text = _parentSubState.UserGameDataController.FieldingStrategies[contentIndex].Name;
                // The selected and the saved strategy are both compared by row, so an id missing
                // from FieldingStrategies maps to row 0.
                strategyElement.SelectToggle.isOn = contentIndex == GetStrategyIndexById(_selectedStrategy);
                var imageColor = contentIndex == GetStrategyIndexById(_currentSavedStrategyId) ? _lockedColor : Color.white;
                strategyElement.UiGameObject.GetComponent<Image>().color = imageColor;
                // The shown position is 1-based, so content row 0 reads "1.".
                strategyElement.Position.text = Convert.ToString(contentIndex + 1) + ".";
            }
        }

        /// <summary>
        /// Second half of a tap, called back by the scrolling controller. The first switch
        /// refreshes the side panel for the tapped content row. The second switch performs whatever
        /// _currentClickEvent asks for.
        /// </summary>
        public void OnUiElementClicked(int index, int contentIndex)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            switch (_currentContentType)
            {
                case ESidePanelContentType.BatsmanInfo:
                    _strategyPanel.SetPlayerInfo(_playersOrder[contentIndex]);
                    break;
                case ESidePanelContentType.BowlerInfo:
                    // Bowler info is read from UserPlayers by content index, not from
                    // _bowlingOrder.
                    _strategyPanel.SetPlayerInfo(_parentSubState.UserGameDataController.UserPlayers[contentIndex]);
                    break;
                case ESidePanelContentType.FieldStrategy:
                    var strategy = GetStrategyById(_parentSubState.UserGameDataController.FieldingStrategies[contentIndex].StrategyId);
                    _strategyPanel.SetStrategyInfo(strategy);
                    break;
            }

            switch (_currentClickEvent)
            {
                case EStrategyClickEvent.ArrowDown:
                    // Input stays locked during the swap animation; SwapIndexes, which runs when
                    // it ends, unlocks it.
                    EnableInputLock(true);
                    _uiScrollingController.SwapUiElements(index, false, _parentSubState.UiAnimationControllerV2, SwapIndexes);
                    break;

                case EStrategyClickEvent.ArrowUp:
                    EnableInputLock(true);
                    _uiScrollingController.SwapUiElements(index, true, _parentSubState.UiAnimationControllerV2, SwapIndexes);
                    break;

                case EStrategyClickEvent.ToggleBowlers:
                    // Tapping the current bowler's row keeps the earlier choice, so that bowler
                    // can never become the next one.
                    _selectedBowlerIndex = contentIndex == _previousBowlerIndex ? _selectedBowlerIndex : contentIndex;
                    _uiScrollingController.SetUiElementText(false, false);
                    break;

                case EStrategyClickEvent.ToggleTactics:
                    _selectedStrategy = _parentSubState.UserGameDataController.FieldingStrategies[contentIndex].StrategyId;
                    var strategy = GetStrategyById(_selectedStrategy);
                    _strategyPanel.SetStrategyInfo(strategy);
                    _uiScrollingController.SetUiElementText(false, false);
                    break;
            }

            // Reset so that a later plain tap on a batting row does not repeat the last arrow
            // move.
            _currentClickEvent = EStrategyClickEvent.None;
        }

        public void OnArrowUpClicked(BaseEventData data)
        {
            _currentClickEvent = EStrategyClickEvent.ArrowUp;
            OnClick(data);
        }

        public void OnArrowDownClicked(BaseEventData data)
        {
            _currentClickEvent = EStrategyClickEvent.ArrowDown;
            OnClick(data);
        }

        public void OnToggleClicked(BaseEventData data)
        {
            // Toggles exist only in the bowling and tactics lists; on the batting list the tap is
            // dropped here.
            if (_currentFilterIndex == cBowlingIndex)
            {
                _currentClickEvent = EStrategyClickEvent.ToggleBowlers;
            }
            else if (_currentFilterIndex == cTacticsIndex)
            {
                _currentClickEvent = EStrategyClickEvent.ToggleTactics;
            }
            else
            {
                return;
            }

            if (data.selectedObject == null)
            {
                return;
            }

            var toggle = data.selectedObject.GetComponentInParent<Toggle>();
            if (toggle != null)
            {
                // The toggle's parent is taken as the row, so OnClick receives the row object
                // rather than the toggle.
                data.selectedObject = toggle.gameObject.transform.parent.gameObject;
            }

            OnClick(data);
        }

        public void OnClick(BaseEventData data)
        {
            // When the selected object is not a row tagged "UIScrollingElement", the raw pressed
            // object is tried first and then its parent, so a tap on a row's child still resolves
            // to the row.
            if (data.selectedObject == null || data.selectedObject != null && !string.Equals(data.selectedObject.tag, "UIScrollingElement"))
            {
                var pointerData = data as PointerEventData;
                if (pointerData != null)
                {
                    if (string.Equals(pointerData.rawPointerPress.tag, "UIScrollingElement"))
                    {
                        data.selectedObject = pointerData.rawPointerPress;
                    }
                    else if (string.Equals(pointerData.rawPointerPress.transform.parent.tag, "UIScrollingElement"))
                    {
                        data.selectedObject = pointerData.rawPointerPress.transform.parent.gameObject;
                    }
                }
            }

            if (_currentFilterIndex == cBattingIndex)
            {
                _currentContentType = ESidePanelContentType.BatsmanInfo;
            }

            // In the bowling and tactics lists, any tap on a row counts as a selection, whether or
            // not it hit the toggle. In the batting list the event set by the arrow handlers is
            // kept, which is None for a plain tap.
            if (_currentFilterIndex == cBowlingIndex)
            {
                _currentContentType = ESidePanelContentType.BowlerInfo;
                _currentClickEvent = EStrategyClickEvent.ToggleBowlers;
            }

            if (_currentFilterIndex == cTacticsIndex)
            {
                _currentContentType = ESidePanelContentType.FieldStrategy;
                _currentClickEvent = EStrategyClickEvent.ToggleTactics;
            }

            _uiScrollingController.OnUiElementClicked(data);
        }

        protected void Update()
        {
            // Input is locked whenever the scroll animation is in any state other than Idle or
            // ElementsDown.
            var isIdle = _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Idle ||
                         _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.ElementsDown;

            if (_isIdleAnimation != isIdle)
            {
                _isIdleAnimation = isIdle;
                EnableInputLock(!_isIdleAnimation);
            }

            // The countdown and readiness panel stop updating once the scene is finished, both
            // users have left, the match is over or the next over is ready.
            if (_isSceneFinished || _parentSubState.UserGameDataController.Match.CurrentMatchData.IsBothUsersLeft ||
                _parentSubState.UserGameDataController.Match.CurrentMatchData.IsMatchFinished ||
                _parentSubState.UserGameDataController.Match.CurrentMatchData.IsReadyForNextOver)
            {
                return;
            }

            // Remaining time is truncated to whole seconds, so 12.8 shows "12 sec". Once it
            // reaches zero the last shown text stays.
            var time = (_parentSubState.UserGameDataController.Match.CurrentMatchData.SettingsTimerEnd - DateTime.UtcNow).TotalSeconds;

            if (time > 0)
                _timerText.text = string.Format("{0} sec", Convert.ToString((int)time));

            CheckStatusPanel();
        }

        private void CheckStatusPanel()
        {
            // Each value is written only when it differs from what is shown.
            if (_teamOneStatus.IsOn != _parentSubState.UserGameDataController.Match.CurrentMatchData.IsHostReadyToNextOver)
                _teamOneStatus.IsOn = _parentSubState.UserGameDataController.Match.CurrentMatchData.IsHostReadyToNextOver;

            if (_teamTwoStatus.IsOn != _parentSubState.UserGameDataController.Match.CurrentMatchData.IsGuestReadyToNextOver)
                _teamTwoStatus.IsOn = _parentSubState.UserGameDataController.Match.CurrentMatchData.IsGuestReadyToNextOver;

            // The info panel and the opponent-left panel always show opposite states; both change
            // only when IsOpponentLeft differs from the opponent panel's active flag.
            if (_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft != _opponentLeftPanel.activeSelf)
            {
                _statusPanelInfo.SetActive(!_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
                _opponentLeftPanel.SetActive(_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
            }
        }

        /// <summary>
        /// Shows the splash and loads the data for the chosen setting, then runs ResetScene and
        /// StartScene. Batting and tactics wait for a server reply, while bowling runs straight
        /// away. A failed load goes to OnSaveDataError, which reaches ProcessSuccess without
        /// building the scene.
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            _userPlayers = _parentSubState.UserGameDataController.UserPlayers;
            _playersOrder = _userPlayers;

            _parentSubState.SplashScreen.ShowSceneSplashScreen();

            switch (_parentSubState.SettingIndex)
            {
                case cBattingIndex:
                    UpdateBatsmenOrder(() =>
                    {
                        ResetScene(StartScene);
                    });
                    break;

                case cBowlingIndex:
                    UpdateSelectedBowlers(() =>
                    {
                        ResetScene(StartScene);
                    });
                    break;

                case cTacticsIndex:
                    UpdateSelectedStrategy(() =>
                    {
                        ResetScene(StartScene);
                    });
                    break;
            }
        }

        /// <summary>
        /// Called by the scrolling controller when the swap animation ends. It swaps the two
        /// players in _playersOrder, then redraws the rows so their text matches the new order.
        /// </summary>
        private void SwapIndexes(int currentIndex, int newIndex)
        {
            EnableInputLock(false);

            var tempIndex = _playersOrder[currentIndex];

            _playersOrder[currentIndex] = _playersOrder[newIndex];
            _playersOrder[newIndex] = tempIndex;

            _uiScrollingController.SetUiElementText(false, true);
        }

        /// <summary>
        /// Rebuilds the rows for the current filter, switches the side panel to the matching state,
        /// and fills the panel only after the panel's own transition completes.
        /// </summary>
        private void SetPanelState(Action callback = null)
        {
            SwitchElementFilter();
            _strategyPanel.SetPanelState((EStrategyPanelState)_currentFilterIndex, () =>
            {
                SetPanelData();
                Helper.Callback.Invoke(callback);
            });
        }

        private void SetPanelData()
        {
            if (_currentFilterIndex != cTacticsIndex)
            {
                var batting = _currentFilterIndex == 0;
                // The side panel starts on the first batsman for batting and on UserPlayers[0] for
                // bowling.
                var player = batting ? _playersOrder[0] : _parentSubState.UserGameDataController.UserPlayers[0];
                _strategyPanel.SetPlayerInfo(player);
            }
            else
            {
                var strategy = GetStrategyById(_selectedStrategy);
                _strategyPanel.SetStrategyInfo(strategy);
            }
        }

        private void SetTopPanelData()
        {
            var match = _parentSubState.UserGameDataController.Match.CurrentMatchData;

            // When the innings parity matches IsFirstBatting, the user's runs and wickets are
            // shown, otherwise the opponent's. For example, in the second innings with
            // IsFirstBatting false, the user's score is shown. The name shown is always the user's
            // team.
            var isFirstInning = match.CurrentOverData.CommonInfo.InningsPlayed == 1;
            var runs = isFirstInning == match.IsFirstBatting ? match.UserTeam.Runs : match.OpponentTeam.Runs;
            var wickets = isFirstInning == match.IsFirstBatting ? match.UserTeam.Wickets : match.OpponentTeam.Wickets;

            _topTeamName.text = match.UserTeam.TeamName;
            _topTeamScore.text = string.Format("{0}-{1}", runs, wickets);
            _topTeamOvers.text = Convert.ToString(match.CurrentOverData.CommonInfo.Over, CultureInfo.CurrentCulture);
        }


        /// <summary>
        /// The batting-first team is always listed first. In the first innings the second team has
        /// not batted, so its score reads "N/A".
        /// </summary>
        private void SetBottomPanelData()
        {
            var match = _parentSubState.UserGameDataController.Match.CurrentMatchData;
            var battingTeam = match.IsFirstBatting ? match.UserTeam : match.OpponentTeam;
            var bowlingTeam = match.IsFirstBatting ? match.OpponentTeam : match.UserTeam;

            _botFirstTeamName.text = battingTeam.TeamName;
            _botSecondTeamName.text = bowlingTeam.TeamName;
            _botFirstTeamScore.text = string.Format("{0}-{1}", battingTeam.Runs, battingTeam.Wickets);

            if (match.CurrentOverData.CommonInfo.InningsPlayed == 1)
            {
                _botSecondTeamScore.text = "N/A";
            }
            else
            {
                _botSecondTeamScore.text = string.Format("{0}-{1}", bowlingTeam.Runs, bowlingTeam.Wickets);
            }
        }

        private void ShowSummaryPanels(bool show)
        {
            // Shown positions are 0 for the bottom panel and 1 for the top one; hiding moves each
            // one a further unit past its screen edge, to -1 and 2. The status panel is scaled in
            // or out with them.
            float bottomPanelPosition = show ? 0 : -1;
            float topPanelPosition = show ? 1 : 2;

            ((IUiAnimation)_parentSubState.UiAnimationControllerV2).MoveObject(_bottomSummaryPanel, cLongAnimationTime, cHorizontalCenter, bottomPanelPosition);
            ((IUiAnimation)_parentSubState.UiAnimationControllerV2).MoveObject(_topSummaryPanel, cLongAnimationTime, cHorizontalCenter, topPanelPosition);
            ((IUiAnimation)_parentSubState.UiAnimationControllerV2).ScaleObject(_statusPanel, cAnimationTime, show);
        }

        private void SetStatusPanel()
        {
            _teamOne.text = _parentSubState.UserGameDataController.Match.CurrentMatchData.HostTeam.TeamName;
            _teamTwo.text = _parentSubState.UserGameDataController.Match.CurrentMatchData.GuestTeam.TeamName;

            _teamOneStatus.IsOn = _parentSubState.UserGameDataController.Match.CurrentMatchData.IsHostReadyToNextOver;
            _teamTwoStatus.IsOn = _parentSubState.UserGameDataController.Match.CurrentMatchData.IsGuestReadyToNextOver;

            _statusPanelInfo.SetActive(!_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
            _opponentLeftPanel.SetActive(_parentSubState.UserGameDataController.Match.CurrentMatchData.IsOpponentLeft);
        }

        /// <summary>
        /// The new order is stored in the local match data before the request is sent, so it is
        /// already set even if the save fails.
        /// </summary>
        private void SaveBatsmen(TacticsItem[] data)
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen();
            _parentSubState.UserGameDataController.Match.CurrentMatchData.BatsmenOrder = data;
            _parentSubState.UserGameDataController.Game.SaveMatchBatsmenOrder(data, ProcessSuccess,
                OnSaveDataError);
        }

        private void SaveBowlers(PlayerInfo data)
        {
            // The change targets the next over. For over 19 the request names over 20; past that
            // nothing is sent, no splash is shown and ProcessSuccess is not reached.
            if (_parentSubState.Data.CommonInfo.Over + 1 <= cOverCount)
            {
                _parentSubState.SplashScreen.ShowSceneSplashScreen();
                _parentSubState.UserGameDataController.Game.ChangeBowler(data.PlayerId,
                                                                         _parentSubState.Data.CommonInfo.Over + 1, bowler => { ProcessSuccess(); },
                                                                         OnSaveDataError);
                // NextBowlerId is set as soon as the request is sent, without waiting for the
                // reply.
                _parentSubState.Data.NextBowlerId = data.PlayerId;
            }
        }

        /// <summary>
        /// An error takes the same path as a success: the splash is hidden and the parent state is
        /// told that the save finished. The load methods use this handler too.
        /// </summary>
        private void OnSaveDataError(RequestErrorData errorData)
        {
            ProcessSuccess();
        }

        private void SaveStrategy()
        {
            _parentSubState.UserGameDataController.Game.SaveMatchStrategy(_selectedStrategy, tactics => ProcessSuccess(),
                                                                          OnSaveDataError);
        }

        private void ProcessSuccess()
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _parentSubState.OnSaveClicked();
        }

        /// <summary>
        /// Builds the colour sets and callbacks for the scrolling controller and hands it the
        /// pooled rows, their layout and contentCount. contentCount is the number of content rows
        /// scrolled across the five pooled rows.
        /// </summary>
        private void InitializeBehaviourData(int contentCount)
        {
            _textColors = new Color[] {Color.white, Color.black};
            _buttonColors = new Color[] {_darkColor, _lightColor};

            var clickProcessors = new EventProcessors
            {
                OnUiElementClicked = OnUiElementClicked,
                OnSetUiElementText = OnSetUiElementText,
                ProcessShadow = ProcessShadow
            };

            var animationData = new InitAnimationData(cLongAnimationTime, cLongAnimationTime, cAnimationDelay, cMoveTime, cUiOverlapModifier);
            var colorData = new InitColorData(_buttonColors, _textColors);
            var scrollSettings = new InitScrollingData(_canvas, _canvasScaler, _parentSubState.UiAnimationControllerV2,
                _parentSubState.SoundController, ScaledScreenSize);
            var elementData = new InitUiElementData(_elementUiComponents, _tempContentPanel, null, _startPosForElements,
                _elementButtonHeight, contentCount);

            _uiScrollingController.InitUiScrollingController(animationData, elementData, scrollSettings,
                colorData, clickProcessors, false, false, true, false, false, false, true);
        }

        private void FillElementData()
        {
            _elementUiComponents = new List<IUIScrollingElement>();
            // Only the first five element buttons are wrapped, so _elemButtons must hold at least
            // five. Moving each one to first sibling leaves the last wrapped row earliest in draw
            // order.
            for (var i = 0; i < 5; i++)
            {
                var tempIcon = new UiElementStrategy(_elemButtons[i]);
                tempIcon.UiGameObject.transform.SetAsFirstSibling();
                tempIcon.SelectToggle.interactable = true;
                _elementUiComponents.Add(tempIcon);
            }
        }

        /// <summary>
        /// Starts from the user's players and, when the server returns a non-empty order, moves
        /// each listed player to its listed slot, copying that player's saved aggression. Ids not
        /// found among the players leave that slot as it was. If the order is empty or null,
        /// _playersOrder stays the _userPlayers array and _currentUnlockedIndex keeps its previous
        /// value.
        /// </summary>
        private void UpdateBatsmenOrder(Action callback)
        {
            _playersOrder = _userPlayers;

            _parentSubState.UserGameDataController.Game.GetMatchBatsmenOrder(items =>
            {
                if (items != null && items.DefaultBatsmenOrder.Length > 0)
                {
                    _parentSubState.UserGameDataController.Match.CurrentMatchData.BatsmenOrder = items.DefaultBatsmenOrder;
                    var playerOrder = new List<PlayerInfo>(_userPlayers);

                    for (int i = 0; i < cMaxPlayerLimit; i++)
                    {
                        var data = GetPlayerWithId(items.DefaultBatsmenOrder[i].PlayerId);
                        if (data != null)
                        {
                            data.Aggression = items.DefaultBatsmenOrder[i].PlayerAggression;
                            playerOrder.Remove(data);
                            playerOrder.Insert(i, data);
                        }

                        // The unlocked index ends one past the last slot holding the striker or
                        // the non-striker. With them in slots 0 and 1 it becomes 2, fixing both
                        // openers in place.
                        if (playerOrder[i].PlayerId == _parentSubState.Data.NonStrikerId ||
                            playerOrder[i].PlayerId == _parentSubState.Data.StrikerId)
                        {
                            _currentUnlockedIndex = i+1;
                        }
                    }

                    _playersOrder = playerOrder.ToArray();
                }

                callback();
            }, OnSaveDataError);
        }

        /// <summary>
        /// Finds the row of the next bowler and moves the current bowler to row 0, marking that row
        /// as locked. If the current bowler sits at row 3, the player from row 0 moves to row 3,
        /// and when that player is the next bowler the selection follows to row 3. When an id is
        /// not found, the matching index keeps its earlier value.
        /// </summary>
        private void UpdateSelectedBowlers(Action callback)
        {
            _bowlingOrder = _parentSubState.UserGameDataController.UserPlayers;

            for (int i = 0; i < _parentSubState.UserGameDataController.UserPlayers.Length; i++)
            {
                if (_bowlingOrder[i].PlayerId == _parentSubState.Data.NextBowlerId)
                {
                    _selectedBowlerIndex = i;
                }

                if (_bowlingOrder[i].PlayerId == _parentSubState.Data.BowlerId)
                {
                    var playerData = _bowlingOrder[i];
                    _bowlingOrder[i] = _bowlingOrder[0];
                    _bowlingOrder[0] = playerData;
                    if (_bowlingOrder[i].PlayerId == _parentSubState.Data.NextBowlerId)
                    {
                        _selectedBowlerIndex = i;
                    }
                    _previousBowlerIndex = 0;
                }
            }

            if (callback != null)
            {
                callback();
            }
        }

        private void UpdateSelectedStrategy(Action callback)
        {
            // The stored strategy becomes both the current selection and the greyed saved row.
            _parentSubState.UserGameDataController.Game.GetMatchStrategy(strategy =>
            {
                _parentSubState.Data.StrategyId = strategy.DefaultTacticsId;
                _selectedStrategy = strategy.DefaultTacticsId;
                _currentSavedStrategyId = _selectedStrategy;
                callback();
            }, OnSaveDataError);
        }

        /// <summary>
        /// Linear search of _userPlayers by id; returns null when no player matches.
        /// </summary>
        private PlayerInfo GetPlayerWithId(int playerId)
        {
            foreach (var player in _userPlayers)
            {
                if (player.PlayerId == playerId)
                {
                    return player;
                }
            }

            return null;
        }

        /// <summary>
        /// Locks input and, when the rows are expanded, collapses them first. It then hides the
        /// rows, runs the optional callback, sets the text width for the new list, and starts the
        /// coroutine that rebuilds the rows; that coroutine releases the lock.
        /// </summary>
        private void SwitchElementFilter(Action afterElementsHidden = null)
        {
            EnableInputLock(true);
            var elementsHidden = new Action(() =>
            {
                _uiScrollingController.ShowUiElements(false, true, true, () =>
                {
                    if (afterElementsHidden != null)
                        afterElementsHidden();
                    if (_currentFilterIndex == cTacticsIndex)
                        SetUiElementTextSize(cUiElementTextLengthLong);
                    else
                        SetUiElementTextSize(cUiElementTextLengthShort);

                    StartCoroutine(ReassignUiElementsData());
                });
            });

            if (_uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.ElementsDown)
                _uiScrollingController.CloseUiElementContent(elementsHidden);
            else
                elementsHidden();
        }

        private IEnumerator ReassignUiElementsData()
        {
            // Waits cAnimationTime, 0.1 seconds, before rebuilding the pool and its content count
            // for the current filter. The rows then start fully faded and are shown, and the input
            // lock is released when they have finished appearing.
            yield return new WaitForSeconds(cAnimationTime);
            FillElementData();
            ProcessObjectSwitching(_currentFilterIndex);

            foreach (var element in _elemButtons)
            {
                element.ElementGo.transform.localScale = Vector3.one;
            }

            var contentCount = _currentFilterIndex == cTacticsIndex
                ? _parentSubState.UserGameDataController.FieldingStrategies.Length
                : _parentSubState.UserGameDataController.UserPlayers.Length;

            InitializeBehaviourData(contentCount);
            _uiScrollingController.SetUiElementText(false, false);

            _uiScrollingController.FadeUiElementGroup(0, 0, 0, null, _uiScrollingController.GetUiElementsCanvasGroups());
            _uiScrollingController.ShowUiElements(true, true, false, () =>
            {
                EnableInputLock(false);
            });
        }

        private void ProcessObjectSwitching(int index)
        {
            // Batting rows show the arrows; bowling and tactics rows show the toggle instead. Only
            // tactics rows show the count text, and they hide the level display. Row tint is reset
            // to white, and OnSetUiElementText greys rows again afterwards.
            var isBatting = index == 0;
            var isStrategy = index == 2;

            foreach (var element in _elementUiComponents)
            {
                var temp = element as UiElementStrategy;
                if (temp != null)
                {
                    temp.DownButton.gameObject.SetActive(isBatting);
                    temp.UpButton.gameObject.SetActive(isBatting);
                    temp.SelectToggle.gameObject.SetActive(!isBatting);
                    temp.CountText.gameObject.SetActive(isStrategy);
                    temp.LevelGo.SetActive(!isStrategy);

                    temp.UiGameObject.GetComponent<Image>().color = Color.white;
                }
            }
        }

        /// <summary>
        /// Lays out the rows below the right panel. The first row sits at the panel's centre y plus
        /// half its height, which is the top edge, plus cElementOffset. Each next row is DragLimit
        /// lower: with a row height of 0.1, DragLimit is 0.11, so the offsets are 0, -0.11, -0.22
        /// and so on. The rows are then faded out, their text is filled, and both score panels are
        /// set before the callback runs.
        /// </summary>
        private void ResetScene(Action callback = null)
        {
            _sceneReseted = false;

            _parentSubState.SplashScreen.HideSceneSplashScreen();

            SetUiElementTextSize(cUiElementTextLengthShort);
            _strategyPanel.ResetPanel();
            _currentFilterIndex = _parentSubState.SettingIndex;

            foreach (var element in _elemButtons)
            {
                element.ElementGo.transform.localScale = Vector3.one;
            }

            _elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_elemButtons[0].ElementGo).y;
            float uiControlsPosition = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_rightPanel).y;
            var panelHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_rightPanel).y;
            _startPosForElements = uiControlsPosition + (panelHeight / 2.0f) + cElementOffset;

            FillElementData();
            _elementsPosition = new float[_elemButtons.Length];

            for (int i = 0; i < _elementsPosition.Length; i++)
            {
                _elementsPosition[i] = _startPosForElements - (i * DragLimit);
            }

            // Rows are sized for the list of the filter shown: the strategies or the players.
            InitializeBehaviourData(_currentFilterIndex == cTacticsIndex
                ? _parentSubState.UserGameDataController.FieldingStrategies.Length
                : _parentSubState.UserGameDataController.UserPlayers.Length);

            for (int i = 0; i < _elemButtons.Length; i++)
            {
                var offset = _elementsPosition[i] - _startPosForElements;
                _uiScrollingController.SetObjectPosition(_elemButtons[i].ElementGo.transform, cHorizontalCenter, offset);
            }

            _uiScrollingController.FadeUiElementGroup(0, 0, 0, null, _uiScrollingController.GetUiElementsCanvasGroups());
            _uiScrollingController.SetUiElementText(false, false);

            SetBottomPanelData();
            SetTopPanelData();

            if (callback != null)
                callback();
        }

        private void StartScene()
        {
            // Filter toggles are accepted from here on. Setting the animation state to Idle makes
            // Update release the input lock on its next frame.
            _sceneReseted = true;
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
            SetStatusPanel();
            ShowSummaryPanels(true);
            SetPanelState(() =>
            {
                ShowPanels(true);
            });
            _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, cAnimationDelay, true, _nextButton, _timerBg, _settingsButton);
        }

        private void ShowPanels(bool show, Action callback = null)
        {
            // Slides the right panel horizontally between centre (0.5) and off-screen (1.5),
            // keeping its vertical position at 0.5.
            _parentSubState.UiAnimationControllerBase.MoveObject(_rightPanel, cAnimationTime, show ? cCenterPosition : cOutOfScreenPosition, cCenterPosition, callback);
        }

        private void EndScene(Action callback = null)
        {
            // The InputLock state keeps Update from releasing the lock while everything animates
            // out. The callback is passed on to the row hide, so it runs after that last
            // animation.
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.InputLock;
            EnableInputLock(true);
            _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, cAnimationDelay, false, _timerBg, _nextButton, _settingsButton);
            ShowPanels(false);
            ShowSummaryPanels(false);
            _uiScrollingController.ShowUiElements(false, true, true, callback);
        }

        /// <summary>
        /// The fading panel blocks input while active. It is placed just below the last sibling
        /// when enabled and sent to the back when disabled.
        /// </summary>
        private void EnableInputLock(bool enable)
        {
            _fadingPanel.SetActive(enable);

            if (enable)
            {
                var newPosition = _fadingPanel.transform.parent.childCount + cFadingPositionOrderModifier;
                _fadingPanel.transform.SetSiblingIndex(newPosition);
            }
            else
            {
                _fadingPanel.transform.SetAsFirstSibling();
            }
        }

        private FieldingStrategyInfo GetStrategyById(int id)
        {
            foreach (var strategy in _parentSubState.UserGameDataController.FieldingStrategies)
            {
                if (strategy.StrategyId == id)
                {
                    return strategy;
                }
            }

            return null;
        }

        private int GetStrategyIndexById(int id)
        {
            for (int i = 0; i < _parentSubState.UserGameDataController.FieldingStrategies.Length; i++)
            {
                if (_parentSubState.UserGameDataController.FieldingStrategies[i].StrategyId == id)
                {
                    return i;
                }
            }

            // An id that matches no strategy gives row 0, not a not-found value.
            return 0;
        }

        private void SetUiElementTextSize(float size)
        {
            foreach (var element in _uiElementTexts)
            {
                var rect = element.GetComponent<RectTransform>();
                // Only the width changes; each text rect keeps its height.
                rect.sizeDelta = new Vector2(size, rect.sizeDelta.y);
            }
        }

        private float DragLimit
        {
            // Row spacing is the button height scaled by 1.1, so neighbouring rows leave a gap of
            // a tenth of the row height.
            get { return _elementButtonHeight * cUiOverlapModifier; }
        }
    }
}
