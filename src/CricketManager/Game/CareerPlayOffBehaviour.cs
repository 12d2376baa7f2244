/*
 * Shows the career play-off brackets as a scrolling list of match cards. The cards are split into
 * a losers net and a leaders net and paged by stage. _currentFilterIndex picks CareerPlayOffLosers
 * or CareerPlayOffLeaders, and the entry at _currentFractionIndex supplies the CareerNet match
 * list. Scrolling, dragging, clicks and card animations go through the IUiScrolling controller,
 * which is created in OnSceneEnabled and calls back into OnUiElementClicked, OnSetUiElementText
 * and ProcessShadow. Changing the filter or the stage runs SwitchElementFilter, which hides the
 * cards, rebuilds them in ReassignUiElementsData and shows them again while a fading panel blocks
 * input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game {
    public class CareerPlayOffBehaviour : CricketSceneBehaviour {
        private const float cAnimationDelay = 0.05f;
        /// <summary>
        /// Duration of the shadow animation, the stage panel fade, the header move, and the wait
        /// before card data is reassigned.
        /// </summary>
        private const float cAnimationTime = 0.1f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// Spacing factor applied to element and header heights, so a button 0.1 tall gets a slot
        /// of 0.105.
        /// </summary>
        private const float cUiOverlapModifier = 1.05f;
        private const float cShadowCoefficient = 0.4f;

        private IUiScrolling _uiScrollingController;

        #region Serialized fields

        [SerializeField] private Canvas _canvas;
        [SerializeField] private CanvasScaler _canvasScaler;
        [SerializeField] private GameObject _fadingPanel;
        [SerializeField] private GameObject _topImage;
        [SerializeField] private ExtendedToggle _losersToggle;
        [SerializeField] private GameObject _shadowImage;
        /// <summary>
        /// Pool of card containers; only as many as FillElementData decides get wrapped as
        /// scrolling elements.
        /// </summary>
        [SerializeField] private UiElemContainerCareerNet[] _elemButtons;
        [SerializeField] private GameObject _panel;
        [SerializeField] private CanvasGroup _stagePanel;
        [SerializeField] private ExtendedButton _arrowLeftButton;
        [SerializeField] private ExtendedButton _arrowRightButton;
        [SerializeField] private Text _stageText;
        [SerializeField] private GameObject _clockPanel;

        #endregion

        private List<IUIScrollingElement> _elementUiComponents;

        private CareerPlayOffState _parentSubState;
        /// <summary>
        /// Vertical slot of each card: _startPosForElements minus its index times DragLimit.
        /// </summary>
        private float[] _elementsPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;
        private Color[] _buttonColors;
        private Color[] _textColors;
        /// <summary>
        /// Last idle state seen by Update, so the input lock changes only when that state flips.
        /// </summary>
        private bool _isIdleAnimation;
        /// <summary>
        /// Matches of the chosen net and stage; contentIndex values from the controller index into
        /// this list.
        /// </summary>
        private List<CareerPlayOffItem> _elementsData;

        /// <summary>
        /// 0 selects the losers nets and 1 the leaders nets; any other value falls back to losers.
        /// </summary>
        private int _currentFilterIndex;
        /// <summary>
        /// Stage index into the chosen TournamentNetInfo array and into _fractionStrings.
        /// </summary>
        private int _currentFractionIndex;
        /// <summary>
        /// True once the bracket has been shown; EndScene uses it to choose between hiding the
        /// cards and hiding the clock panel.
        /// </summary>
        private bool _initializeScene;

        private readonly Color _lightColor = Color.white;

        private readonly Color _darkColor = new Color(0.255f, 0.847f, 0.828f);

        /// <summary>
        /// Stage labels indexed by _currentFractionIndex, from 0 for "1/16" to 4 for "Final".
        /// </summary>
        private readonly string[] _fractionStrings = {
            "1/16",
            "1/8",
            "1/4",
            "1/2",
            "Final"
        };

        /// <summary>
        /// Distance between consecutive card slots; a card height of 0.2 gives 0.21.
        /// </summary>
        private float DragLimit {
            get { return _elementButtonHeight * cUiOverlapModifier; }
        }

        /// <summary>
        /// A release that ends a drag is ignored, so scrolling does not open a match. For pointer
        /// events the selected object becomes the UiElementComponent root above the pressed object,
        /// so the controller receives the card rather than a child graphic.
        /// </summary>
        public void OnClick(BaseEventData data) {
            var eventData = data as PointerEventData;
            if (eventData != null) {
                if (eventData.dragging) {
                    return;
                }
                var pressObject = eventData.rawPointerPress;
                data.selectedObject = pressObject.GetComponentInParent<UiElementComponent>().gameObject;
            }
            _uiScrollingController.OnUiElementClicked(data);
        }

        /// <summary>
        /// The scrolling controller calls this; only contentIndex, the position in _elementsData,
        /// picks the match, and the parent state then loads and opens its statistics.
        /// </summary>
        public void OnUiElementClicked(int index, int contentIndex) {
            var id = _elementsData[contentIndex].MatchId;
            _parentSubState.ShowMatchStatistics(id);
        }

        public override void FinishScene(Action callback) {
            EndScene(callback);
        }

        /// <summary>
        /// The parent state and the scrolling controller are set here, so every handler that uses
        /// them relies on this having run first.
        /// </summary>
        public override void OnSceneEnabled() {
            base.OnSceneEnabled();
            _parentSubState = GetParentState<CareerPlayOffState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
        }

        /// <summary>
        /// Each reset rebuilds the view from the current play-off data through
        /// OnTeamLogoDownloaded.
        /// </summary>
        protected override void ResetSceneState() {
            base.ResetSceneState();
            OnTeamLogoDownloaded();
        }

        public void OnDragEnded() {
            _uiScrollingController.OnDragEnded();
        }

        public void OnElementButtonDown() {
            _uiScrollingController.OnUiElementDown();
        }

        public void OnElementButtonUp() {
            _uiScrollingController.OnUiElementUp();
        }

        /// <summary>
        /// Moves one stage left or right. The new index is checked against the current net's length
        /// and restored if it falls outside it; the label and cards then stay as they were. For
        /// example, at index 0 a left press gives -1, which reverts to 0.
        /// </summary>
        public void OnArrowButtonClicked(bool left) {
            var copyIndex = _currentFractionIndex;
            _currentFractionIndex += (left ? -1 : 1);
            CheckArrowButtons();
            if (_currentFractionIndex >= GetNetInfo().Length || _currentFractionIndex < 0) {
                _currentFractionIndex = copyIndex;
                return;
            }
            _stageText.text = _fractionStrings[_currentFractionIndex];
            SwitchElementFilter();
        }

        /// <summary>
        /// Clicking the toggle that is already active does nothing. A new filter always restarts at
        /// stage 0, which is "1/16".
        /// </summary>
        public void OnFilterToggleClicked(int index) {
            if (index == _currentFilterIndex) {
                return;
            }
            _currentFilterIndex = index;
            _currentFractionIndex = 0;
            _stageText.text = _fractionStrings[_currentFractionIndex];
            CheckArrowButtons();
            SwitchElementFilter();
        }

        /// <summary>
        /// Drags on a stage with no matches are dropped, so an empty list cannot scroll.
        /// </summary>
        public void OnDrag(BaseEventData data) {
            if (GetFilteredElements(_currentFractionIndex).Count > 0) {
                _uiScrollingController.OnDrag(data);
            }
        }

        /// <summary>
        /// The scrolling controller calls this; it scales the shadow in or out while fading it to
        /// 0.4 or 0 alpha.
        /// </summary>
        public void ProcessShadow(bool show) {
            var alpha = show ? cShadowCoefficient : 0F;
            _parentSubState.UiAnimationControllerBase.ScaleObject(_shadowImage, cAnimationTime, show);
            _parentSubState.UiAnimationControllerBase.FadeObject(_shadowImage, cAnimationTime, alpha);
        }

        /// <summary>
        /// Fills the card at UI slot index with the match at contentIndex. A finished match ticks
        /// the winner's toggle and shows the score. A pending match clears both toggles and shows
        /// its scheduled short time. Nothing happens when there are no matches.
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex) {
            if (_elementsData.Count == 0) {
                return;
            }
            _parentSubState.SoundController.PlayScrolling();
            var uiElementButton = _elementUiComponents[index] as UiElementCareerNet;
            if (uiElementButton != null) {
                uiElementButton.FirstTeamName.text = _elementsData[contentIndex].HostTeamName;
                uiElementButton.SecondTeamName.text = _elementsData[contentIndex].GuestTeamName;

                if (_elementsData[contentIndex].IsFinished) {
                    uiElementButton.FirstToggle.isOn = _elementsData[contentIndex].HostTeamWon;
                    uiElementButton.SecondToggle.isOn = !_elementsData[contentIndex].HostTeamWon;
                    SetMatchScore(_elementsData[contentIndex], uiElementButton);
                    uiElementButton.PlayedMatchScore.SetActive(true);
                    uiElementButton.ScheduledScore.SetActive(false);
                } else {
                    uiElementButton.FirstToggle.isOn = false;
                    uiElementButton.SecondToggle.isOn = false;
                    uiElementButton.ScheduledMatchTime.text = _elementsData[contentIndex].ScheduledTime.ToShortTimeString();
                    uiElementButton.PlayedMatchScore.SetActive(false);
                    uiElementButton.ScheduledScore.SetActive(true);
                }

                // Logos load through callbacks, and each callback sets the sprite on this captured
                // card whenever its image arrives.
                _parentSubState.UserGameDataController.GetSprite(_elementsData[contentIndex].HostTeamLogoUrl,
                    (url, logoSprite) => uiElementButton.FirstTeamImage.sprite = logoSprite);
                _parentSubState.UserGameDataController.GetSprite(_elementsData[contentIndex].GuestTeamLogoUrl,
                    (url, logoSprite) => uiElementButton.SecondTeamImage.sprite = logoSprite);
            }
        }

        /// <summary>
        /// Orders the score by batting order. The top line pairs the first-batting team's runs with
        /// the other team's wickets, and the bottom line pairs the first-batting team's wickets
        /// with the other team's runs. If the guest batted first with 150 runs and the host lost 7
        /// wickets, the top line reads 150 / 7.
        /// </summary>
        private void SetMatchScore(CareerPlayOffItem playOffItem, UiElementCareerNet element) {
            var isHostFirst = playOffItem.FirstBattingTeamId == playOffItem.HostTeamId;
            var hostTeamRuns = playOffItem.HostTeamPointsRuns;
            var guestTeamWickets = playOffItem.GuestTeamPointsWickets;
            var hostTeamWickets = playOffItem.HostTeamPointsWickets;
            var guestTeamRuns = playOffItem.GuestTeamPointsRuns;
            if (!isHostFirst) {
                hostTeamRuns = playOffItem.GuestTeamPointsRuns;
                guestTeamWickets = playOffItem.HostTeamPointsWickets;
                hostTeamWickets = playOffItem.GuestTeamPointsWickets;
                guestTeamRuns = playOffItem.HostTeamPointsRuns;
            }
            element.TopScore.text = string.Format("{0}\u00A0/\u00A0{1}", hostTeamRuns, guestTeamWickets);
            element.BotScore.text = string.Format("{0}\u00A0/\u00A0{1}", hostTeamWickets, guestTeamRuns);
        }

        /// <summary>
        /// Starts on the last stage of the losers net, so five entries give index 4, labelled
        /// "Final". With no losers or leaders data at all, the clock panel is shown and the scene
        /// counts as not initialized. Otherwise the layout is built, the entry animation runs and
        /// the cards load.
        /// </summary>
        private void OnTeamLogoDownloaded() {
            _currentFilterIndex = 0;
            _currentFractionIndex = GetNetInfo().Length - 1;
            _currentFractionIndex = Mathf.Clamp(_currentFractionIndex, 0, GetNetInfo().Length);
            _stageText.text = _fractionStrings[_currentFractionIndex];

            TournamentNetInfo[] fractionLosers = _parentSubState.UserGameDataController.CareerPlayOffLosers;
            TournamentNetInfo[] fractionLeaders = _parentSubState.UserGameDataController.CareerPlayOffLeaders;

            if ((fractionLosers == null || fractionLosers.Length == 0) && (fractionLeaders == null || fractionLeaders.Length == 0)) {
                ShowClockPanel(true);
                _initializeScene = false;
            } else {
                ResetScene();
                StartScene();
                SwitchElementFilter();
            }
        }

        /// <summary>
        /// Left is enabled above stage 0, and right below the last stage of the current net.
        /// </summary>
        private void CheckArrowButtons() {
            _arrowLeftButton.interactable = _currentFractionIndex > 0;
            _arrowRightButton.interactable = _currentFractionIndex < GetNetInfo().Length - 1;
        }

        /// <summary>
        /// Hands the controller the current card wrappers, layout values, colours and this
        /// behaviour's handlers. It runs after each FillElementData so the controller sees the new
        /// list; contentCount is the number of matches it scrolls through.
        /// </summary>
        private void InitializeBehaviourData(int contentCount) {
            _textColors = new[]
            {
                Color.white,
                Color.black
            };
            _buttonColors = new[]
            {
                _darkColor,
                _lightColor
            };
            var eventProcessors = new EventProcessors {
                OnUiElementClicked = OnUiElementClicked,
                OnSetUiElementText = OnSetUiElementText,
                ProcessShadow = ProcessShadow
            };
            var animationDatq = new InitAnimationData(cLongAnimationTime, cMoveTime, cAnimationDelay,
                cMoveTime, cUiOverlapModifier);
            var colorData = new InitColorData(_buttonColors, _textColors);
            var scrollingData = new InitScrollingData(_canvas, _canvasScaler, _parentSubState.UiAnimationControllerV2,
                _parentSubState.SoundController, ScaledScreenSize);
            var uiElementsData = new InitUiElementData(_elementUiComponents, _panel, null, _startPosForElements,
                _elementButtonHeight, contentCount);
            _uiScrollingController.InitUiScrollingController(animationDatq, uiElementsData,
                scrollingData, colorData, eventProcessors, false, false, true, false, false, false, true);
        }

        private void ShowClockPanel(bool show, Action callback = null) {
            _parentSubState.UiAnimationControllerV2.ScaleObject(_clockPanel, cLongAnimationTime, show, true, callback);
        }

        /// <summary>
        /// Wraps one more card than there are matches, capped at the pool size: 3 matches with 8
        /// cards give 4 wrappers, and 10 matches give 8.
        /// </summary>
        private void FillElementData() {
            _elementUiComponents = new List<IUIScrollingElement>();

            var contentLimit = GetFilteredElements(_currentFractionIndex).Count >= _elemButtons.Length
                ? _elemButtons.Length
                : (GetFilteredElements(_currentFractionIndex).Count + 1);

            for (var i = 0; i < contentLimit; i++) {
                var uiElement = new UiElementCareerNet(_elemButtons[i]);
                uiElement.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(uiElement);
            }
        }

        private List<CareerPlayOffItem> GetFilteredElements(int fractionIndex) {
            switch (_currentFilterIndex) {
                case 0:
                    return _parentSubState.UserGameDataController.CareerPlayOffLosers[fractionIndex].CareerNet;
                case 1:
                    return _parentSubState.UserGameDataController.CareerPlayOffLeaders[fractionIndex].CareerNet;
            }
            return _parentSubState.UserGameDataController.CareerPlayOffLosers[fractionIndex].CareerNet;
        }

        private TournamentNetInfo[] GetNetInfo() {
            switch (_currentFilterIndex) {
                case 0:
                    return _parentSubState.UserGameDataController.CareerPlayOffLosers;
                case 1:
                    return _parentSubState.UserGameDataController.CareerPlayOffLeaders;
            }
            return _parentSubState.UserGameDataController.CareerPlayOffLosers;
        }

        /// <summary>
        /// Input stays locked until the new cards finish showing. If the controller has reached
        /// SceneEnded, its content is closed first. The cards are then hidden, and
        /// ReassignUiElementsData starts from that hide's completion callback.
        /// </summary>
        private void SwitchElementFilter() {
            EnableInputLock(true);
            Action processData = () => _uiScrollingController.ShowUiElements(false, true, true, true,
                () => StartCoroutine(ReassignUiElementsData()));
            if (_uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.SceneEnded) {
                _uiScrollingController.CloseUiElementContent(processData);
            } else {
                processData();
            }
        }

        /// <summary>
        /// Waits for the hide animation, then reloads the current filter's and stage's matches into
        /// fresh wrappers and controller setup. The cards are set to zero alpha and shown again,
        /// and input is unlocked once they appear.
        /// </summary>
        private IEnumerator ReassignUiElementsData() {
            yield return new WaitForSeconds(cAnimationTime);

            foreach (var element in _elemButtons) {
                element.ElementGo.transform.localScale = Vector3.one;
            }

            _elementsData = GetFilteredElements(_currentFractionIndex);
            FillElementData();
            InitializeBehaviourData(_elementsData.Count);
            _uiScrollingController.SetUiElementText(false, false);
            _uiScrollingController.FadeUiElementGroup(0F, 0F, 0F, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.ShowUiElements(true, true, false, true, () => EnableInputLock(false));
        }

        /// <summary>
        /// Matches come from the net chosen by the losers toggle, while the filter itself resets to
        /// losers. Cards start below the header and toggles scaled by 1.05; heights of 0.15 and
        /// 0.05 give 1 - 0.21 = 0.79. Each card is placed at its offset from that start (0,
        /// -DragLimit, and so on) and then hidden at zero alpha.
        /// </summary>
        private void ResetScene() {
            _currentFilterIndex = 0;

            TournamentNetInfo[] netLosersInfo = _parentSubState.UserGameDataController.CareerPlayOffLosers;
            TournamentNetInfo[] netLeadersInfo = _parentSubState.UserGameDataController.CareerPlayOffLeaders;

            if (_losersToggle.isOn) {
                if (netLosersInfo != null) {
                    _elementsData = netLosersInfo[_currentFractionIndex].CareerNet;
                }
            } else {
                if (netLeadersInfo != null) {
                    _elementsData = netLeadersInfo[_currentFractionIndex].CareerNet;
                }
            }

            foreach (var element in _elemButtons) {
                element.ElementGo.transform.localScale = Vector3.one;
            }

            var buttonPos = 1F + _parentSubState.UiAnimationControllerBase.GetObjectSize(_topImage).y;
            _elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_elemButtons[0].ElementGo).y;
            var topImageHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_topImage).y;
            var togglesHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_losersToggle.gameObject).y;
            _startPosForElements = 1 - (topImageHeight + togglesHeight) * cUiOverlapModifier;
            FillElementData();
            _elementsPosition = new float[_elemButtons.Length];
            for (var i = 0; i < _elementsPosition.Length; i++) {
                _elementsPosition[i] = _startPosForElements - i * DragLimit;
            }
            InitializeBehaviourData(_elementsData.Count);
            _uiScrollingController.SetObjectPosition(_topImage.transform, _parentSubState.UiAnimationControllerBase.GetObjectPosition(_topImage).x, buttonPos);
            for (var i = 0; i < _elemButtons.Length; i++) {
                var offset = _elementsPosition[i] - _startPosForElements;
                _uiScrollingController.SetObjectPosition(_elemButtons[i].ElementGo.transform, cHorizontalCenter, offset);
            }
            _uiScrollingController.FadeUiElementGroup(0F, 0F, 0F, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.SetUiElementText(false, false);
        }

        /// <summary>
        /// Marks the scene initialized and runs the entry animation. The controller goes to Idle
        /// only after the cards finish showing, which lets Update release the input lock.
        /// </summary>
        private void StartScene() {
            _initializeScene = true;
            CheckArrowButtons();
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.EntryAnimation;
            ShowSceneObjects(true);
            _uiScrollingController.ShowUiElements(true, true, false, true, StartSceneActions);
            AppRoot.LogScreen("Career_playoff");
        }

        private void StartSceneActions() {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
        }

        private void ShowSceneObjects(bool show) {
            var alpha = show ? 1F : 0F;
            _uiScrollingController.FadeUiElement(_stagePanel, cAnimationTime, alpha);
            if (show) {
                _parentSubState.UiAnimationControllerBase.MoveObject(_topImage, cAnimationTime,
                    _parentSubState.UiAnimationControllerBase.GetObjectPosition(_topImage).x, 1F);
            } else {
                _parentSubState.UiAnimationControllerBase.MoveObjectOutOfScreen(_topImage, cAnimationTime,
                    UiAnimationController.EMoveDirection.Up);
            }
        }

        /// <summary>
        /// When a bracket is shown, its cards are hidden and the callback goes to that hide
        /// animation. Without a bracket, the clock panel is hidden with the callback. If there is
        /// no callback, nothing happens.
        /// </summary>
        private void EndScene(Action callback = null) {
            if (_initializeScene) {
                _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.EntryAnimation;
                _uiScrollingController.ShowUiElements(false, true, true, true, callback);
                ShowSceneObjects(false);
            } else if (callback != null) {
                ShowClockPanel(false, callback);
            }
        }

        /// <summary>
        /// The active fading panel blocks input. As the last sibling it is drawn above the cards
        /// and catches pointer events before them, and it returns to first sibling when released.
        /// </summary>
        private void EnableInputLock(bool enable) {
            _fadingPanel.SetActive(enable);
            if (enable) {
                _fadingPanel.transform.SetAsLastSibling();
            } else {
                _fadingPanel.transform.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// Locks input whenever the controller is neither Idle nor SceneEnded, touching the lock
        /// only when that condition changes.
        /// </summary>
        protected void Update() {
            var newFlag = _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Idle ||
                          _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.SceneEnded;
            if (_isIdleAnimation != newFlag) {
                _isIdleAnimation = newFlag;
                EnableInputLock(!_isIdleAnimation);
            }
        }
    }
}
