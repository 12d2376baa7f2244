/*
 * Drives a Unity team strategy screen where the user sets the batting order, picks bowlers and
 * chooses a fielding strategy, then saves all three. ResetSceneState refreshes fielding
 * strategies, and OnStrategyUpdated then loads the saved batting order, bowlers and strategy one
 * after another before ResetScene lays out the screen and StartScene animates it in. A pooled
 * scrolling list is owned by _uiScrollingController, which calls back into OnSetUiElementText to
 * fill each visible row and OnUiElementClicked when a row is clicked. _currentFilterIndex (0
 * batting, 1 bowling, 2 tactics) decides which data every row shows, and click handlers set
 * _currentClickEvent before the controller dispatches. Input is blocked during animations by
 * moving a fading panel in sibling order.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;

namespace CricketManager.Game
{
    /// <summary>
    /// Scene behaviour that holds the screen's selection state and forwards UI events to the
    /// scrolling controller.
    /// </summary>
    public class TeamStrategyBehaviour : CricketSceneBehaviour
    {
        /// <summary>
        /// Chooses what the side strategy panel shows when a row is clicked. OnClick sets it from
        /// _currentFilterIndex before each dispatch.
        /// </summary>
        private enum ESidePanelContentType
        {
            FieldStrategy = 0,
            BowlerInfo = 1,
            BatsmanInfo = 2
        }

        /// <summary>
        /// Pending action for the next row click. Arrow and toggle handlers set it, and
        /// OnUiElementClicked performs it and then resets it to None.
        /// </summary>
        private enum EStrategyClickEvent
        {
            None = 0,
            ArrowUp = 1,
            ArrowDown = 2,
            ToggleBowlers = 3,
            ToggleTactics = 4
        }
        #region Local constants
        /// <summary>
        /// Player names longer than this many characters are shown with ShortName instead of
        /// FullName.
        /// </summary>
        private const int cNameLengthLimit = 15;
        private const float cAnimationDelay = 0.05f;
        private const float cAnimationTime = 0.1f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// Spacing factor for rows: DragLimit is the button height times 0.976, so neighbouring
        /// rows overlap slightly.
        /// </summary>
        private const float cUiOverlapModifier = 0.976f;
        private const float cShadowCoefficient = 0.4f;
        /// <summary>
        /// Text width used in the batting filter (0). The long width below is used for the bowling
        /// and tactics filters.
        /// </summary>
        private const float cUiElementTextLengthShort = 374;
        private const float cUiElementTextLengthLong = 530;
        private const float cOutOfScreenPosition = 2;
        private const float cBattingUiElementOffset = 0.02f;
        private const float cBowlingUiElementOffset = 0.036f;
        /// <summary>
        /// Exactly this many batting order entries are read and saved, so _playersOrder and the
        /// saved order need at least 11 items.
        /// </summary>
        private const int cMaxPlayerLimit = 11;
        /// <summary>
        /// These indexes match _currentFilterIndex values and the batting/bowling toggle indexes.
        /// They are also cast to EStrategyPanelState in ProcessObjectSwitching.
        /// </summary>
        private const int cBattingIndex = 0;
        private const int cBowlingIndex = 1;
        private const int cTacticsIndex = 2;
        /// <summary>
        /// The lock panel goes second to last among its siblings, leaving the last sibling above
        /// it. For example, 10 children put it at index 8.
        /// </summary>
        private const int cFadingPositionOrderModifier = -2;
        private const int cPlayerSkillLimit = 12;
        /// <summary>
        /// Left offset given to CalculatePosition. The result becomes the horizontal viewport
        /// position of the whole list column.
        /// </summary>
        private const float cLeftBorderOffset = 0.111f;
        #endregion
        #region Values and references given from the editor

        [SerializeField] Canvas _canvas;
        [SerializeField] CanvasScaler _canvasScaler;
        [SerializeField] GameObject _fadingPanel;
        [SerializeField] GameObject _topImage;
        [SerializeField] GameObject _togglePanel;
        [SerializeField] ExtendedToggle _bowlersToggle;
        [SerializeField] ExtendedToggle _tacticsToggle;
        [SerializeField] GameObject _shadowImage;
        /// <summary>
        /// Row containers. FillElementData wraps the first five of them, so the array needs at
        /// least five entries.
        /// </summary>
        [SerializeField] UiElemContainerStrategy[] _elemButtons;
        [SerializeField] SceneStrategyPanel _strategyPanel;
        [SerializeField] GameObject _tempContentPanel;
        [SerializeField] GameObject _nextButton;
        [SerializeField] GameObject _sequenceText;
        [SerializeField] GameObject[] _playerRedSprites;
        [SerializeField] Text[] _playerPositionsIndex;
        [SerializeField] Text _referenceText;
        [SerializeField] StrategyFielderPoint[] _fieldPoints;
        [SerializeField] GameObject _waitingPanel;
        [SerializeField] GameObject _battingSeparator;
        [SerializeField] GameObject _bowlingSeparator;
        [SerializeField] ExtendedToggle _bowlingToggle;
        [SerializeField] ExtendedToggle _battingToggle;
        [SerializeField] RectTransform _buttonsPanel;
        [SerializeField] Text[] _uiElementTexts;

        [Header("Buttons sprites")]
        [SerializeField] Sprite _selectedPlayerSprite;
        [SerializeField] Sprite _deselectedPlayerSprite;
        [SerializeField] Material _selectedPlayerMaterial;
        [SerializeField] Material _deselectedPlayerMaterial;
        #endregion
        #region Local values
        private readonly Dictionary<string, ESpecializationType> _playerSpecializations;
        private readonly Color _lightColor;
        private readonly Color _darkColor;

        private IUiScrolling _uiScrollingController;
        private List<IUIScrollingElement> _elementUiComponents;
        private TeamStrategyState _parentSubState;
        private float[] _elementsPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;
        /// <summary>
        /// Button and text colours passed to the scrolling controller as pairs.
        /// </summary>
        private Color[] _buttonColors;
        private Color[] _textColors;
        /// <summary>
        /// Last seen idle state of the scroll animation. Update changes the input lock only when
        /// this flips.
        /// </summary>
        private bool _isIdleAnimation;
        private int _currentFilterIndex;
        private ESidePanelContentType _currentContentType;
        /// <summary>
        /// Batting order as PlayerInfo objects. Arrow swaps reorder it, the batting filter reads it
        /// by content index, and OnSaveClicked saves it.
        /// </summary>
        private PlayerInfo[] _playersOrder;
        /// <summary>
        /// Bowler flags parallel by index to _userPlayers and to UserPlayers.
        /// </summary>
        bool[] _selectedBowlers;
        /// <summary>
        /// Holds a StrategyId, not an array index. GetStrategyIndexById converts it when rows are
        /// drawn.
        /// </summary>
        private int _selectedStrategy;
        private EStrategyClickEvent _currentClickEvent;
        private EStrategyClickEvent _lastClickEvent;
        private PlayerInfo[] _userPlayers;

        /// <summary>
        /// Stays false from ResetScene until StartScene, and filter toggle clicks are ignored while
        /// it is false.
        /// </summary>
        private bool _sceneReseted;
        /// <summary>
        /// Row that currently shows the selected sprite, so SelectElement can clear it before
        /// highlighting another.
        /// </summary>
        private IUIScrollingElement _previousScrollingElement;
        /// <summary>
        /// Content index, not pooled slot index, of the selected row. OnSetUiElementText
        /// re-highlights whichever pooled element shows it as rows are recycled.
        /// </summary>
        private int _selectedIndex;
        #endregion
        #region Public API
        /// <summary>
        /// Sets the readonly lookup table and the two button colours. Content type starts as
        /// BowlerInfo, which also picks the bowling offset in ResetScene.
        /// </summary>
        public TeamStrategyBehaviour()
        {
            _playerSpecializations = new Dictionary<string, ESpecializationType>
            {
                { "Bowling", ESpecializationType.Bowling },
                { "Batting", ESpecializationType.Batting },
                { "Fielding", ESpecializationType.Fielding },
                { "Keeping", ESpecializationType.Keeping }
            };

            _lightColor = new Color(1f, 1f, 1f);
            _darkColor = new Color(0.255f, 0.847f, 0.828f);
            _currentContentType = ESidePanelContentType.BowlerInfo;
        }

        /// <summary>
        /// EndScene hands the callback to the scrolling controller, which runs it once the rows are
        /// hidden.
        /// </summary>
        public override void FinishScene(Action callback)
        {
            EndScene(callback);
        }

        /// <summary>
        /// Must run before any other handler, since _parentSubState and _uiScrollingController are
        /// first assigned here.
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<TeamStrategyState>();

            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(this.gameObject);
        }

        /// <summary>
        /// Builds one bowler item per true flag, using the index into _userPlayers, and 11 batting
        /// items with aggression taken from _playersOrder.
        /// </summary>
        public void OnSaveClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            var selectedBowlers = new List<TacticsItem>();
            for (int i = 0; i < _selectedBowlers.Length; i++)
                if (_selectedBowlers[i])
                    selectedBowlers.Add(new TacticsItem { PlayerId = _userPlayers[i].PlayerId });

            var tacticsItems = new TacticsItem[cMaxPlayerLimit];
            for (int i = 0; i < cMaxPlayerLimit; i++)
                tacticsItems[i] = new TacticsItem { PlayerId = _playersOrder[i].PlayerId, PlayerAggression = _playersOrder[i].Aggression };

            // Saves run in sequence through nested callbacks: batsmen first, then bowlers from its
            // success callback, then the strategy. Each request reports errors through
            // ProcessError.
            SaveBatsmen(tacticsItems, () => SaveBowlers(selectedBowlers.ToArray(), SaveStrategy));
        }

        public void OnDragEnded()
        {
            _uiScrollingController.OnDragEnded();
        }

        public void OnElementButtonDown()
        {
            _uiScrollingController.OnUiElementDown();
        }

        public void OnElementButtonUp()
        {
            _uiScrollingController.OnUiElementUp();
        }

        public void OnArrowButtonClicked(bool left)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        /// <summary>
        /// Ignores a click on the already active filter and any click before StartScene. Otherwise
        /// it hides the rows and rebuilds them for the new filter.
        /// </summary>
        public void OnFilterToggleClicked(int index)
        {
            if (index == _currentFilterIndex || !_sceneReseted)
                return;

            _currentFilterIndex = index;

            StartCoroutine(SwitchElementFilter());
        }

        public void OnDrag(BaseEventData data)
        {
            _uiScrollingController.OnDrag(data);
        }

        /// <summary>
        /// Called by the scrolling controller through EventProcessors. Showing scales the shadow in
        /// at alpha 0.4, and hiding scales it out at alpha 0.
        /// </summary>
        public void ProcessShadow(bool show)
        {
            var shadowAlpha = show ? cShadowCoefficient : 0;

            _parentSubState.UiAnimationControllerBase.ScaleObject(_shadowImage, cAnimationTime, show);
            _parentSubState.UiAnimationControllerBase.FadeObject(_shadowImage, cAnimationTime, shadowAlpha);
        }

        /// <summary>
        /// Keeps the batting and bowling toggles exclusive. Index 0 selects the batting filter and
        /// any other index selects bowling, and both paths animate the switch through
        /// ShowBatsmanOrder.
        /// </summary>
        public void OnStrategyStateToggleClick(int index)
        {
            if (!_sceneReseted)
                return;

            _parentSubState.SoundController.PlayButtonClickSound();

            _battingToggle.SetValue(index == cBattingIndex);
            _bowlingToggle.SetValue(index != cBattingIndex);

            if (index == cBattingIndex)
            {
                _currentFilterIndex = cBattingIndex;

                ShowBatsmanOrder();
            }
            else
            {
                _currentFilterIndex = cBowlingIndex;

                ShowBatsmanOrder();
            }
        }

        /// <summary>
        /// Called by the scrolling controller for each visible row. index is the pooled slot and
        /// contentIndex is the data row, so the label is contentIndex + 1; for example, content 0
        /// shows "1.".
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex)
        {
            var batsmanElement = _elementUiComponents[index] as UiElementStrategy;

            if (batsmanElement == null)
                return;

            batsmanElement.Position.text = Convert.ToString(contentIndex + 1 + ".");

            if (_currentFilterIndex == cBattingIndex)
            {
                // In batting, the first row cannot move up and the last row cannot move down.
                // ProcessPlayerArrowClick checks these interactable flags.
                batsmanElement.UpButton.interactable = contentIndex != 0;
                batsmanElement.DownButton.interactable = contentIndex != _playersOrder.Length - 1;

                var player = _playersOrder[contentIndex];
                Helper.Gui.SetTextWithEllipsisByPreferredWith(batsmanElement.Name, player.FullName.Length > cNameLengthLimit ? player.ShortName : player.FullName);
            }

            if (_currentFilterIndex == cBowlingIndex)
            {
                // Bowling rows read UserPlayers directly, matching the index order of
                // _selectedBowlers.
                var player = _parentSubState.UserGameDataController.UserPlayers[contentIndex];
                Helper.Gui.SetTextWithEllipsisByPreferredWith(batsmanElement.Name, player.FullName.Length > cNameLengthLimit ? player.ShortName : player.FullName);
                batsmanElement.SelectToggle.isOn = _selectedBowlers[contentIndex];
            }

            if (_currentFilterIndex == cTacticsIndex)
            {
                batsmanElement.Name.text = _parentSubState.UserGameDataController.FieldingStrategies[contentIndex].Name;
                // Ticks the strategy whose id matches _selectedStrategy. An unknown id falls back
                // to index 0.
                batsmanElement.SelectToggle.isOn = contentIndex == GetStrategyIndexById(_selectedStrategy);
            }

            // After a non-arrow click, only the element showing _selectedIndex is highlighted and
            // every other element is cleared, because pooled elements show different rows while
            // scrolling.
            if (_lastClickEvent != EStrategyClickEvent.ArrowDown && _lastClickEvent != EStrategyClickEvent.ArrowUp)
            {
                if (_selectedIndex == contentIndex)
                    SelectElement(index);
                else
                    SetSelectedElement(false, batsmanElement.UiGameObject);
            }
            else
            {
                // After an arrow swap, the highlight follows the moved row into the next slot: up
                // uses index - 1 and down uses index + 1, clamped to the content range. With five
                // pooled rows, Down on slot 2 highlights slot 3, while Down on slot 3 gives 4,
                // which is not below 4, so the element is only cleared.
                if (_selectedIndex == contentIndex)
                {
                    int elementIndex = _lastClickEvent == EStrategyClickEvent.ArrowUp ? (index - 1) : (index + 1);
                    elementIndex = Mathf.Clamp(elementIndex, 0, _uiScrollingController.ContentCount - 1);
                    if (elementIndex >= _elementUiComponents.Count - 1)
                        SetSelectedElement(false, batsmanElement.UiGameObject);
                    else
                        SelectElement(elementIndex);
                }
            }
        }

        /// <summary>
        /// Called by the scrolling controller after OnClick. It first updates the side panel from
        /// _currentContentType, then performs the pending click event, then highlights slot index
        /// and stores contentIndex as the selected row.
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
                    _strategyPanel.SetPlayerInfo(_parentSubState.UserGameDataController.UserPlayers[contentIndex]);
                    break;
                case ESidePanelContentType.FieldStrategy:
                    _strategyPanel.SetStrategyInfo(_parentSubState.UserGameDataController.FieldingStrategies[contentIndex]);
                    break;
            }

            switch (_currentClickEvent)
            {
                case EStrategyClickEvent.None:
                    break;

                case EStrategyClickEvent.ArrowDown:
                    EnableInputLock(true);
                    // The direction flag is false for down and true for up. SwapIndexes runs on
                    // completion to swap the data and unlock input.
                    _uiScrollingController.SwapUiElements(index, false, _parentSubState.UiAnimationControllerV2, SwapIndexes);
                    break;

                case EStrategyClickEvent.ArrowUp:
                    EnableInputLock(true);
                    _uiScrollingController.SwapUiElements(index, true, _parentSubState.UiAnimationControllerV2, SwapIndexes);
                    break;

                case EStrategyClickEvent.ToggleBowlers:
                    // Flips the bowler flag and redraws the visible rows so their toggles match.
                    _selectedBowlers[contentIndex] = !_selectedBowlers[contentIndex];
                    _uiScrollingController.SetUiElementText(false, false);
                    break;

                case EStrategyClickEvent.ToggleTactics:
                    _selectedStrategy = _parentSubState.UserGameDataController.FieldingStrategies[contentIndex].StrategyId;
                    _strategyPanel.SetStrategyInfo(_parentSubState.UserGameDataController.FieldingStrategies[contentIndex]);
                    _uiScrollingController.SetUiElementText(false, false);
                    break;
            }
            // OnSetUiElementText reads _lastClickEvent during redraws to move the highlight after
            // an arrow swap.
            _lastClickEvent = _currentClickEvent;
            _currentClickEvent = EStrategyClickEvent.None;

            SelectElement(index);
            _selectedIndex = contentIndex;
        }

        public void OnArrowUpClicked(BaseEventData data)
        {
            ProcessPlayerArrowClick(data, EStrategyClickEvent.ArrowUp);
        }

        public void OnArrowDownClicked(BaseEventData data)
        {
            ProcessPlayerArrowClick(data, EStrategyClickEvent.ArrowDown);
        }

        /// <summary>
        /// Acts only in the bowling (1) or tactics (2) filter. If the clicked object sits under a
        /// Toggle, the toggle's parent becomes the selected object so the controller gets the row,
        /// not the toggle.
        /// </summary>
        public void OnToggleClicked(BaseEventData data)
        {
            if (_currentFilterIndex == 1)
                _currentClickEvent = EStrategyClickEvent.ToggleBowlers;
            else if (_currentFilterIndex == 2)
                _currentClickEvent = EStrategyClickEvent.ToggleTactics;
            else
                return;

            var originalToggle = data.selectedObject.GetComponentInParent<Toggle>();
            if (originalToggle != null)
                data.selectedObject = originalToggle.gameObject.transform.parent.gameObject;
            OnClick(data);
        }

        /// <summary>
        /// Resolves the row: when the selected object is missing or not tagged
        /// "UIScrollingElement", it uses the raw pressed object, or its parent if that carries the
        /// tag.
        /// </summary>
        public void OnClick(BaseEventData data)
        {
            if (data.selectedObject == null || (data.selectedObject != null && !string.Equals(data.selectedObject.tag, "UIScrollingElement")))
            {
                var pointerData = data as PointerEventData;
                if (pointerData != null)
                {
                    if (string.Equals(pointerData.rawPointerPress.tag, "UIScrollingElement"))
                        data.selectedObject = pointerData.rawPointerPress;
                    else if (string.Equals(pointerData.rawPointerPress.transform.parent.tag, "UIScrollingElement"))
                        data.selectedObject = pointerData.rawPointerPress.transform.parent.gameObject;
                }
            }

            if (_currentFilterIndex == 0)
                _currentContentType = ESidePanelContentType.BatsmanInfo;

            // In bowling and tactics every row click becomes a toggle event, so clicking anywhere
            // on a row flips or selects it.
            if (_currentFilterIndex == 1)
            {
                _currentContentType = ESidePanelContentType.BowlerInfo;
                _currentClickEvent = EStrategyClickEvent.ToggleBowlers;
            }

            if (_currentFilterIndex == 2)
            {
                _currentContentType = ESidePanelContentType.FieldStrategy;
                _currentClickEvent = EStrategyClickEvent.ToggleTactics;
            }

            // The controller calls back into OnUiElementClicked.
            _uiScrollingController.OnUiElementClicked(data);
        }

        /// <summary>
        /// Caches the user's players and shows the splash screen while strategies refresh. On
        /// success OnStrategyUpdated continues the setup, and on failure ProcessError hides the
        /// splash.
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();

            _userPlayers = _parentSubState.UserGameDataController.UserPlayers;
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            _parentSubState.UserGameDataController.Game.UpdateFieldingStrategies(OnStrategyUpdated, ProcessError);
        }

        /// <summary>
        /// Locks input in any scroll state other than Idle or ContentOpened. Because it acts only
        /// when that result changes, explicit EnableInputLock calls elsewhere hold until the next
        /// state change.
        /// </summary>
        protected void Update()
        {
            var idleAnimation = _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Idle
                      || _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.ContentOpened;

            if (_isIdleAnimation == idleAnimation)
                return;

            _isIdleAnimation = idleAnimation;
            EnableInputLock(!_isIdleAnimation);
        }
        #endregion
        #region Local functions
        /// <summary>
        /// Each loader calls its callback on both success and failure, so ResetScene and StartScene
        /// still run when a saved default cannot be read.
        /// </summary>
        private void OnStrategyUpdated(ServerApiData.FieldingStrategy fieldingStrategy)
        {
            UpdateBatsmenOrder(() =>
            UpdateSelectedBowlers(() =>
            UpdateSelectedStrategy(() =>
            ResetScene(StartScene))));
        }

        /// <summary>
        /// Completion callback of SwapUiElements. It unlocks input and swaps the two entries in
        /// _playersOrder so the data matches the swapped rows.
        /// </summary>
        private void SwapIndexes(int currentIndex, int newIndex)
        {
            EnableInputLock(false);

            var item = _playersOrder[currentIndex];
            _playersOrder[currentIndex] = _playersOrder[newIndex];
            _playersOrder[newIndex] = item;
        }

        /// <summary>
        /// In filter 0 the toggle panel scales out, the sequence text fades in and the batting
        /// separator scales in once the rows are hidden. Otherwise the toggle panel scales in, the
        /// text fades out and the bowling separator scales in.
        /// </summary>
        private void ShowBatsmanOrder(Action callback = null)
        {
        	var notBatting = _currentFilterIndex == 0;
        	var alpha = notBatting ? 1 : 0;

        	StartCoroutine(SwitchElementFilter(() =>
        		{
					_parentSubState.UiAnimationControllerBase.ScaleObject(_togglePanel, cAnimationTime, !notBatting, false, callback);
					_parentSubState.UiAnimationControllerBase.FadeObject(_sequenceText, cAnimationTime, alpha);

					var battingObject = notBatting ? _battingSeparator : _bowlingSeparator;
					_parentSubState.UiAnimationControllerBase.ScaleObject(battingObject, cAnimationTime, true);
        		}));

			// The other separator scales out at once, without waiting for the rows to hide.
			var bowlingObject = notBatting ? _bowlingSeparator : _battingSeparator;
			_parentSubState.UiAnimationControllerBase.ScaleObject(bowlingObject, cAnimationTime, false);

            // Entering a non-batting filter resets the sub toggles to bowlers on and tactics off.
            if (!notBatting)
            {
                _bowlersToggle.SetValue(true);
                _tacticsToggle.SetValue(false);
            }


            var firstPlayer = _currentFilterIndex == 0 ? (PlayerInfo)_playersOrder[0] : _parentSubState.UserGameDataController.UserPlayers[0];
            _strategyPanel.SetPlayerInfo(firstPlayer);
        }

        /// <summary>
        /// Passes the colours, callbacks, timings and the current element list to the scrolling
        /// controller. contentCount is the number of data rows, and FillElementData must run first
        /// so the list is current.
        /// </summary>
        private void InitializeBehaviourData(int contentCount)
        {
            _textColors = new Color[] {
                Color.white,
                Color.black };

            _buttonColors = new Color[] {
                _darkColor,
                _lightColor,
            };

            var eventProcessors = new EventProcessors
            {
                OnUiElementClicked = OnUiElementClicked,
                OnSetUiElementText = OnSetUiElementText,
                ProcessShadow = ProcessShadow
            };

            var animationData = new InitAnimationData(cMoveTime, cMoveTime, cAnimationDelay, cMoveTime, cUiOverlapModifier);
            var colorData = new InitColorData(_buttonColors, _textColors);
            var scrollingData = new InitScrollingData(_canvas, _canvasScaler, _parentSubState.UiAnimationControllerV2, _parentSubState.SoundController, ScaledScreenSize);
            var elementData = new InitUiElementData(_elementUiComponents, _tempContentPanel, null, _startPosForElements, _elementButtonHeight, contentCount);

            _uiScrollingController.InitUiScrollingController(animationData, elementData, scrollingData, colorData, eventProcessors, false, false, true, false, false, false, true);
        }

        /// <summary>
        /// Rebuilds five fresh UiElementStrategy wrappers. Moving each one to first sibling in turn
        /// leaves them in reverse order at the top of the hierarchy.
        /// </summary>
        private void FillElementData()
        {
            _elementUiComponents = new List<IUIScrollingElement>();

            for (int i = 0; i < 5; i++)
            {
                var element = new UiElementStrategy(_elemButtons[i]);
                element.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(element);
            }
        }

        /// <summary>
        /// Starts from a shallow copy of _userPlayers, so aggression values written below land on
        /// the shared PlayerInfo objects.
        /// </summary>
        private void UpdateBatsmenOrder(Action callback)
        {
            _playersOrder = (PlayerInfo[])_userPlayers.Clone();
            _parentSubState.UserGameDataController.DefaultSettings.GetDefaultBatsmenOrder(items =>
            {
                // For each of the first 11 saved entries, the matching player is moved to position
                // i and unknown ids are skipped. For example, a saved order starting 7, 3 puts
                // player 7 first and player 3 second. On failure the copied order stays as it is.
                if (items != null && items.DefaultBatsmenOrder.Length > 0)
                {
                    var tempUserPlayers = new List<PlayerInfo>(_userPlayers);
                    for (int i = 0; i < cMaxPlayerLimit; i++)
                    {
                        var player = GetPlayerWithId(items.DefaultBatsmenOrder[i].PlayerId);
                        if (player != null)
                        {
                            player.Aggression = items.DefaultBatsmenOrder[i].PlayerAggression;
                            tempUserPlayers.Remove(player);
                            tempUserPlayers.Insert(i, player);
                        }
                    }
                    _playersOrder = tempUserPlayers.ToArray();
                }
                callback();
            }, data => callback());
        }

        /// <summary>
        /// A flag is set when the player's id appears anywhere in the saved list. Saved ids that
        /// match no user player are ignored, and on failure all flags stay false.
        /// </summary>
        private void UpdateSelectedBowlers(Action callback)
        {
            _selectedBowlers = new bool[_userPlayers.Length];
            _parentSubState.UserGameDataController.DefaultSettings.GetDefaultBowlers(items =>
            {
                if (items != null && items.DefaultBowlers.Length > 0)
                {
                    for (int i = 0; i < _selectedBowlers.Length; i++)
                    {
                        for (int j = 0; j < items.DefaultBowlers.Length; j++)
                        {
                            if (_userPlayers[i].PlayerId == items.DefaultBowlers[j].PlayerId)
                                _selectedBowlers[i] = true;
                        }
                    }
                }
                callback();
            }, data => callback());
        }

        /// <summary>
        /// Stores the saved strategy id. On failure _selectedStrategy keeps its previous value.
        /// </summary>
        private void UpdateSelectedStrategy(Action callback)
        {
            _parentSubState.UserGameDataController.DefaultSettings.GetDefaultStrategy(strategy =>
            {
                _selectedStrategy = strategy.DefaultTacticsId;
                callback();
            }, data => callback());
        }

        /// <summary>
        /// Linear search over _userPlayers. Returns null when the id is absent, and callers skip
        /// such entries.
        /// </summary>
        private PlayerInfo GetPlayerWithId(int playerId)
        {
            foreach (var item in _userPlayers)
                if (item.PlayerId == playerId)
                    return item;

            return null;
        }

        /// <summary>
        /// Locks input and clears _lastClickEvent so the next redraw does not apply the arrow
        /// highlight logic. It then hides the rows, first closing any open row content.
        /// </summary>
        private IEnumerator SwitchElementFilter(Action afterElementsHidden = null)
        {
            EnableInputLock(true);

            _lastClickEvent = EStrategyClickEvent.None;

            Action reassignUiElements = () => _uiScrollingController.ShowUiElements(false, true, true, true, () =>
            {
                if (afterElementsHidden != null)
                    afterElementsHidden();

                // Once the rows are hidden, this sets the text width for the new filter, selects
                // row 0 and starts rebuilding the rows.
                if (_currentFilterIndex == 0)
                    SetUiElementTextSize(cUiElementTextLengthShort);
                else
                    SetUiElementTextSize(cUiElementTextLengthLong);

                _selectedIndex = 0;
                SelectElement(_selectedIndex);

                if (_currentFilterIndex == 1)
                {
                    // Inside this branch the filter is 1, so the first user player is shown.
                    var player = _currentFilterIndex == 0 ? (PlayerInfo)_playersOrder[0] : _parentSubState.UserGameDataController.UserPlayers[0];
                    _strategyPanel.SetPlayerInfo(player);
                }

                StartCoroutine(ReassignUiElementsData());
            });

            if (_uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.ContentOpened)
                _uiScrollingController.CloseUiElementContent(reassignUiElements);
            else
                reassignUiElements();

            // Waits until the end of the frame before playing the disappear sound.
            yield return new WaitForEndOfFrame();
            _parentSubState.SoundController.PlayWindowDisappearSound();
        }

        /// <summary>
        /// Waits one animation step, rebuilds the rows for the current filter and reinitialises the
        /// controller with the strategy count for tactics or the player count otherwise. It then
        /// fades the rows to zero and shows them, unlocking input once they appear.
        /// </summary>
        private IEnumerator ReassignUiElementsData()
        {
            yield return new WaitForSeconds(cAnimationTime);
            FillElementData();

            ProcessObjectSwitching(_currentFilterIndex);

            foreach (var item in _elemButtons)
                item.ElementGo.transform.localScale = Vector3.one;

            var contentCount = _currentFilterIndex == cTacticsIndex ? _parentSubState.UserGameDataController.FieldingStrategies.Length : _parentSubState.UserGameDataController.UserPlayers.Length;
            InitializeBehaviourData(contentCount);
            _uiScrollingController.SetUiElementText(false, false);

            _uiScrollingController.FadeUiElementGroup(0, 0, 0, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.ShowUiElements(true, true, false, true, () => EnableInputLock(false));
        }
        
        /// <summary>
        /// The filter index is cast straight to EStrategyPanelState, so that enum's values must
        /// line up with 0, 1 and 2.
        /// </summary>
        private void ProcessObjectSwitching(int index, Action callback = null)
        {
            var isBattingState = index == 0;
            
            _strategyPanel.SetPanelState((EStrategyPanelState)_currentFilterIndex, null, null);
            
            if (_currentFilterIndex == 2)
            {
                // In tactics the panel shows the selected strategy. GetStrategyById returns null
                // for an unknown id.
                var fieldingStrategy = GetStrategyById(_selectedStrategy);
                _strategyPanel.SetStrategyInfo(fieldingStrategy);
            }

            // Batting rows show only the arrow buttons, and bowling and tactics rows show only the
            // toggle.
            foreach (var item in _elementUiComponents)
            {
                var strategy = item as UiElementStrategy;
                
                if(strategy != null)
                {
	                strategy.DownButton.gameObject.SetActive(isBattingState);
	                strategy.UpButton.gameObject.SetActive(isBattingState);
	                strategy.SelectToggle.gameObject.SetActive(!isBattingState);
                }
            }
        }

        /// <summary>
        /// Lays out every element before StartScene animates the screen in, and leaves the scene
        /// marked not ready.
        /// </summary>
        private void ResetScene(Action callback = null)
        {
            _sceneReseted = false;
            _strategyPanel.ResetPanel();
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            SetUiElementTextSize(cUiElementTextLengthShort);

            // Listeners and the group are detached while the toggles are set, so no onValueChanged
            // handler fires and the group does not enforce its rule. Everything is restored
            // afterwards.
            var group = _battingToggle.group;
            var battingToggleEvent = _battingToggle.onValueChanged;
            var bowlingToggleEvent = _bowlingToggle.onValueChanged;
            _battingToggle.onValueChanged = new Toggle.ToggleEvent();
            _bowlingToggle.onValueChanged = new Toggle.ToggleEvent();
            _battingToggle.group = null;
            _bowlingToggle.group = null;
            _battingToggle.isOn = false;
            _bowlingToggle.isOn = true;
            _battingToggle.group = group;
            _bowlingToggle.group = group;
            _battingToggle.onValueChanged = battingToggleEvent;
            _bowlingToggle.onValueChanged = bowlingToggleEvent;

            _currentFilterIndex = cBowlingIndex;

            foreach (var item in _elemButtons)
                item.ElementGo.transform.localScale = Vector3.one;

            // Places the top image above its final position; ShowPanels later moves it to y = 1.
            var fadingPanelYStart = 1f + _parentSubState.UiAnimationControllerBase.GetObjectSize(_topImage).y;
            _elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_elemButtons[0].ElementGo).y;
            var separatorObject = _currentFilterIndex == cBattingIndex ? _battingSeparator : _bowlingSeparator;
            // _currentContentType starts as BowlerInfo, so the first layout uses the bowling
            // offset.
            var multiplier = _currentContentType == ESidePanelContentType.BatsmanInfo ? cBattingUiElementOffset : cBowlingUiElementOffset;
            _startPosForElements = _parentSubState.UiAnimationControllerBase.GetObjectPosition(separatorObject).y - multiplier;

            FillElementData();

            _elementsPosition = new float[_elemButtons.Length];
            // Row slots step down by DragLimit. For example, start 0.8 and height 0.1 give 0.8,
            // 0.7024 and 0.6048.
            for (int i = 0; i < _elementsPosition.Length; i++)
                _elementsPosition[i] = _startPosForElements - i * DragLimit;

            InitializeBehaviourData(_playersOrder.Length);

            _uiScrollingController.SetObjectPosition(_topImage.transform, _parentSubState.UiAnimationControllerBase.GetObjectPosition(_topImage).x, fadingPanelYStart);

            var horizontalPosition = CalculatePosition(cLeftBorderOffset, 1);

            SetObjectPosition(_buttonsPanel.gameObject, horizontalPosition);

            for (int i = 0; i < _elemButtons.Length; i++)
            {
                // Positions are relative to the first slot, so slot i sits at -i × DragLimit.
                var verticalPosition = _elementsPosition[i] - _startPosForElements;
                _uiScrollingController.SetObjectPosition(_elemButtons[i].ElementGo.transform, horizontalPosition, verticalPosition);
            }

            SetObjectPosition(_battingSeparator, horizontalPosition);
            SetObjectPosition(_bowlingSeparator, horizontalPosition);
            SetObjectPosition(_sequenceText, horizontalPosition);
            SetObjectPosition(_togglePanel, horizontalPosition);
            SetObjectPosition(_shadowImage, horizontalPosition);

            // Rows start fully transparent until SwitchElementFilter reveals them.
            _uiScrollingController.FadeUiElementGroup(0, 0, 0, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.SetUiElementText(false, false);

            if (callback != null)
                callback();
        }

        /// <summary>
        /// Changes only the horizontal viewport position and keeps the object's current y.
        /// </summary>
        private void SetObjectPosition(GameObject objectToSetPosition, float horizontalPosition)
        {
            var verticalPosition = _parentSubState.UiAnimationControllerBase.GetObjectPosition(objectToSetPosition);
            _parentSubState.UiAnimationControllerBase.SetObjectViewportPos(objectToSetPosition, horizontalPosition, verticalPosition.y);
        }

        /// <summary>
        /// Marks the scene ready, slides the panels in and configures the rows for the bowling
        /// filter. It then highlights row 0 and starts the filter switch that builds and reveals
        /// the rows, which locks input again until they appear.
        /// </summary>
        private void StartScene()
        {
            _sceneReseted = true;
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
            EnableInputLock(true);
            ShowPanels(true);

            _currentFilterIndex = cBowlingIndex;
            EnableInputLock(false);

            ProcessObjectSwitching(_currentFilterIndex);

            var uiController = _parentSubState.UiAnimationControllerV2;
            uiController.ScaleObject(_nextButton, cAnimationTime, true);
            uiController.ScaleObject(_bowlingSeparator, cAnimationTime, true);
            uiController.ScaleObject(_togglePanel, cAnimationTime, true);
            uiController.FadeObject(_sequenceText, cAnimationTime, 0f);

            _strategyPanel.SetPlayerInfo(_parentSubState.UserGameDataController.UserPlayers[0]);
            _selectedIndex = 0;
            SelectElement(_selectedIndex);

            StartCoroutine(SwitchElementFilter());

            AppRoot.LogScreen("Team_strategy");
        }

        /// <summary>
        /// Showing moves the strategy panel to the centre and the top image to the top edge. Hiding
        /// moves the panel to x = 2, off the right side, and the top image off the left. The
        /// callback is attached to the panel's move.
        /// </summary>
        private void ShowPanels(bool show, Action callback = null)
        {
        	if(show)
        	{
	            _parentSubState.UiAnimationControllerV2.MoveObject(_strategyPanel.gameObject, cAnimationTime, cHorizontalCenter, cHorizontalCenter, callback);
	            _parentSubState.UiAnimationControllerV2.MoveObject(_topImage, cAnimationTime, cHorizontalCenter, 1f);
			}
			else
			{
				_parentSubState.UiAnimationControllerV2.MoveObject(_strategyPanel.gameObject, cAnimationTime, cOutOfScreenPosition, cHorizontalCenter, callback);
	            _parentSubState.UiAnimationControllerV2.MoveObjectOutOfScreen(_topImage, cAnimationTime, UiAnimationController.EMoveDirection.Left);
			}
        }

        /// <summary>
        /// Blocks scroll input, hides the buttons, separators and waiting panel, and slides the
        /// panels out. callback runs after the rows finish hiding.
        /// </summary>
        private void EndScene(Action callback = null)
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.BlockInput;
            EnableInputLock(true);

            _parentSubState.UiAnimationControllerV2.ScaleObject(_nextButton, cAnimationTime, false);
            _parentSubState.UiAnimationControllerV2.ScaleObject(_togglePanel, cAnimationTime, false);
            _parentSubState.UiAnimationControllerBase.FadeObject(_sequenceText, cAnimationTime, 0);

            var separatorObject = _currentFilterIndex == cBowlingIndex ? _bowlingSeparator : _battingSeparator;
            
            _parentSubState.UiAnimationControllerBase.ScaleObject(separatorObject, cAnimationTime, false);
            _parentSubState.UiAnimationControllerV2.ScaleObject(_waitingPanel, cAnimationTime, false);

            var separator = _currentContentType == ESidePanelContentType.BatsmanInfo ? _battingSeparator : _bowlingSeparator;
            _parentSubState.UiAnimationControllerV2.ScaleObject(separator, cAnimationTime, false);

            ShowPanels(false);

            _uiScrollingController.ShowUiElements(false, true, true, true, callback);
        }

        private void SaveBatsmen(TacticsItem[] data, Action callback)
        {
            _parentSubState.UserGameDataController.DefaultSettings.SaveDefaultBatsmenOrder(data, callback, ProcessError);
        }

        private void SaveBowlers(TacticsItem[] data, Action callback)
        {
            _parentSubState.UserGameDataController.DefaultSettings.SaveDefaultBowlers(data, callback, ProcessError);
        }

        private void SaveStrategy()
        {
            // The success result is not used. Errors go to ProcessError like the other saves.
            _parentSubState.UserGameDataController.DefaultSettings.SaveDefaultStrategy(_selectedStrategy, data => { }, ProcessError);
        }

        private FieldingStrategyInfo GetStrategyById(int id)
        {
            foreach (var item in _parentSubState.UserGameDataController.FieldingStrategies)
                if (item.StrategyId == id)
                    return item;

            return null;
        }

        /// <summary>
        /// Returns 0 when the id is not found, so the first strategy is ticked as a fallback.
        /// </summary>
        private int GetStrategyIndexById(int id)
        {
            for (int i = 0; i < _parentSubState.UserGameDataController.FieldingStrategies.Length; i++)
                if (_parentSubState.UserGameDataController.FieldingStrategies[i].StrategyId == id)
                    return i;

            return 0;
        }

        /// <summary>
        /// Hides the splash so the screen is not left covered, then shows the request's error text.
        /// </summary>
        private void ProcessError(RequestErrorData data)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _parentSubState.AppTools.MessageBox(data.ErrorDescription);
        }

        /// <summary>
        /// Locking activates the fading panel and puts it second to last so it covers the rows.
        /// Unlocking also moves it to first sibling, below the other elements.
        /// </summary>
        private void EnableInputLock(bool enable)
        {
            _fadingPanel.SetActive(enable);

            if (enable)
            {
                var siblingIndex = _fadingPanel.transform.parent.childCount + cFadingPositionOrderModifier;
                _fadingPanel.transform.SetSiblingIndex(siblingIndex);
            }
            else
            {
                _fadingPanel.transform.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// Changes only the width of each text's sizeDelta and keeps its height.
        /// </summary>
        private void SetUiElementTextSize(float size)
        {
            foreach (var item in _uiElementTexts)
            {
                var textElement = item.GetComponent<RectTransform>();
                textElement.sizeDelta = new Vector2(size, textElement.sizeDelta.y);
            }
        }

        /// <summary>
        /// Ignores clicks on a disabled arrow, checked through the Button on pointerEnter.
        /// Otherwise it sets the pending event and dispatches through OnClick.
        /// </summary>
        private void ProcessPlayerArrowClick(BaseEventData data, EStrategyClickEvent clickEvent)
        {
            var pointerData = data as PointerEventData;
            if (pointerData != null)
            {
                var button = pointerData.pointerEnter.GetComponent<Button>();
                if ((button != null) && !button.interactable)
                    return;
            }

            _currentClickEvent = clickEvent;
            OnClick(data);
        }

        /// <summary>
        /// Clears the previous highlight before highlighting the pooled slot, so only one row
        /// appears selected.
        /// </summary>
        private void SelectElement(int elementIndex)
        {
            if (_previousScrollingElement != null)
                SetSelectedElement(false, _previousScrollingElement.UiGameObject);
            SetSelectedElement(true, _elementUiComponents[elementIndex].UiGameObject);
            _previousScrollingElement = _elementUiComponents[elementIndex];
        }

        /// <summary>
        /// Swaps both the sprite and the material between the selected and deselected pair.
        /// </summary>
        private void SetSelectedElement(bool isSelected, GameObject element)
        {
            var image = element.GetComponent<Image>();
            image.sprite = isSelected ? _selectedPlayerSprite : _deselectedPlayerSprite;
            image.material = isSelected ? _selectedPlayerMaterial : _deselectedPlayerMaterial;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Vertical spacing between row slots, used to lay out _elementsPosition.
        /// </summary>
        private float DragLimit { get { return _elementButtonHeight * cUiOverlapModifier; } }
        #endregion
    }
}
