/*
 * Shows the experience each player on the user's team gained in the finished match, as a scrolling
 * list built from a fixed pool of serialized row buttons. ResetScene picks the team's experience
 * items, wraps the buttons as scrolling elements, stacks them vertically and hands everything to
 * the scrolling controller. The controller calls OnSetUiElementText back whenever a row has to
 * show a given item. StartScene and EndScene animate the rows in and out, while a fading panel
 * blocks input and Update keeps that block in step with the controller's animation state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class GameStatisticsExpBehaviour : CricketSceneBehaviour
    {
        private const float cAnimationDelay = 0.05f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// Multiplies the row height to get the vertical step between rows; being below 1, the step
        /// is slightly smaller than a row, so a height of 100 gives a step of 99.
        /// </summary>
        private const float cUiOverlapModifier = 0.99f;
        private const string cSkillPointPrefix = "+";

        /// <summary>
        /// Created in OnSceneEnabled; every layout, fade, drag and show or hide call in this class
        /// goes through it.
        /// </summary>
        private IUiScrolling _uiScrollingController;

        [SerializeField] private Canvas _canvas;
        [SerializeField] private CanvasScaler _canvasScaler;

        [SerializeField] private GameObject _fadingPanel;
        /// <summary>
        /// Pool of row containers: its length caps how many rows are built and how many positions
        /// are set, and _buttons[0] supplies the row height, so the array must not be empty.
        /// </summary>
        [SerializeField] private UiElemContainerStatisticsExp[] _buttons;
        [SerializeField] private GameObject _panel;
        /// <summary>
        /// Indexed by the integer value of a skill point's type.
        /// </summary>
        [SerializeField] private Sprite[] _specSprites;

        /// <summary>
        /// Rows built by FillElementData; the controller's row index points into this list.
        /// </summary>
        private List<IUIScrollingElement> _elementUiComponents;
        private GameStatisticsExpState _parentSubState;
        private float[] _elementPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;
        private Color[] _colors;
        /// <summary>
        /// Last idle state seen by Update; it starts false, so the first idle frame releases the
        /// input lock.
        /// </summary>
        private bool _isIdleAnimation;

        /// <summary>
        /// Experience items for the user's team, set in ResetScene; its length is the content count
        /// the controller scrolls through.
        /// </summary>
        private ExperienceItem[] _elementsData;

        #region Unity event functions

        /// <summary>
        /// Locks input and plays the hide animation, passing callback on to it.
        /// </summary>
        public override void FinishScene(Action callback)
        {
            EndScene(callback);
        }

        /// <summary>
        /// Sets the parent state and the scrolling controller that ResetScene and every handler
        /// depend on, so this must run before them.
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();
            _parentSubState = GetParentState<GameStatisticsExpState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
        }

        protected override void ProcessSceneStart(Action callback)
        {
            base.ProcessSceneStart(callback);
            AppRoot.LogScreen("Win_screen_experience");
        }

        /// <summary>
        /// Rebuilds the list, then runs StartScene as the completion callback to show it.
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            ResetScene(StartScene);
        }

        /// <summary>
        /// Vertical distance between neighbouring rows, for example 100 × 0.99 = 99.
        /// </summary>
        private float DragLimit
        {
            get { return _elementButtonHeight * cUiOverlapModifier; }
        }

        #endregion

        #region Editor Calls

        /// <summary>
        /// The handlers in this region are wired to UI event triggers and forward the input to the
        /// scrolling controller.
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
            // With no items, drags are dropped, so an empty list cannot be scrolled.
            if (_elementsData.Length > 0)
                _uiScrollingController.OnDrag(data);
        }

        #endregion

        #region Other functions

        /// <summary>
        /// Called by the controller: index selects the row in _elementUiComponents and contentIndex
        /// selects the item in _elementsData.
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex)
        {
            if (_elementsData.Length == 0) return;

            _parentSubState.SoundController.PlayScrolling();

            // Rows of any other type are cast to null and left untouched.
            var buttonElement = _elementUiComponents[index] as UiElementStatisticsExp;
            var item = _elementsData[contentIndex];

            if (buttonElement != null)
            {
                buttonElement.PlayerName.text = item.PlayerInfo.ShortName;
                buttonElement.CurrentLevel.text = Convert.ToString(item.ExperienceInfo.CurrentLevel);
                buttonElement.NextLevel.text = Convert.ToString(item.ExperienceInfo.NextLevel);

                // Splits the bar around the pre-match amount: with current 80, gained 30 and 200
                // to the next level, the base bar fills 0.25, the left bar 0.4 and the right bar
                // 0.75.
                float experienceBeforeMatch = item.ExperienceInfo.CurrentExperience - item.ExperienceGainedInMatch;
                buttonElement.CurrentProgress.fillAmount = experienceBeforeMatch / item.ExperienceInfo.ExperienceToNextLevel;
                // The cast keeps the division in floating point.
                buttonElement.ExpProgressLeft.fillAmount = item.ExperienceInfo.CurrentExperience / (float) item.ExperienceInfo.ExperienceToNextLevel;
                buttonElement.ExpProgressRight.fillAmount = 1 - buttonElement.CurrentProgress.fillAmount;

                // Only the first two skill point entries are shown; an item with fewer hides the
                // unused slots.
                SetSkillObject(buttonElement.PointOne, buttonElement.PointOneIcon, buttonElement.PointOneText, item.SkillPoints, 0);
                SetSkillObject(buttonElement.PointTwo, buttonElement.PointTwoIcon, buttonElement.PointTwoText, item.SkillPoints, 1);

                // The avatar is set whenever GetSprite hands the sprite to the callback.
                _parentSubState.UserGameDataController.GetSprite(item.PlayerInfo.AvatarPath,
                    (s, sprite) => { buttonElement.PlayerAvatar.sprite = sprite; });
            }
        }

        /// <summary>
        /// Shows the slot and fills it from array[index] when that entry exists; a null or shorter
        /// array hides the slot. An amount of 2 reads "+2", and the icon comes from _specSprites at
        /// the point type's integer value.
        /// </summary>
        private void SetSkillObject(GameObject parent, Image image, Text text, PlayerSkillPointInfo[] array, int index)
        {
            if (array != null && index < array.Length)
            {
                parent.SetActive(true);
                text.text = cSkillPointPrefix + Convert.ToString(array[index].PointsAmount);
                image.sprite = _specSprites[(int) array[index].PointType];
            }
            else
            {
                parent.SetActive(false);
            }
        }

        /// <summary>
        /// Packs timing, colour, canvas and row data into the controller's init structures; only
        /// the text callback is registered, so rows here have no click handler.
        /// </summary>
        private void InitializeBehaviourData(int contentCount)
        {
            _colors = new[] {Color.white, Color.black};
            var eventProcessors = new EventProcessors
            {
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

            // Builds one row more than the item count, capped at the pool size: 3 items and 6
            // buttons give 4 rows, 10 items give 6 rows, and an empty list gives 1.
            var elementsCount = _elementsData.Length >= _buttons.Length ? _buttons.Length : _elementsData.Length + 1;
            for (var i = 0; i < elementsCount; i++)
            {
                var newElement = new UiElementStatisticsExp(_buttons[i]);
                // Each new row is moved to the front of the sibling order, so earlier buttons end
                // up drawn on top of later ones where rows overlap.
                newElement.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(newElement);
            }
        }

        /// <summary>
        /// The order matters: the data and the row height come first, then the rows and positions,
        /// then the controller init, and only then the layout that uses the controller.
        /// </summary>
        private void ResetScene(Action callback = null)
        {
            // The host team's list is used when its id matches the user's team; any other case
            // uses the guest team's list.
            var isTeamA = _parentSubState.MatchData.HostTeam.TeamId == _parentSubState.UserGameDataController.UserInfo.TeamInfo.TeamId;
            _elementsData = isTeamA ? _parentSubState.MatchData.HostTeam.Experiences : _parentSubState.MatchData.GuestTeam.Experiences;

            // Scale is restored before the height is read from _buttons[0], so the measurement
            // reflects the unscaled button.
            foreach (var button in _buttons)
                button.ElementGo.transform.localScale = Vector3.one;

            _elementButtonHeight = _parentSubState.UiAnimationControllerV2.GetObjectSize(_buttons[0].ElementGo).y;
            _startPosForElements = 1.0f;

            FillElementData();

            // Positions are computed for every button, including those not wrapped as rows. With a
            // step of 99 they are 1, -98 and -197.
            _elementPosition = new float[_buttons.Length];
            for (var i = 0; i < _elementPosition.Length; i++)
                _elementPosition[i] = _startPosForElements - i * DragLimit;

            InitializeBehaviourData(_elementsData.Length);

            for (var i = 0; i < _buttons.Length; i++)
            {
                // Offsets are taken relative to the start, so the first button sits at 0 and each
                // later one is one DragLimit lower.
                var currPos = _elementPosition[i] - _startPosForElements;
                _uiScrollingController.SetObjectPosition(_buttons[i].ElementGo.transform, cHorizontalCenter, currPos);
            }

            _uiScrollingController.FadeUiElementGroup(0, 0.0f, 0, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true));
            _uiScrollingController.SetUiElementText(false);

            // When called from ResetSceneState, this is StartScene.
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Marks the controller Processing while the rows animate in; StartSceneActions then
        /// unlocks input and sets it back to Idle.
        /// </summary>
        private void StartScene()
        {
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
            // Input is locked before the hide starts, so taps are blocked during the exit
            // animation.
            EnableInputLock(true);
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Processing;
            _uiScrollingController.ShowUiElements(false, true, true, callback);
        }

        /// <summary>
        /// When enabled, the panel becomes the last sibling and is drawn above the rest; when
        /// disabled, it goes back to first.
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
        /// Each frame the lock follows the controller: it is released in the Idle or Disabled state
        /// and applied otherwise, and EnableInputLock runs only when that changes.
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
