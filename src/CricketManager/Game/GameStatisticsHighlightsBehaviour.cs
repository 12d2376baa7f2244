/*
 * Shows the match's highlights as a scrolling list of row buttons; tapping a row opens that key
 * moment through the parent state. ResetScene wraps the serialized buttons as scrolling elements,
 * stacks them vertically and hands them to the scrolling controller. The controller calls
 * OnSetUiElementText to fill a row and OnUiElementClicked when one is tapped. StartScene and
 * EndScene animate the list in and out under a fading panel that blocks input, and Update keeps
 * that block in step with the controller's animation state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class GameStatisticsHighlightsBehaviour : CricketSceneBehaviour
    {
        private const float cAnimationDelay = 0.05f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// Above 1, so the step between rows is slightly larger than a row: a height of 100 gives a
        /// step of 105.
        /// </summary>
        private const float cUiOverlapModifier = 1.05f;

        private IUiScrolling _uiScrollingController;

        [SerializeField] private Canvas _canvas;
        [SerializeField] private CanvasScaler _canvasScaler;

        [SerializeField] private GameObject _fadingPanel;
        /// <summary>
        /// Pool of row containers; its length caps the rows built, and _buttons[0] supplies the row
        /// height, so it must not be empty.
        /// </summary>
        [SerializeField] private UiElemContainerStatisticsHighlights[] _buttons;
        [SerializeField] private GameObject _panel;
        /// <summary>
        /// Indexed by the integer value of a key moment's type.
        /// </summary>
        [SerializeField] private Sprite[] _highlightIcons;

        private List<IUIScrollingElement> _elementUiComponents;
        private GameStatisticsHighlightsState _parentSubState;
        private float[] _elementPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;
        private Color[] _colors;
        private bool _isIdleAnimation;

        /// <summary>
        /// Set in ResetScene to the match's highlights; OnUiElementClicked indexes it by content
        /// index.
        /// </summary>
        private LastOverItem[] _elementsData;

        #region Editor Calls

        /// <summary>
        /// A press that ended a drag is ignored. For other pointer events the selected object
        /// becomes the nearest UiElementComponent above the pressed object, so the controller sees
        /// the whole row rather than a child graphic.
        /// </summary>
        public void OnClick(BaseEventData data)
        {
            var pointerData = data as PointerEventData;

            if (pointerData != null)
            {
                if (pointerData.dragging)
                    return;

                var raycastedGameObject = pointerData.rawPointerPress;
                data.selectedObject = raycastedGameObject.GetComponentInParent<UiElementComponent>().gameObject;
            }

            _uiScrollingController.OnUiElementClicked(data);
        }

        #endregion

        /// <summary>
        /// Called by the controller; contentIndex selects the highlight to open.
        /// </summary>
        public void OnUiElementClicked(int index, int contentIndex)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.ShowKeyMoment(_elementsData[contentIndex]);
        }


        #region Unity event functions

        public override void FinishScene(Action callback)
        {
            EndScene(callback);
        }

        /// <summary>
        /// Sets the parent state and scrolling controller that every later call uses, so this must
        /// run first.
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();
            _parentSubState = GetParentState<GameStatisticsHighlightsState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
        }

        protected override void ProcessSceneStart(Action callback)
        {
            base.ProcessSceneStart(callback);
            AppRoot.LogScreen("Win_screen_highlights");
        }

        /// <summary>
        /// Rebuilds the list and shows it through StartScene.
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            ResetScene(StartScene);
        }

        /// <summary>
        /// Vertical step between rows, for example 100 × 1.05 = 105.
        /// </summary>
        private float DragLimit
        {
            get { return _elementButtonHeight * cUiOverlapModifier; }
        }

        #endregion

        #region Editor Calls

        /// <summary>
        /// The handlers in this region forward UI trigger events to the scrolling controller.
        /// </summary>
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

        public void OnDrag(BaseEventData data)
        {
            // Drags are dropped when there are no highlights.
            if (_elementsData.Length > 0)
                _uiScrollingController.OnDrag(data);
        }

        #endregion

        #region Other functions

        /// <summary>
        /// Fills row index with the highlight at contentIndex. It reads MatchData.Highlights, the
        /// same array assigned to _elementsData.
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex)
        {
            if (_elementsData.Length == 0) return;

            _parentSubState.SoundController.PlayScrolling();

            var buttonElement = _elementUiComponents[index] as UiElementStatisticsHighlights;

            if (buttonElement != null)
            {
                var item = _parentSubState.MatchData.Highlights[contentIndex];
                buttonElement.HighlightName.text = item.KeyMoment.Description;
                var duration = _parentSubState.GamePlay.GetSpecialMomentDuration(item.KeyMoment.MomentType);
                // Formats minutes without padding and seconds as two digits, so 1 minute 5 seconds
                // reads "1:05".
                buttonElement.HighlightDuration.text = string.Format("{0:0}:{1:00}", duration.Minutes, duration.Seconds);

                // An out-of-range type leaves the row's previous icon in place.
                if ((int)item.KeyMoment.MomentType < _highlightIcons.Length)
                    buttonElement.HighlightIcon.sprite = _highlightIcons[(int) item.KeyMoment.MomentType];
            }
        }

        /// <summary>
        /// Registers both the click and text callbacks, so rows here respond to taps.
        /// </summary>
        private void InitializeBehaviourData(int contentCount)
        {
            _colors = new[] {Color.white, Color.black};
            var eventProcessors = new EventProcessors
            {
                OnUiElementClicked = OnUiElementClicked,
                OnSetUiElementText = OnSetUiElementText,
            };
            var animationData = new InitAnimationData(cLongAnimationTime, cLongAnimationTime, cAnimationDelay,
                cLongAnimationTime, cUiOverlapModifier);
            var colorData = new InitColorData(_colors, _colors);
            var scrollingData = new InitScrollingData(_canvas, _canvasScaler, _parentSubState.UiAnimationControllerV2,
                _parentSubState.SoundController, ScaledScreenSize);
            var elementData = new InitUiElementData(_elementUiComponents, _panel, null, _startPosForElements,
                _elementButtonHeight, contentCount);

            _uiScrollingController.InitUiScrollingController(animationData, elementData, scrollingData, colorData,
                eventProcessors, false, false, true, false, false, false, true);
        }

        private void FillElementData()
        {
            _elementUiComponents = new List<IUIScrollingElement>();

            // Builds one row more than the highlight count, capped at the pool size: 2 highlights
            // and 5 buttons give 3 rows.
            var elementsCount = _elementsData.Length >= _buttons.Length ? _buttons.Length : _elementsData.Length + 1;
            for (var i = 0; i < elementsCount; i++)
            {
                var newElement = new UiElementStatisticsHighlights(_buttons[i]);
                // Moving each new row to the front of the sibling order leaves earlier buttons
                // drawn above later ones.
                newElement.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(newElement);
            }
        }

        private void ResetScene(Action callback = null)
        {
            _elementsData = _parentSubState.MatchData.Highlights;

            // Scale is restored before _buttons[0] is measured.
            foreach (var button in _buttons)
                button.ElementGo.transform.localScale = Vector3.one;

            _elementButtonHeight = _parentSubState.UiAnimationControllerV2.GetObjectSize(_buttons[0].ElementGo).y;
            _startPosForElements = 1.0f;

            FillElementData();

            _elementPosition = new float[_buttons.Length];
            // With a step of 105, positions are 1, -104 and -209; the offsets from the start are
            // 0, -105 and -210.
            for (var i = 0; i < _elementPosition.Length; i++)
                _elementPosition[i] = _startPosForElements - i * DragLimit;

            InitializeBehaviourData(_elementsData.Length);

            for (var i = 0; i < _buttons.Length; i++)
            {
                var currPos = _elementPosition[i] - _startPosForElements;
                _uiScrollingController.SetObjectPosition(_buttons[i].ElementGo.transform, cHorizontalCenter, currPos);
            }

            _uiScrollingController.FadeUiElementGroup(0, 0.0f, 0, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true));
            _uiScrollingController.SetUiElementText(false);

            if (callback != null)
                callback();
        }

        private void StartScene()
        {
            // Processing while the rows animate in; StartSceneActions unlocks input and sets Idle.
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Processing;
            _uiScrollingController.ShowUiElements(true, true, false, StartSceneActions);
        }

        private void StartSceneActions()
        {
            EnableInputLock(false);
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
        }

        private void EndScene(Action callback = null)
        {
            // Locks input before the hide animation, which then runs callback.
            EnableInputLock(true);
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Processing;
            _uiScrollingController.ShowUiElements(false, true, true, callback);
        }

        /// <summary>
        /// The enabled panel is moved last so it draws above its siblings, and back to first when
        /// disabled.
        /// </summary>
        private void EnableInputLock(bool enable)
        {
            _fadingPanel.SetActive(enable);

            if (enable)
                _fadingPanel.transform.SetAsLastSibling();
            else
                _fadingPanel.transform.SetAsFirstSibling();
        }

        /// <summary>
        /// The lock is released only while the controller is Idle or Disabled, and it is toggled
        /// only when that changes.
        /// </summary>
        protected void Update()
        {
            var isUiIdle = _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Idle ||
                           _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Disabled;

            if (_isIdleAnimation != isUiIdle)
            {
                _isIdleAnimation = isUiIdle;
                EnableInputLock(!_isIdleAnimation);
            }
        }

        #endregion
    }
}
