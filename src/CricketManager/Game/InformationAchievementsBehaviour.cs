/*
 * Shows a rival team's achievements in a scrolling list that reuses a fixed pool of button
 * containers. An IUiScrolling controller handles positioning, animation and recycling.
 * ResetSceneState shows a splash and requests the achievements; on success ResetScene lays out the
 * pool and configures the controller, then StartScene plays the appearance animation. The
 * controller calls OnSetUiElementText to fill a pooled element from a content index, and
 * GetUiElementIndexes maps a pressed button back to its content. Update keeps a fading panel
 * blocking input while the controller runs any animation other than snapping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class InformationAchievementsBehaviour : CricketSceneBehaviour
    {
        private const float cAnimationDelay = 0.05f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        private const float cUiOverlapModifier = 1.05f;

        /// <summary>
        /// Created in OnSceneEnabled; Update and every input handler use it, so they rely on that
        /// having run first.
        /// </summary>
        private IUiScrolling _uiScrollingController;
        [SerializeField] private Canvas _canvas;
        [SerializeField] private CanvasScaler _canvasScaler;
        [SerializeField] private GameObject _fadingPanel;
        [SerializeField] private UiElemContainerProfileAchievements[] _buttons;
        [SerializeField] private GameObject _panel;
        [SerializeField] private Sprite[] _levelSprites;
        [SerializeField] private Sprite[] _buttonSprites;
        [SerializeField] private Sprite[] _coinSprites;
        private List<IUIScrollingElement> _elementUiComponents;
        private InformationAchievementsState _parentSubState;
        /// <summary>
        /// One y position per pooled button, stepping down by DragLimit from _startPosForElements.
        /// </summary>
        private float[] _elementPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;
        private Color[] _colors;
        private bool _isIdleAnimation;
        private ProfileAchievementItem[] _elementsData;

        public override void FinishScene(Action callback)
        {
            EndScene(callback);
        }

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();
            _parentSubState = GetParentState<InformationAchievementsState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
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

        public void OnDrag(BaseEventData data)
        {
            // Dragging an empty list is ignored.
            if (_elementsData.Length <= 0)
            {
                return;
            }
            
            _uiScrollingController.OnDrag(data);
        }

        public void OnCollectButtonClicked(int index)
        {
            int uiElementIndex;
            int contentIndex;
            // Both indexes stay -1 if the pressed button is not among the active elements.
            GetUiElementIndexes(index, out contentIndex, out uiElementIndex);
            _parentSubState.SoundController.PlayButtonClickSound();
            // The flag is set on the stored achievement before the request is sent.
            _parentSubState.UserGameDataController.RivalUserProfileAchievements[contentIndex].RewardCollected = true;
            var uiElement = _elementUiComponents[uiElementIndex] as UiElementProfileAchievements;

            if (uiElement == null)
            {
                return;
            }
            
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);

            var achievement = _parentSubState.UserGameDataController.RivalUserProfileAchievements[contentIndex];

            // On success the button is disabled and the button and coin sprites switch to index 1.
            // Failures go to OnRequestFailed, which hides the splash and unlocks input.
            _parentSubState.UserGameDataController.Team.CollectAchievementReward(achievement.Id, (ServerApiData.CollectAchievementReward data) =>
            {
                uiElement.CollectButton.interactable = false;
                uiElement.CollectButton.GetComponent<Image>().sprite = _buttonSprites[1];
                uiElement.CoinImage.sprite = _coinSprites[1];

                _parentSubState.SplashScreen.HideSceneSplashScreen();
            }, OnRequestFailed);
        }

        public void OnSetUiElementText(int index, int contentIndex)
        {
            if (_elementsData.Length == 0)
            {
                return;
            }

            var uiElement = _elementUiComponents[index] as UiElementProfileAchievements;

            if (uiElement != null)
            {
                var element = _elementsData[contentIndex];
                // Because this is a constant false, every filled element gets a disabled collect
                // button with the button and coin sprites at index 1.
                const bool enableInteraction = false;
                uiElement.AchievementName.text = element.Name;
                uiElement.CollectButton.interactable = enableInteraction;
                uiElement.CollectButton.GetComponent<Image>().sprite = enableInteraction ? _buttonSprites[0] : _buttonSprites[1];
                uiElement.CoinImage.sprite = enableInteraction ? _coinSprites[0] : _coinSprites[1];
                // The sprite index is Level - 1, except a level 3 achievement with a reward to
                // collect uses 3. So level 2 gives 1, level 3 gives 2, and a collectable level 3
                // gives 3.
                int collectableLevelModifier = element.CanCollectReward && element.Level == 3 ? 0 : 1;
                int spriteIndex = element.Level - collectableLevelModifier;
                uiElement.Level.sprite = _levelSprites[spriteIndex];
                // Example: 4 of 10 gives a fill of 0.4.
                uiElement.Progress.fillAmount = (float) element.CurrentProgress / (float) element.TotalProgress;
                // Non-breaking spaces keep "4 / 10" on one line.
                uiElement.ProgressText.text = string.Format("{0}\u00A0/\u00A0{1}", element.CurrentProgress, element.TotalProgress);
                // Amount of the first reward entry, or 0 when there are no entries or the first is
                // null.
                int price = element.RewardInfo != null && element.RewardInfo.Length > 0 && element.RewardInfo[0] != null ? element.RewardInfo[0].RewardAmount : 0;
                uiElement.Award.text = Convert.ToString(price);
            }
        }

        protected void Update()
        {
            // Idle and SnapAnimation count as idle, and any other state locks input.
            // EnableInputLock is called only when this changes, not every frame.
            bool isIdleState = _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Idle || _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.SnapAnimation;

            if (_isIdleAnimation != isIdleState)
            {
                _isIdleAnimation = isIdleState;
                EnableInputLock(!_isIdleAnimation);
            }
        }

        protected override void ResetSceneState()
        {
            base.ResetSceneState();

            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            // Both callbacks hide the splash again.
            _parentSubState.UserGameDataController.Team.GetUserAchievements(_parentSubState.RivalTeamId, false, OnAchievementsUpdated, OnRequestFailed);
        }

        private void OnRequestFailed(RequestErrorData requestErrorData)
        {
            _parentSubState.AppTools.MessageBox(requestErrorData.ErrorDescription, null, PrineFen.Foundation.MessageTypeId.Ok, null);
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            EnableInputLock(false);
        }

        /// <summary>
        /// ResetScene then reads the achievements from
        /// UserGameDataController.RivalUserProfileAchievements.
        /// </summary>
        private void OnAchievementsUpdated(ServerApiData.GetUserAchievements getUserAchievements)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            ResetScene();
            StartScene();
        }

        private void InitializeBehaviourData(int contentCount)
        {
            // The same two colors are passed as both color sets.
            _colors = new[] { Color.white, Color.black };

            var eventProcessors = new EventProcessors
            {
                OnSetUiElementText = OnSetUiElementText
            };

            var initAnimationData = new InitAnimationData(cLongAnimationTime, cLongAnimationTime, cAnimationDelay, cMoveTime, cUiOverlapModifier);
            var initColorData = new InitColorData(_colors, _colors);

            var initScrollingData = new InitScrollingData(_canvas, _canvasScaler, _parentSubState.UiAnimationControllerV2, _parentSubState.SoundController, ScaledScreenSize);
            // Uses _elementUiComponents, _startPosForElements and _elementButtonHeight, so
            // ResetScene must set these before calling.
            var initUiElementData = new InitUiElementData(_elementUiComponents, _panel, null, _startPosForElements, _elementButtonHeight, contentCount);

            _uiScrollingController.InitUiScrollingController(initAnimationData, initUiElementData, initScrollingData, initColorData, eventProcessors);
        }

        private void FillElementData()
        {
            _elementUiComponents = new List<IUIScrollingElement>();

            // With 6 buttons, 3 achievements give 4 elements and 10 achievements give 6.
            int iterations = _elementsData.Length >= _buttons.Length ? _buttons.Length : _elementsData.Length + 1;

            for (int i = 0; i < iterations; i++)
            {
                var buttonElement = new UiElementProfileAchievements(_buttons[i]);
                // Each container becomes the first sibling, so the last one added is drawn first,
                // beneath the others.
                buttonElement.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(buttonElement);
            }
        }

        private void ResetScene()
        {
            _elementsData = _parentSubState.UserGameDataController.RivalUserProfileAchievements;

            foreach (var button in _buttons)
            {
                // Scales are reset before the first button's size is measured below.
                button.ElementGo.transform.localScale = Vector3.one;
            }

            _elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_buttons[0].ElementGo).y;
            _startPosForElements = 1f;

            FillElementData();

            _elementPosition = new float[_buttons.Length];

            for (int i = 0; i < _elementPosition.Length; i++)
            {
                // Example: a button 100 high gives DragLimit 105 and positions 1, -104, -209.
                _elementPosition[i] = _startPosForElements - i * DragLimit;
            }

            InitializeBehaviourData(_elementsData.Length);

            for (int i = 0; i < _buttons.Length; i++)
            {
                // Offsets relative to the start are 0, -105, -210, centred horizontally at 0.5.
                float yOffset = _elementPosition[i] - _startPosForElements;
                _uiScrollingController.SetObjectPosition(_buttons[i].ElementGo.transform, cHorizontalCenter, yOffset);
            }

            // All element groups fade to alpha 0 in zero time, so the appearance animation starts
            // from hidden. The texts are then filled through OnSetUiElementText.
            _uiScrollingController.FadeUiElementGroup(0f, 0f, 0f, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true));
            _uiScrollingController.SetUiElementText(false, false);
        }

        private void StartScene()
        {
            // The state is set first so Update locks input during the appearance.
            // StartSceneActions unlocks input and returns to Idle.
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.AppearanceAnimation;
            _uiScrollingController.ShowUiElements(true, true, false, true, StartSceneActions);
        }

        private void StartSceneActions()
        {
            EnableInputLock(false);
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
        }

        private void EndScene(Action callback = null)
        {
            // Input is locked before the exit animation, and the caller's callback goes to
            // ShowUiElements.
            EnableInputLock(true);
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.AppearanceAnimation;
            _uiScrollingController.ShowUiElements(false, true, true, true, callback);
        }

        private void EnableInputLock(bool enable)
        {
            _fadingPanel.SetActive(enable);

            if (enable)
            {
                _fadingPanel.transform.SetAsLastSibling();
            }
            else
            {
                _fadingPanel.transform.SetAsFirstSibling();
            }
        }

        private void GetUiElementIndexes(int selectedGoIndex, out int contentIndex, out int uiElementIndex)
        {
            // Maps a pool button index to its position in _elementUiComponents, then to a content
            // index through the controller's current content index table.
            GameObject selectedGo = _buttons[selectedGoIndex].ElementGo;
            contentIndex = -1;
            uiElementIndex = -1;

            foreach (IUIScrollingElement elemComponent in _elementUiComponents)
            {
                if (elemComponent.UiGameObject == selectedGo)
                {
                    uiElementIndex = _elementUiComponents.IndexOf(elemComponent);
                    contentIndex = _uiScrollingController.GetContentIndexes()[uiElementIndex];
                    break;
                }
            }
        }

        private float DragLimit {
            // The button height plus 5%, used as the spacing between pooled buttons.
            get { return _elementButtonHeight * cUiOverlapModifier; }
        }
    }
}
