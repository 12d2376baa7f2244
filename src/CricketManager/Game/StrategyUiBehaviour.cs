/*
 * Runs the pre-match strategy screen in two steps, one per innings, where the user orders batsmen,
 * picks bowlers and chooses a fielding strategy. Loading is a chain of callbacks: ResetSceneState
 * fetches players and fielding strategies, OnStrategiesUpdated refreshes players that need it,
 * ResetScene copies the squad and asks for default bowlers, and OnBowlersUpdated lays out the rows
 * before StartScene shows them. A scrolling controller owns the visible rows and calls back into
 * OnUiElementClicked, OnSetUiElementText and ProcessShadow, while this class holds what the rows
 * show: _playersOrder, _selectedBowlers and _selectedStrategy, all indexed by content index. Next
 * saves each step to the server, and Update polls a settings timer that, near its end, saves
 * everything and opens a countdown leading into the game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class StrategyUiBehaviour : CricketSceneBehaviour
    {
        #region Logic

        /// <summary>
        /// Filled by StartScene with an innings word and a side word, giving one top-panel line for
        /// each step.
        /// </summary>
        private const string cTopPanelFormat = "IN THE {0} INNINGS YOU PLAY FOR {1} TEAM";
        private const string cFirstInning = "FIRST";
        private const string cSecondInning = "SECOND";

        /// <summary>
        /// Seconds left on the settings timer at or below which ProcessTimer stops waiting and
        /// saves the settings.
        /// </summary>
        private const float cCountdownTime = 3f;

        /// <summary>
        /// Gap subtracted from the separator's y position to get the y of the first row.
        /// </summary>
        private const float cUiElementOffset = 0.025f;

        private const float cAnimationDelay = 0.05f;
        private const float cAnimationTime = 0.1f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;

        /// <summary>
        /// Fraction of a row's height used as the vertical step between rows, so neighbouring rows
        /// overlap slightly; see DragLimit.
        /// </summary>
        private const float cUiOverlapModifier = 0.965f;
        private const float cShadowCoefficient = 0.4f;

        private const float cWaitFadingAmount = 0.6f;
        private const float cWaitAnimationTime = 0.5f;

        /// <summary>
        /// X position passed to MoveObject for the strategy panel when ShowPanels hides it, against
        /// cHorizontalCenter when shown.
        /// </summary>
        private const float cOutOfScreenPosition = 2f;

        /// <summary>
        /// Values of _currentFilterIndex. ProcessObjectSwitching also casts them to
        /// EStrategyPanelState, so that enum's values must line up with 0, 1 and 2.
        /// </summary>
        private const int cBattingIndex = 0;
        private const int cBowlingIndex = 1;
        private const int cTacticsIndex = 2;

        /// <summary>
        /// Number of row slots built for the batting list and for the other lists. FillElementData
        /// reads that many entries of _elemButtons.
        /// </summary>
        private const int cBattingCount = 6;
        private const int cBowlingCount = 5;
        /// <summary>
        /// Added to the fading panel's parent child count, so EnableInputLock puts the panel second
        /// from last among its siblings.
        /// </summary>
        private const int cFadingPositionOrderModifier = -2;
        /// <summary>
        /// Number of batsmen written into a saved order. Both save paths read this many entries of
        /// _playersOrder.
        /// </summary>
        private const int cMaxPlayerLimit = 11;

        private IUiScrolling _uiScrollingController;

        [SerializeField]
        private UnityEngine.Canvas _canvas;

        [SerializeField]
        private UnityEngine.UI.CanvasScaler _canvasScaler;

        [SerializeField]
        private UnityEngine.GameObject _fadingPanel;

        [SerializeField]
        private UnityEngine.GameObject _topImage;

        [SerializeField]
        private UnityEngine.GameObject _togglePanel;

        [SerializeField]
        private UnityEngine.UI.Toggle _bowlersToggle;

        [SerializeField]
        private UnityEngine.UI.Toggle _tacticsToggle;

        [SerializeField]
        private UnityEngine.GameObject _shadowImage;

        [SerializeField]
        private UiElemContainerStrategy[] _elemButtons;

        [SerializeField]
        private SceneStrategyPanel _strategyPanel;

        [SerializeField]
        private UnityEngine.GameObject _tempContentPanel;

        [SerializeField]
        private UnityEngine.GameObject _backButton;

        [SerializeField]
        private UnityEngine.GameObject _nextButton;

        [SerializeField]
        private UnityEngine.GameObject _sequenceText;

        [SerializeField]
        private UnityEngine.Sprite[] _nextButtonSprites;

        [SerializeField]
        private UnityEngine.UI.Text _topPanelText;

        [SerializeField]
        private UnityEngine.GameObject _waitingPanel;

        [SerializeField]
        private UnityEngine.GameObject _battingSeparator;

        [SerializeField]
        private UnityEngine.GameObject _bowlingSeparator;
       
        [SerializeField]
        private Text _timerText;

        [SerializeField]
        [Header("Buttons sprites")]
        private UnityEngine.Sprite _selectedPlayerSprite;

        [SerializeField]
        private UnityEngine.Sprite _deselectedPlayerSprite;

        [SerializeField]
        private UnityEngine.Material _selectedPlayerMaterial;

        [SerializeField]
        private UnityEngine.Material _deselectedPlayerMaterial;

        /// <summary>
        /// Wrappers around the current row slots, rebuilt by FillElementData each time the list
        /// changes and shared with the scrolling controller.
        /// </summary>
        private List<IUIScrollingElement> _elementUiComponents;
        private StrategyUiState _parentSubState;
        /// <summary>
        /// Row y positions: the start position minus i steps of DragLimit, one for each entry of
        /// _elemButtons.
        /// </summary>
        private float[] _elementsPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;
        private UnityEngine.Vector2 _currentScreenSize;
        /// <summary>
        /// Two-entry colour arrays handed to the scrolling controller through InitColorData.
        /// </summary>
        private UnityEngine.Color[] _buttonColors;
        private UnityEngine.Color[] _textColors;
        /// <summary>
        /// The list on show: cBattingIndex, cBowlingIndex or cTacticsIndex.
        /// </summary>
        private int _currentFilterIndex;
        /// <summary>
        /// Batting order shown and reordered by the arrows. It is indexed by content index, while
        /// bowling rows index UserPlayers directly.
        /// </summary>
        private PlayerInfo[] _playersOrder;
        /// <summary>
        /// One flag per entry of UserPlayers, in squad order, set for each player picked to bowl.
        /// </summary>
        private bool[] _selectedBowlers;
        /// <summary>
        /// Zero-based index into FieldingStrategies. It is sent to the server as this value plus
        /// one.
        /// </summary>
        private int _selectedStrategy;
        private string _firstText;
        private string _secondText;
        private ESidePanelContentType _currentContentType = ESidePanelContentType.BatsmanInfo;
        /// <summary>
        /// Action requested by the arrow or toggle just pressed. OnUiElementClicked applies it once
        /// and then clears it to None.
        /// </summary>
        private EStrategyClickEvent _currentClickEvent;
        /// <summary>
        /// Action of the previous click, which OnSetUiElementText uses to decide which row keeps
        /// the highlight after an arrow swap.
        /// </summary>
        private EStrategyClickEvent _lastClickEvent;
        private readonly UnityEngine.Vector3 _buttonScale = new UnityEngine.Vector3(0.5f, 0.5f, 0.5f);
        private readonly UnityEngine.Vector2 _referenceResolution = new UnityEngine.Vector2(2048, 1536);

        /// <summary>
        /// True while the user is on the first step, which picks the top text and the Next button
        /// sprite.
        /// </summary>
        private bool _firstSceneEnabled = true;
        private readonly UnityEngine.Color _lightColor = UnityEngine.Color.white;
        private readonly UnityEngine.Color _darkColor = new UnityEngine.Color(65f / 255f, 216f / 255f, 211f / 255f);
        /// <summary>
        /// False during the first step. OnStrategySaveSuccess sets it after the first save, so the
        /// next save marks the user ready instead of switching steps.
        /// </summary>
        private bool _preparedToSendReadyEvent;

        private IPopupWindow _countdownPopup;
        /// <summary>
        /// Latch that stops ProcessTimer from opening the countdown and saving more than once.
        /// </summary>
        private bool _isReadyToPlay;
        /// <summary>
        /// Player refresh requests still pending. While it is non-zero the filter toggles are
        /// ignored.
        /// </summary>
        private int _playersToUpdateCount;
        /// <summary>
        /// Row slot that holds the highlight now, so SelectElement can clear it before it
        /// highlights another.
        /// </summary>
        private IUIScrollingElement _previousScrollingElement;
        /// <summary>
        /// Content index of the highlighted item, compared against contentIndex as rows are
        /// refilled.
        /// </summary>
        private int _selectedIndex;

        public override void FinishScene(Action callback)
        {
            // Hides the rows, buttons and panels; callback runs when the scrolling controller
            // finishes hiding the rows.
            EndScene(callback);
        }

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();
            // The parent state gives access to every service used below, so this must run before
            // any other handler.
            _parentSubState = GetParentState<StrategyUiState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
            AppRoot.LogScreen("Choose_strategy_first");
        }

        /// <summary>
        /// Starts the load chain behind a splash screen. It loads user players first only when none
        /// are cached, and in both cases it continues with the fielding strategies and then
        /// OnStrategiesUpdated.
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            if (_parentSubState.UserGameDataController.UserPlayers == null)
            {
                _parentSubState.UserGameDataController.Team.UpdateUserPlayers(-1, false, (i) =>
                {
                    _parentSubState.UserGameDataController.Game.UpdateFieldingStrategies(OnStrategiesUpdated);
                });
            }
            else
            {
                _parentSubState.UserGameDataController.Game.UpdateFieldingStrategies(OnStrategiesUpdated);
            }
        }

        // Attached to EventTrigger on drag

        public void OnDragEnded()
        {
            _uiScrollingController.OnDragEnded();
        }

        // Attached to EventTrigger on down

        public void OnElementButtonDown()
        {
            _uiScrollingController.OnUiElementDown();
        }

        // Attached to EventTrigger on up

        public void OnElementButtonUp()
        {
            _uiScrollingController.OnUiElementUp();
        }

        public void OnArrowButtonClicked(bool left)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        public void OnFilterToggleClicked(int index)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // A repeated click on the active filter does nothing. So does any click while player
            // refreshes are pending, because ResetScene has not built the data yet.
            if (index == _currentFilterIndex || _playersToUpdateCount != 0)
            {
                return;
            }
            _currentFilterIndex = index;
            SwitchElementFilter();
        }

        public void OnDrag(BaseEventData data)
        {
            _uiScrollingController.OnDrag(data);
        }

        /// <summary>
        /// Dims behind a dragged row by scaling the shadow image and fading it to
        /// cShadowCoefficient, or back to zero when the drag ends.
        /// </summary>
        public void ProcessShadow(bool show)
        {
            var alpha = show ? cShadowCoefficient : 0f;
            _parentSubState.UiAnimationControllerBase.ScaleObject(_shadowImage, cAnimationTime, show);
            _parentSubState.UiAnimationControllerBase.FadeObject(_shadowImage, cAnimationTime, alpha);
        }

        /// <summary>
        /// Called by the scrolling controller to fill row slot index with item contentIndex. The
        /// label is one-based, so contentIndex 0 shows "1".
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            var currentElement = _elementUiComponents[index] as UiElementStrategy;
            if (currentElement != null)
            {
                currentElement.Position.text = Convert.ToString(contentIndex + 1);

                if (_currentFilterIndex == cBattingIndex)
                {
                    // For batting the first item cannot move up and the last cannot move down. For
                    // example, with 15 players contentIndex 14 has its down arrow off.
                    currentElement.UpButton.interactable = contentIndex != 0;
                    currentElement.DownButton.interactable = contentIndex != _playersOrder.Length - 1;
                    currentElement.Name.text = _playersOrder[contentIndex].DynamicName;
                }
                if (_currentFilterIndex == cBowlingIndex)
                {
                    currentElement.Name.text = _parentSubState.UserGameDataController.UserPlayers[contentIndex].DynamicName;
                    currentElement.SelectToggle.isOn = _selectedBowlers[contentIndex];
                }
                if (_currentFilterIndex == cTacticsIndex)
                {
                    currentElement.Name.text = _parentSubState.UserGameDataController.FieldingStrategies[contentIndex].Name;
                    currentElement.SelectToggle.isOn = contentIndex == _selectedStrategy;
                }

                // Outside an arrow swap, the highlight stays with the item: a slot is highlighted
                // only if it now holds _selectedIndex.
                if (_lastClickEvent != EStrategyClickEvent.ArrowDown && _lastClickEvent != EStrategyClickEvent.ArrowUp)
                {
                    if (_selectedIndex == contentIndex)
                    {
                        SelectElement(index);
                    }
                    else
                    {
                        SetSelectedElement(false, currentElement.UiGameObject);
                    }
                }
                else
                {
                    if (_selectedIndex == contentIndex)
                    {
                        // After a swap the highlight moves to the neighbour slot the item moved
                        // into, clamped to the content range. For example, slot 2 with ArrowDown
                        // gives 3. With 6 slots, a result of 5 or more clears the highlight
                        // instead.
                        var elemIndex = _lastClickEvent == EStrategyClickEvent.ArrowUp ? index - 1 : index + 1;
                        elemIndex = Mathf.Clamp(elemIndex, 0, _uiScrollingController.ContentCount - 1);
                        if (elemIndex >= _elementUiComponents.Count - 1)
                        {
                            SetSelectedElement(false, currentElement.UiGameObject);
                        }
                        else
                        {
                            SelectElement(elemIndex);
                        }
                            
                    }
                }

                
            }
        }

        /// <summary>
        /// Click processor given to the scrolling controller. It first updates the side panel for
        /// the clicked item, then applies any pending arrow or toggle action, and finally moves the
        /// highlight to slot index.
        /// </summary>
        public void OnUiElementClicked(int index, int contentIndex)
        {
            switch (_currentContentType)
            {
                case ESidePanelContentType.BatsmanInfo:
                    _strategyPanel.SetPlayerInfo(_playersOrder[contentIndex]);
                    break;
                case ESidePanelContentType.BowlerInfo:
                    _strategyPanel.SetPlayerInfo(_parentSubState.UserGameDataController.UserPlayers[contentIndex]);
                    break;
                case ESidePanelContentType.FieldStrategy:
                    SetStrategyPoints(contentIndex);
                    break;
            }
            switch (_currentClickEvent)
            {
                case EStrategyClickEvent.None:
                    break;
                case EStrategyClickEvent.ArrowDown:
                    // Input stays locked until the swap animation ends and SwapIndexes unlocks it,
                    // so no second swap can start while one is running.
                    EnableInputLock(true);
                    _uiScrollingController.SwapUiElements(index, false, _parentSubState.UiAnimationControllerV2, SwapIndexes);
                    break;
                case EStrategyClickEvent.ArrowUp:
                    EnableInputLock(true);
                    _uiScrollingController.SwapUiElements(index, true, _parentSubState.UiAnimationControllerV2, SwapIndexes);
                    break;
                case EStrategyClickEvent.ToggleBowlers:
                    // The flag is kept per squad index, so flipping it and redrawing the rows
                    // keeps each toggle with its player.
                    _selectedBowlers[contentIndex] = !_selectedBowlers[contentIndex];
                    _uiScrollingController.SetUiElementText();
                    break;
                case EStrategyClickEvent.ToggleTactics:
                    SetStrategyPoints(contentIndex);
                    _selectedStrategy = contentIndex;
                    _uiScrollingController.SetUiElementText();
                    break;
            }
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
        /// Toggle clicks count only on the bowling and tactics lists. The event target is moved to
        /// the object that holds the toggle, so OnClick can find the tagged row.
        /// </summary>
        public void OnToggleClicked(BaseEventData data)
        {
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
            var parent = data.selectedObject.GetComponentInParent<Toggle>();
            data.selectedObject = parent.gameObject.transform.parent.gameObject;
            OnClick(data);
        }

        /// <summary>
        /// Makes sure the event points at an object tagged UIScrollingElement, using the pressed
        /// object or its parent if needed. It then sets the side panel content for the active list
        /// and hands the click to the scrolling controller.
        /// </summary>
        public void OnClick(BaseEventData data)
        {
            //fix to detect click 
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
            if (_currentFilterIndex == cBowlingIndex)
            {
                _currentContentType = ESidePanelContentType.BowlerInfo;
            }
            if (_currentFilterIndex == cTacticsIndex)
            {
                _currentContentType = ESidePanelContentType.FieldStrategy;
            }

            _uiScrollingController.OnUiElementClicked(data);
        }

        /// <summary>
        /// The first branch saves the batting order. Any other list saves the picked bowlers, and
        /// then OnBowlingOrderSaved saves the strategy. Both paths end in OnStrategySaveSuccess.
        /// </summary>
        public void OnNextButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            AppRoot.LogScreen("Choose_strategy_second");
            if (_currentFilterIndex == 0)
            {
                // Only the first cMaxPlayerLimit entries of the reordered list are sent, so
                // _playersOrder needs at least that many players.
                var playersOrder = new TacticsItem[cMaxPlayerLimit];
                for (var i = 0; i < cMaxPlayerLimit; i++)
                {
                    playersOrder[i] = new TacticsItem
                    {
                        PlayerId = _playersOrder[i].PlayerId,
                        PlayerAggression = _playersOrder[i].Aggression
                    };
                }
                _parentSubState.UserGameDataController.Match.CurrentMatchData.BatsmenOrder = playersOrder;
                _parentSubState.UserGameDataController.Game.SaveMatchBatsmenOrder(playersOrder, OnStrategySaveSuccess, OnRequestFailed);
            }
            else
            {
                var tactics = new List<TacticsItem>();
                // Bowlers are gathered in squad order, one item for each set flag. If no flags are
                // set, an empty array is sent.
                for (var i = 0; i < _parentSubState.UserGameDataController.UserPlayers.Length; i++)
                {
                    if (_selectedBowlers[i])
                    {
                        var item = new TacticsItem
                        {
                            PlayerId = _parentSubState.UserGameDataController.UserPlayers[i].PlayerId
                        };
                        tactics.Add(item);
                    }
                }
                _parentSubState.UserGameDataController.Game.SaveMatchBowlers(tactics.ToArray(), OnBowlingOrderSaved, OnRequestFailed);
            }
        }

        /// <summary>
        /// Returns to the first step. It restores the first Next sprite, hides Back, and clears
        /// _preparedToSendReadyEvent so the next save switches steps again.
        /// </summary>
        public void OnBackButtonClick()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            AppRoot.LogScreen("Choose_strategy_first");
            _nextButton.GetComponent<Image>().sprite = _nextButtonSprites[0];
            _parentSubState.UiAnimationControllerBase.ScaleObject(_backButton, cAnimationTime, false);
            _preparedToSendReadyEvent = false;
            _firstSceneEnabled = true;
            _currentFilterIndex = _parentSubState.IsBattingStrategy ? 0 : 1;
            ShowBatsmanOrder();
        }

        /// <summary>
        /// Starts one finance-info request for each player that needs an update. Only when none are
        /// needed does it build the scene at once. Otherwise OnPlayerInfoUpdated builds it when the
        /// last reply comes in.
        /// </summary>
        private void OnStrategiesUpdated(ServerApiData.FieldingStrategy fieldingStrategy)
        {
            _playersToUpdateCount = 0;
            foreach (var userPlayer in _parentSubState.UserGameDataController.UserPlayers)
            {
                if (userPlayer.IsUpdateRequired)
                {
                    _playersToUpdateCount++;
                    _parentSubState.UserGameDataController.UserFinance.GetFinancePlayerInfo(userPlayer.PlayerId, OnPlayerInfoUpdated,
                        error =>
                        {
                            OnRequestFailed(error);
                            // A failed request still counts down, so one failure cannot leave the
                            // counter above zero and the scene never built.
                            OnPlayerInfoUpdated(null);
                        });
                }
            }
            if (_playersToUpdateCount == 0)
            {
                ResetScene();
            }
            else
            {
                _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            }
        }

        private void OnRequestFailed(RequestErrorData requestErrorData)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _parentSubState.AppTools.MessageBox(requestErrorData.ErrorDescription);
        }

        private void OnPlayerInfoUpdated(ServerApiData.GetFinancePlayerInfo getFinancePlayerInfo)
        {

            // Counts down on success and on failure (null), and builds the scene once all pending
            // replies are in.
            _playersToUpdateCount--;
            if (_playersToUpdateCount <= 0)
            {
                _parentSubState.SplashScreen.HideSceneSplashScreen();
                ResetScene();
            }
        }

        /// <summary>
        /// Ignores a press on an arrow button that is not interactable, such as up on the first
        /// batsman. This keeps disabled arrows from queuing a swap.
        /// </summary>
        private void ProcessPlayerArrowClick(BaseEventData data, EStrategyClickEvent clickEvent)
        {
            var pointerData = data as PointerEventData;
            if (pointerData != null)
            {
                var button = pointerData.pointerEnter.GetComponent<Button>();
                if (button != null && !button.interactable)
                {
                    return;
                }
            }

            _currentClickEvent = clickEvent;
            OnClick(data);
        }

        /// <summary>
        /// Callback after the swap animation. It unlocks input and swaps the two items in
        /// _playersOrder, so the data matches the swapped rows.
        /// </summary>
        private void SwapIndexes(int currentIndex, int newIndex)
        {
            EnableInputLock(false);

            var playersBuf = _playersOrder[currentIndex];
            _playersOrder[currentIndex] = _playersOrder[newIndex];
            _playersOrder[newIndex] = playersBuf;
        }

        /// <summary>
        /// Shows the list for _currentFilterIndex. The rows are hidden and rebuilt, and once they
        /// are hidden the toggle panel, sequence text and batting separator are animated to match.
        /// The side panel and highlight are reset to the first item right away.
        /// </summary>
        private void ShowBatsmanOrder(Action callback = null)
        {
            _topPanelText.text = _firstSceneEnabled ? _firstText : _secondText;
            var showBatting = _currentFilterIndex == cBattingIndex;
            var alpha = _currentFilterIndex == cBattingIndex ? 1f : 0f;

            SwitchElementFilter(
                () =>
                {
                    _parentSubState.UiAnimationControllerBase.ScaleObject(_togglePanel, cAnimationTime, !showBatting, false, callback);
                    _parentSubState.UiAnimationControllerBase.FadeObject(_sequenceText, cAnimationTime, alpha);
                    _parentSubState.UiAnimationControllerBase.ScaleObject(_battingSeparator, cAnimationTime, showBatting);
                });


            var playerInfo = _currentFilterIndex == cBattingIndex
                ? _playersOrder[0]
                : _parentSubState.UserGameDataController.UserPlayers[0];
            _strategyPanel.SetPlayerInfo(playerInfo);
            SelectElement(0);
            _selectedIndex = 0;
        }

        /// <summary>
        /// Fetches fielding strategies from the server again each time, then shows strategy index
        /// in the side panel once the reply arrives.
        /// </summary>
        private void SetStrategyPoints(int index)
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);   
            _parentSubState.UserGameDataController.Game.UpdateFieldingStrategies(
                strategies =>
                {
                    OnStrategiesUpdated(index);
                }, 
                OnRequestFailed);
        }

        private void OnStrategiesUpdated(int index)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            var selectedStrategy = _parentSubState.UserGameDataController.FieldingStrategies[index];
            _strategyPanel.SetStrategyInfo(selectedStrategy);
        }

        /// <summary>
        /// Fits the 2048 by 1536 reference into the screen by the smaller ratio. For example, 1920
        /// by 1080 gives 0.9375 and 0.703, so the factor is 0.703 and the canvas size in reference
        /// units is about 2731 by 1536.
        /// </summary>
        private void AdaptScaleCanvas()
        {
            var scale1 = Screen.height / _referenceResolution.y;
            var scale2 = Screen.width / _referenceResolution.x;

            var minScale = Mathf.Min(scale1, scale2);
            _canvasScaler.scaleFactor = minScale;

            _currentScreenSize = _canvas.pixelRect.size / minScale;
        }

        /// <summary>
        /// Passes timing, colours, canvas and row layout to the scrolling controller. It registers
        /// this class's handlers as the controller's callbacks, with contentCount items to scroll
        /// through.
        /// </summary>
        private void InitializeBehaviourData(int contentCount)
        {
            // The first row sits just under the separator of the list on show: the batting
            // separator for batting, the bowling one otherwise.
            var separator = _currentFilterIndex == cBattingIndex ? _battingSeparator : _bowlingSeparator;
            _startPosForElements = _parentSubState.UiAnimationControllerBase.GetObjectPosition(separator).y - cUiElementOffset;

            _textColors = new Color[] { Color.white, Color.black };
            _buttonColors = new Color[] { _darkColor, _lightColor };
            var eventProcessors = new EventProcessors
            {
                OnUiElementClicked = OnUiElementClicked,
                OnSetUiElementText = OnSetUiElementText,
                ProcessShadow = ProcessShadow
            };
            var animationData = new InitAnimationData(cAnimationTime, cLongAnimationTime, cAnimationDelay, cLongAnimationTime, cUiOverlapModifier);
            var colorData = new InitColorData(_buttonColors, _textColors);
            var scrollingData = new InitScrollingData(_canvas, _canvasScaler,
                _parentSubState.UiAnimationControllerV2, _parentSubState.SoundController, _currentScreenSize);
            var uiElementsData = new InitUiElementData(_elementUiComponents, _tempContentPanel,
                null, _startPosForElements, _elementButtonHeight, contentCount);
            _uiScrollingController.InitUiScrollingController(animationData, uiElementsData, scrollingData, colorData, eventProcessors);
        }

        private void FillElementData()
        {
            // Wraps the first cBattingCount or cBowlingCount entries of _elemButtons. Each one is
            // moved to first sibling, so the final sibling order is reversed and earlier slots are
            // drawn on top of later ones.
            _elementUiComponents = new List<IUIScrollingElement>();
            var elementCount = _currentFilterIndex == cBattingIndex ? cBattingCount : cBowlingCount;
            for (var i = 0; i < elementCount; i++)
            {
                var element = new UiElementStrategy(_elemButtons[i]);
                element.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(element);
            }
        }

        /// <summary>
        /// Locks input and hides the current rows. After they are hidden, the optional callback
        /// runs and then ReassignUiElementsData rebuilds the rows and unlocks input.
        /// </summary>
        private void SwitchElementFilter(Action afterElementsHidden = null)
        {
            EnableInputLock(true);
            _lastClickEvent = EStrategyClickEvent.None;
            _uiScrollingController.ShowUiElements(false, true, true, () =>
            {
                if (afterElementsHidden != null)
                {
                    afterElementsHidden();
                }
                StartCoroutine(ReassignUiElementsData());
            });
        }

        /// <summary>
        /// Waits one animation step, then builds slots for the new list. It resets their scale,
        /// sizes the content as strategies for tactics or players otherwise, refills the text, and
        /// fades the rows in from zero before unlocking.
        /// </summary>
        private IEnumerator ReassignUiElementsData()
        {
            yield return new WaitForSeconds(cAnimationTime);

            FillElementData();
            ProcessObjectSwitching(_currentFilterIndex);

            for (var i = 0; i < _elemButtons.Length; i++)
            {
                _elemButtons[i].ElementGo.transform.localScale = Vector3.one;
            }
            var contentCount = _currentFilterIndex == 2
                ? _parentSubState.UserGameDataController.FieldingStrategies.Length
                : _parentSubState.UserGameDataController.UserPlayers.Length;

            InitializeBehaviourData(contentCount);
            _uiScrollingController.SetUiElementText();
            _uiScrollingController.FadeUiElementGroup(0f, 0f, 0f, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.ShowUiElements(true, true, false, () =>
            {
                EnableInputLock(false);
            });
        }

        /// <summary>
        /// Sets the side panel state from the list index. For tactics it loads and highlights the
        /// chosen strategy. Up and down arrows are shown only for batting, and the select toggle
        /// only for the other lists.
        /// </summary>
        private void ProcessObjectSwitching(int index)
        {
            var toggleState = index == cBattingIndex;

            _strategyPanel.SetPanelState((EStrategyPanelState)_currentFilterIndex);

            if (_currentFilterIndex == cTacticsIndex)
            {
                SetStrategyPoints(_selectedStrategy);
                SelectElement(_selectedStrategy);
                _selectedIndex = _selectedStrategy;
            }

            foreach (var element in _elementUiComponents)
            {
                var strategyElement = element as UiElementStrategy;
                if (strategyElement != null)
                {
                    strategyElement.DownButton.gameObject.SetActive(toggleState);
                    strategyElement.UpButton.gameObject.SetActive(toggleState);
                    strategyElement.SelectToggle.gameObject.SetActive(!toggleState);

                }
            }
        }

        /// <summary>
        /// Clears the side panel, copies the squad into _playersOrder, allocates one bowler flag
        /// per player, and asks the server for default bowlers.
        /// </summary>
        private void ResetScene()
        {
            _strategyPanel.ResetPanel();
            // _playersOrder is a copy, so swapping batsmen leaves UserPlayers and the
            // _selectedBowlers indexes in squad order.
            _playersOrder = (PlayerInfo[])_parentSubState.UserGameDataController.UserPlayers.Clone();
            _selectedBowlers = new bool[_parentSubState.UserGameDataController.UserPlayers.Length];

            _parentSubState.UserGameDataController.DefaultSettings.GetDefaultBowlers(OnBowlersUpdated, OnRequestFailed);
        }

        /// <summary>
        /// Sets the flag of each squad player whose id appears among the default bowlers. It then
        /// resets the list and strategy to their first entries, measures the layout and initializes
        /// the scrolling controller before StartScene.
        /// </summary>
        private void OnBowlersUpdated(ServerApiData.GetDefaultBowlers getDefaultBowlers)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            for (var playerId = 0; playerId < _parentSubState.UserGameDataController.UserPlayers.Length; playerId++)
            {
                for (var bowlerId = 0; bowlerId < _parentSubState.UserGameDataController.DefaultSettings.DefaultBowlers.Length; bowlerId++)
                {
                    if (_parentSubState.UserGameDataController.UserPlayers[playerId].PlayerId ==
                        _parentSubState.UserGameDataController.DefaultSettings.DefaultBowlers[bowlerId].PlayerId)
                    {
                        _selectedBowlers[playerId] = true;
                    }
                }
            }
            _selectedStrategy = 0;
            _currentFilterIndex = 0;

            AdaptScaleCanvas();
            for (var i = 0; i < _elemButtons.Length; i++)
            {
                _elemButtons[i].ElementGo.transform.localScale = Vector3.one;
            }

            // top element
            var topElementPositionY = 1f + _parentSubState.UiAnimationControllerBase.GetObjectSize(_topImage).y;

            // _currentFilterIndex was set to 0 just above, so the batting separator is used here.
            var separator = _currentFilterIndex == 0 ? _battingSeparator : _bowlingSeparator;
            _elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_elemButtons[0].ElementGo).y;
            var startElementsPositionY = _parentSubState.UiAnimationControllerBase.GetObjectPosition(separator).y - cUiElementOffset;

            _startPosForElements = startElementsPositionY;

            FillElementData();

            _elementsPosition = new float[_elemButtons.Length];
            for (var i = 0; i < _elementsPosition.Length; i++)
            {
                _elementsPosition[i] = _startPosForElements - (i * DragLimit);
            }
            InitializeBehaviourData(_parentSubState.UserGameDataController.UserPlayers.Length);
            // Puts the top image higher by its own height than the y of 1 that ShowPanels later
            // moves it to.
            _uiScrollingController.SetObjectPosition(_topImage.transform, _parentSubState.UiAnimationControllerBase.GetObjectPosition(_topImage).x, topElementPositionY);
            _uiScrollingController.FadeUiElementGroup(0f, 0f, 0f, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.SetUiElementText();
            StartScene();
        }

        /// <summary>
        /// Builds both top-panel lines. The side not chosen by IsBattingStrategy goes to the second
        /// innings, so batting first gives the second line for bowling. It then shows the panels
        /// and opens the first step's list.
        /// </summary>
        private void StartScene()
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Show;
            const string battingText = "Batting";
            const string bowlingText = "Bowling";
            string battingPanelText = battingText.ToUpper();
            string bowlingPanelText = bowlingText.ToUpper();
            _firstText = string.Format(cTopPanelFormat, cFirstInning,
                _parentSubState.IsBattingStrategy ? battingPanelText : bowlingPanelText);
            _secondText = string.Format(cTopPanelFormat, cSecondInning,
                _parentSubState.IsBattingStrategy ? bowlingPanelText : battingPanelText);
            ShowPanels(true);
            _firstSceneEnabled = true;
            _currentFilterIndex = _parentSubState.IsBattingStrategy ? 0 : 1;
            ShowBatsmanOrder();
            ProcessObjectSwitching(_currentFilterIndex);
            _parentSubState.UiAnimationControllerBase.ScaleObject(_nextButton, cAnimationTime, true);
        }

        private void ShowPanels(bool show, Action callback = null)
        {
            // The strategy panel moves to the horizontal centre when shown, or to
            // cOutOfScreenPosition when hidden. The top image slides in or out vertically.
            var percentage = show ? cHorizontalCenter : cOutOfScreenPosition;
            _parentSubState.UiAnimationControllerBase.MoveObject(_strategyPanel.gameObject, cAnimationTime, percentage, cHorizontalCenter, callback);
            if (show)
            {
                _parentSubState.UiAnimationControllerBase.MoveObject(_topImage, cAnimationTime, cHorizontalCenter, 1f);
            }
            else
            {
                _parentSubState.UiAnimationControllerBase.MoveObjectOutOfScreen(_topImage, cAnimationTime, UiAnimationController.EMoveDirection.Up);
            }
            
        }

        private void EndScene(System.Action callback = null)
        {
            var separator = _currentFilterIndex == 0 ? _battingSeparator : _bowlingSeparator;

            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Hide;
            _uiScrollingController.ShowUiElements(false, true, true, callback);

            _parentSubState.UiAnimationControllerBase.ScaleObject(_backButton, cAnimationTime, false, false);
            _parentSubState.UiAnimationControllerBase.ScaleObject(_nextButton, cAnimationTime, false, false);
            _parentSubState.UiAnimationControllerBase.ScaleObject(_togglePanel, cAnimationTime, false, false);
            _parentSubState.UiAnimationControllerBase.FadeObject(_sequenceText, cAnimationTime, 0f);
            _parentSubState.UiAnimationControllerBase.ScaleObject(_waitingPanel, cAnimationTime, false, false);
            _parentSubState.UiAnimationControllerBase.ScaleObject(separator, cAnimationTime, false, false);
            ShowPanels(false);
        }

        /// <summary>
        /// While locked, the fading panel is placed second from last among its siblings. For
        /// example, with 10 children it goes to index 8, above the earlier siblings. Unlocking
        /// moves it to the back.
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
        /// Vertical step between rows: the row height times cUiOverlapModifier. For example, height
        /// 0.1 gives 0.0965.
        /// </summary>
        private float DragLimit
        {
            get { return _elementButtonHeight*cUiOverlapModifier; }
        }

        protected void Update()
        {
            ProcessTimer();
        }

        private void ProcessTimer()
        {
            // Does nothing until the match settings timer has started, and stops for good once
            // _isReadyToPlay latches.
            if (_isReadyToPlay || !_parentSubState.UserGameDataController.Match.CurrentMatchData.IsSettingsTimerStarted) return;

            var timeGap = _parentSubState.UserGameDataController.Match.CurrentMatchData.SettingsTimerEnd - DateTime.UtcNow;
            if (timeGap.TotalSeconds >= 0)
            {
                // The remaining time is truncated to whole seconds, so 12.7 shows as "12 sec". A
                // negative gap leaves the text unchanged.
                _timerText.text = string.Format("{0} sec", (int)(timeGap.TotalSeconds));
            }
                
            // Fires when the gap is within cCountdownTime, including after it has passed, or when
            // the match reports it is ready. It saves the current settings and opens the countdown
            // popup.
            if (timeGap.TotalSeconds <= cCountdownTime || _parentSubState.UserGameDataController.Match.CurrentMatchData.IsReadyForGame)
            {
                _isReadyToPlay = true;
                _timerText.text = string.Format("{0} sec", 0);
                _countdownPopup = _parentSubState.PopupController.ShowMessageBox(ENotificationType.CountDownPopup,
                    OnTimerEnded);
                SaveMatchData();
            }
        }

        private void OnTimerEnded(ENotificationButtonType type)
        {
            StartCoroutine(Delay());
        }

        /// <summary>
        /// Waits one second after the countdown popup closes before entering the game.
        /// </summary>
        private IEnumerator Delay()
        {
            yield return new WaitForSeconds(1f);
            _parentSubState.GoToGame();
        }

        /// <summary>
        /// Collects the current state without server calls of its own: the first cMaxPlayerLimit
        /// batsmen in display order, the flagged bowlers in squad order, and the strategy as a
        /// one-based number.
        /// </summary>
        private void SaveMatchData()
        {
            var playersOrder = new TacticsItem[cMaxPlayerLimit];
            var tactics = new List<TacticsItem>();

            for (var i = 0; i < cMaxPlayerLimit; i++)
            {
                playersOrder[i] = new TacticsItem
                {
                    PlayerId = _playersOrder[i].PlayerId,
                    PlayerAggression = _playersOrder[i].Aggression
                };
            }

            for (var i = 0; i < _parentSubState.UserGameDataController.UserPlayers.Length; i++)
            {
                if (_selectedBowlers[i])
                {
                    var item = new TacticsItem
                    {
                        PlayerId = _parentSubState.UserGameDataController.UserPlayers[i].PlayerId
                    };
                    tactics.Add(item);
                }
            }

            _parentSubState.SaveMatchSettings(playersOrder, tactics.ToArray(), _selectedStrategy+1);
        }

        private void OnBowlingOrderSaved()
        {
            // Second save on the bowling path. The strategy is sent as index plus one, so index 0
            // goes as 1.
            _parentSubState.UserGameDataController.Game.SaveMatchStrategy(_selectedStrategy + 1,
                tactics => { OnStrategySaveSuccess(); }, OnRequestFailed);
        }


        /// <summary>
        /// After the first step's save, it shows Back, checks the bowlers toggle, switches to the
        /// other side's list and arms the ready state. After the second save it marks the user
        /// ready and shows the waiting panel behind the input lock.
        /// </summary>
        private void OnStrategySaveSuccess()
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            if (!_preparedToSendReadyEvent)
            {
                _parentSubState.UiAnimationControllerV2.ScaleObject(_backButton, cAnimationTime, _buttonScale);

                var group = _bowlersToggle.group;
                var bowlerEvent = _bowlersToggle.onValueChanged;
                var tacticsEvent = _tacticsToggle.onValueChanged;
                // Listeners and the group are detached while isOn is set, so no filter click fires
                // and the group does not undo the change. They are put back afterwards.
                _bowlersToggle.onValueChanged = new Toggle.ToggleEvent();
                _tacticsToggle.onValueChanged = new Toggle.ToggleEvent();
                _bowlersToggle.group = null;
                _tacticsToggle.group = null;
                _bowlersToggle.isOn = true;
                _tacticsToggle.isOn = false;
                _bowlersToggle.onValueChanged = bowlerEvent;
                _tacticsToggle.onValueChanged = tacticsEvent;
                _bowlersToggle.group = group;
                _tacticsToggle.group = group;

                _nextButton.GetComponent<Image>().sprite = _nextButtonSprites[1];
                _firstSceneEnabled = false;
                // The second step shows the side not played first: bowling if batting first,
                // otherwise batting.
                _currentFilterIndex = _parentSubState.IsBattingStrategy ? 1 : 0;
                ShowBatsmanOrder();
                _preparedToSendReadyEvent = true;
            }
            else
            {
                _parentSubState.SetReadyToMatch();
                EnableInputLock(true);
                _parentSubState.UiAnimationControllerBase.FadeObject(_fadingPanel, cWaitAnimationTime, cWaitFadingAmount);
                _parentSubState.UiAnimationControllerBase.ScaleObject(_waitingPanel, cWaitAnimationTime, true);
            }
        }

        #endregion

        #region Color

        /// <summary>
        /// Clears the highlight on the last highlighted slot, then highlights slot elementIndex,
        /// which must be below the number of current slots.
        /// </summary>
        private void SelectElement(int elementIndex)
        {
            if (_previousScrollingElement != null)
            {
                SetSelectedElement(false, _previousScrollingElement.UiGameObject);
            }

            if (_elementUiComponents == null)
            {
                Debug.LogWarning("Strategy UI elements are null");
                return;
            }

            SetSelectedElement(true, _elementUiComponents[elementIndex].UiGameObject);
            _previousScrollingElement = _elementUiComponents[elementIndex];
        }

        /// <summary>
        /// Swaps the row's image sprite and material between the selected and deselected pairs set
        /// in the inspector.
        /// </summary>
        private void SetSelectedElement(bool isSelected, GameObject element)
        {

            if (element == null)
            {
                Debug.LogWarning("Strategy element is null");
                return;
            }

            var buttonImage = element.GetComponent<Image>();
            buttonImage.sprite = isSelected ? _selectedPlayerSprite : _deselectedPlayerSprite;
            buttonImage.material = isSelected ? _selectedPlayerMaterial : _deselectedPlayerMaterial;
        }

        #endregion

        /// <summary>
        /// Action chosen by the last arrow or toggle press, consumed by OnUiElementClicked.
        /// </summary>
        enum EStrategyClickEvent
        {
            None,
            ArrowUp,
            ArrowDown,
            ToggleBowlers,
            ToggleTactics
        }

        /// <summary>
        /// Selects what OnUiElementClicked shows in the side panel. OnClick sets it from the active
        /// list.
        /// </summary>
        enum ESidePanelContentType
        {
            FieldStrategy,
            BowlerInfo,
            BatsmanInfo
        }
    }
}
