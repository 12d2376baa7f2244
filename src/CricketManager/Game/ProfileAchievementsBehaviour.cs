/*
 * Shows the player's achievements as a scrolling list built from a fixed pool of row objects, and
 * lets the player collect each achievement's reward. The state hands its services over through
 * InitializeParentState. After that, enabling the object starts a coroutine that registers a
 * rebuild callback and requests the achievements. The scroll controller calls OnSetUiElementText
 * to bind each pooled row to a content item. Collecting a reward sends a request, flies a currency
 * effect to the money panel and refreshes the list. A counter makes sure the reward overlay closes
 * only after both the animation and the refresh have reported back. A fading panel blocks input
 * whenever the scroll controller is not idle.
 */
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class ProfileAchievementsBehaviour : UnitySceneBehaviour, ISceneFinisher
    {
        private const float cAnimationDelay = 0.05f;
        private const float cAnimationTime = 0.1f;
        private const float cLongAnimationTime = 0.3f;

        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// Rows are spaced 5% further apart than their own height.
        /// </summary>
        private const float cUiOverlapModifier = 1.05f;

        private IUiScrolling _uiScrollingController;

        [SerializeField]
        private Canvas _canvas;
        [SerializeField]
        private CanvasScaler _canvasScaler;
        [SerializeField]
        private GameObject _fadingPanel;
        [SerializeField]
        private UiElemContainerProfileAchievements[] _buttons;
        [SerializeField]
        private GameObject _panel;

        [SerializeField]
        private Sprite[] _levelSprites;
        [SerializeField]
        private Sprite[] _buttonSprites;

        [SerializeField]
        private Sprite[] _softCurrencySprites;
        [SerializeField]
        private Sprite[] _hardCurrencySprites;

        [SerializeField]
        private GameObject _achievementFadingPanel;

        [SerializeField]
        private MoneyPanel _moneyPanel;

        /// <summary>
        /// The layout size that the canvas scale factor is measured against.
        /// </summary>
        private readonly Vector2 _referenceResolution = new Vector2(2048, 1536);

        private List<IUIScrollingElement> _elementUiComponents;
        private ProfileAchievementsState _parentSubState;

        /// <summary>
        /// Vertical offset of each button, one entry per button in the pool.
        /// </summary>
        private float[] _elementPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;
        private Vector2 _currentScreenSize;

        private Color[] _colors;

        private bool _sceneStarted;
        private bool _isIdleAnimation;

        private ProfileAchievementItem[] _elementsData;
        /// <summary>
        /// Counts completions of the two steps that follow a collect: the currency text animation
        /// and the achievements refresh. It resets to zero on the second completion.
        /// </summary>
        private int _rewardAccepted;

        private float DragLimit
        {
            // The row pitch. For example, a row height of 200 gives a pitch of 210.
            get { return _elementButtonHeight * cUiOverlapModifier; }
        }

        public void FinishScene(System.Action callback)
        {
            // Hides the rows and locks input before calling the callback. The root state relies on
            // this callback to continue a scene switch.
            EndScene(callback);
        }

        public void InitializeParentState(ProfileAchievementsState parentState)
        {
            _parentSubState = parentState;
            _parentSubState.UiAnimationController.SetDefaultTimers(cAnimationTime, cAnimationDelay);
        }

        public override void OnStart()
        {
            base.OnStart();
            
			// The object is deactivated right after setup, so SceneStarter only does real work on
			// a later activation. An OnEnable that fires before this point exits early because
			// _sceneStarted is still false.
			_uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
            _sceneStarted = true;

			gameObject.SetActive(false);
        }

        public void OnEnable()
        {
            StartCoroutine(SceneStarter());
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
            // With no achievements, drag input is ignored so the list does not move.
            if (_elementsData.Length > 0)
            {
                _uiScrollingController.OnDrag(data);
            }
        }

        public void OnCollectButtonClicked(int index)
        {
            int elementContentIndex;
            int elementUiIndex;
            // The out arguments arrive swapped relative to the callee's parameter names.
            // elementUiIndex receives the content index and elementContentIndex receives the
            // pooled row index, which matches how each is used below.
            GetUiElementIndexes(index, out elementUiIndex, out elementContentIndex);

            _parentSubState.SoundController.PlayButtonClickSound();
            // The item is marked collected locally right away, so any rebinding of the row shows
            // it as already taken.
            _elementsData[elementUiIndex].RewardCollected = true;
            
            var achievementElement = _elementUiComponents[elementContentIndex] as UiElementProfileAchievements;
            _rewardAccepted = 0;
            if (achievementElement == null)
            {
                return;
            }
            
            achievementElement.CollectButton.interactable = false;
            var achievementItem = _elementsData[elementUiIndex];
            // The money panel stays locked until OnAchievementAccepted or OnRequestFailed releases
            // it.
            _moneyPanel.IsLockedForCommercialAnimation = true;
            // Both callbacks re-enable the button. On success, OnAchievementCollected disables it
            // again and switches it to its inactive sprite.
            _parentSubState.UserGameDataController.Team.CollectAchievementReward(achievementItem.Id,
            (data) =>
            {
                achievementElement.CollectButton.interactable = true;
                OnAchievementCollected(achievementItem, achievementElement, achievementItem);
            }, 
            (errorData) =>
            {
                achievementElement.CollectButton.interactable = true;
                OnRequestFailed(errorData);
            });
        }

        public void OnSetUiElementText(int index, int contentIndex)
        {
            // Without data the rows keep whatever they already show.
            if (_elementsData.Length == 0)
            {
                return;
            }

            var uiElement = _elementUiComponents[index] as UiElementProfileAchievements;
            if (uiElement != null)
            {
                var elementData = _elementsData[contentIndex];
                // A reward is collectable only when the server allows it and it has not already
                // been collected locally.
                bool canCollect = elementData.CanCollectReward && !elementData.RewardCollected;
                uiElement.AchievementName.text = _elementsData[contentIndex].Name;

                uiElement.UiGameObject.GetComponent<TooltipButton>().TooltipText = _elementsData[contentIndex].Description;

                uiElement.CollectButton.GetComponent<Image>().sprite = canCollect ? _buttonSprites[0] : _buttonSprites[1];

                // The bar fill is the ratio of progress to its total. For example, 3 of 10 gives
                // 0.3.
                uiElement.Progress.fillAmount = (float)_elementsData[contentIndex].CurrentProgress/_elementsData[contentIndex].TotalProgress; 
                // Building achievements show no numeric progress. Other achievements show text
                // such as "3 / 10", where non-breaking spaces keep it on one line.
                string progress = IsBuildingText(_elementsData[contentIndex].Name) ? string.Empty : string.Format("{0}\u00A0/\u00A0{1}", _elementsData[contentIndex].CurrentProgress, _elementsData[contentIndex].TotalProgress);
                uiElement.ProgressText.text = progress;
                
                uiElement.CollectButton.interactable = canCollect;

                // Sprite index is Level minus 1, except for a collectable level-3 item, which
                // reads index 3. For example, level 2 uses sprite 1, while a collectable level 3
                // uses sprite 3.
                int levelIndex = elementData.CanCollectReward && elementData.Level == 3 ? 0 : 1;
                int index1 = elementData.Level - levelIndex;
                uiElement.Level.sprite = _levelSprites[index1];

                SetupCurrencyImage(uiElement.CoinImage, elementData, canCollect);

                // Only the first reward entry is shown. The amount is 0 when there is no entry.
                int reward = (elementData.RewardInfo != null && elementData.RewardInfo.Length > 0 && elementData.RewardInfo[0] != null) ? elementData.RewardInfo[0].RewardAmount : 0;
                uiElement.Award.text = System.Convert.ToString(reward);
            }
        }

        private bool IsBuildingText(string achievementName)
        {
            // The match is a case-insensitive substring test against these words.
            string [] cBuildings = { "hospital", "stadium", "training camp" };

            foreach (string building in cBuildings)
            {
                if (achievementName.ToLower().Contains(building))
                {
                    return true;
                }
            }

            return false;
        }

        private void SetupCurrencyImage(Image currencyImage, ProfileAchievementItem achievementInfo, bool active)
        {
            // With no reward entry, the image keeps its current sprite.
            if (achievementInfo == null || achievementInfo.RewardInfo == null || achievementInfo.RewardInfo.Length == 0 || achievementInfo.RewardInfo[0] == null)
            {
                return;
            }

            var currencySprites = achievementInfo.RewardInfo[0].RewardType == ECurrencyType.SoftCurrency ? _softCurrencySprites: _hardCurrencySprites;
            // Each currency sprite array holds the active look at index 0 and the inactive look at
            // index 1.
            currencyImage.sprite = active ? currencySprites[0] : currencySprites[1];
        }

        #region Private

        private void SetupAchievementAnimation(ProfileAchievementItem achievementInfo)
        {
            // With nothing to animate, the overlay is hidden and the counter resets. The refresh
            // response then increments the counter only once.
            if (achievementInfo == null || achievementInfo.RewardInfo == null || achievementInfo.RewardInfo.Length == 0 || achievementInfo.RewardInfo[0] == null)
            {
                _achievementFadingPanel.SetActive(false);
                _rewardAccepted = 0;
                return;
            }
            // The overlay fades in and the money panel appears before the pickup effect starts, so
            // the effect has a target.
            ShowAchievementFadingPanel(true, () =>
            {
                bool isSoftCurrency = achievementInfo.RewardInfo[0].RewardType == ECurrencyType.SoftCurrency;
                PlayAchievementPickupAnimation(isSoftCurrency, achievementInfo.RewardInfo[0].RewardAmount);    
            });
        }

        private IEnumerator SceneStarter()
        {
            if (!_sceneStarted)
            {
                yield break;
            }

            // Waits each frame until the state has called InitializeParentState and its animation
            // controller is available.
            while (_parentSubState == null || _parentSubState.UiAnimationController == null)
            {
                yield return null;
            }

            // The registered callback rebuilds and starts the scene when a GetUserAchievements
            // response is routed for ProfileRootState. OnDataUpdated below only rebinds the row
            // text.
            _parentSubState.DependencyController.SetResponseCallback<ProfileRootState, ServerApiData.GetUserAchievements>(
                (achievements) => ResetScene(StartScene));
            _parentSubState.UserGameDataController.Team.GetUserAchievements(-1, false, OnDataUpdated, OnRequestFailed);
        }

        private void OnRequestFailed(RequestErrorData requestErrorData)
        {
            // Undoes every lock that a pending request may hold: money panel, splash screen and
            // input.
            _moneyPanel.IsLockedForCommercialAnimation = false;
            _parentSubState.SplashScreenController.HideSceneSplashScreen();
            EnableInputLock(false);
            _parentSubState.AppTools.MessageBox(requestErrorData.ErrorDescription);
        }

        private void OnDataUpdated(ServerApiData.GetUserAchievements getUserAchievements)
        {
            _elementsData = _parentSubState.UserGameDataController.ProfileAchievements;
            if (_uiScrollingController != null)
            {
                _uiScrollingController.SetUiElementText(false, false);
            }
        }

        private void AdaptScaleCanvas()
        {
            // Uses the smaller of the height and width ratios so the layout fits inside the
            // screen. For example, a 2560x1080 screen gives 0.703 and 1.25, so 0.703 is used.
            float scaleFactor1 = Screen.height/_referenceResolution.y;
            float scaleFactor2 = Screen.width/_referenceResolution.x;

            float scaleFactor = Mathf.Min(scaleFactor1, scaleFactor2);

            _canvasScaler.scaleFactor = scaleFactor;

            // Screen size converted back into layout units, which the scroll controller receives.
            _currentScreenSize = _canvas.pixelRect.size/scaleFactor;
        }

        private void InitializeBehaviourData(int contentCount)
        {
            _colors = new[] {Color.white, Color.black};

            var eventSet = new EventProcessors
            {
                OnSetUiElementText = OnSetUiElementText
            }; 
            var animationInitData = new InitAnimationData(cAnimationTime, cMoveTime, cAnimationDelay, cMoveTime, cUiOverlapModifier);
            var colorInitData = new InitColorData(_colors, _colors);
            var scrollingInitData = new InitScrollingData(_canvas, _canvasScaler, _parentSubState.UiAnimationController, _parentSubState.SoundController, _currentScreenSize);
            // contentCount is the full number of achievements, while the row list holds only the
            // pooled rows.
            var uiElementInitData = new InitUiElementData(_elementUiComponents, _panel, null, _startPosForElements, _elementButtonHeight, contentCount);

            _uiScrollingController.InitUiScrollingController(animationInitData, uiElementInitData, scrollingInitData, colorInitData, 
                eventSet, enableScrollThrough: false);
        }

        private void FillElementData()
        {
            _elementUiComponents = new List<IUIScrollingElement>();

            // Uses every button when there are at least as many items as buttons, otherwise one
            // more row than items. For example, 3 items with 8 buttons gives 4 rows, and 10 items
            // gives 8 rows. The else branch never exceeds the button count.
            int componentsCount = _elementsData.Length >= _buttons.Length ? _buttons.Length : _elementsData.Length + 1;

            for (int i = 0; i < componentsCount; i++)
            {
                var achievementElement = new UiElementProfileAchievements(_buttons[i]);
                // Each new row moves to the front of the sibling list, so the final hierarchy
                // order is reversed.
                achievementElement.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(achievementElement);
            }
        }

        private void ResetScene(System.Action callback = null)
        {
            // Must run first because it sets _currentScreenSize, which InitializeBehaviourData
            // passes on.
            AdaptScaleCanvas();

            _elementsData = _parentSubState.UserGameDataController.ProfileAchievements;
            for (int i = 0; i < _buttons.Length; i++)
            {
                // Scales are reset so the row height is measured at unit scale.
                _buttons[i].ElementGo.transform.localScale = Vector3.one;
            }
            _elementButtonHeight = _parentSubState.UiAnimationController.GetObjectSize(_buttons[0].ElementGo).y;
            _startPosForElements = 1.0f;
            FillElementData();

            _elementPosition = new float[_buttons.Length];
            for (int i = 0; i < _elementPosition.Length; i++)
            {
                // Positions step down by one pitch each. With a pitch of 210 they are 1, -209,
                // -419 and so on.
                _elementPosition[i] = _startPosForElements - i * DragLimit;
            }

            // Must come after FillElementData and the height and start values, since it passes all
            // of them to the scroll controller.
            InitializeBehaviourData(_elementsData.Length);

            for (int i = 0; i < _buttons.Length; i++)
            {
                // Offsets relative to the start: 0, then minus one pitch, then minus two, and so
                // on.
                float pos = _elementPosition[i] - _startPosForElements;
                _uiScrollingController.SetObjectPosition(_buttons[i].ElementGo.transform, cHorizontalCenter, pos);
            }

            // All rows become invisible instantly, so StartScene's show animation begins from
            // fully faded.
            _uiScrollingController.FadeUiElementGroup(0.0f, 0.0f, 0.0f, null,
                _uiScrollingController.GetUiElementsCanvasGroups());
            _uiScrollingController.SetUiElementText(false, false);

            if (callback != null)
            {
                callback();
            }
        }

        private void StartScene()
        {
            AppRoot.LogScreen("Profile_achievements_screen");
            // Leaving the idle state makes Update lock input until StartSceneActions sets the
            // state back to idle.
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.AnimationStartShowUi;
            _uiScrollingController.ShowUiElements(true, true, false, true, StartSceneActions);

            _moneyPanel.InitializeMoneyPanel(_parentSubState.SubSceneSwitcher, _parentSubState.UiAnimationController);
        }

        private void StartSceneActions()
        {
            EnableInputLock(false);
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.AnimationIdle;
        }

        private void EndScene(System.Action callback = null)
        {
            EnableInputLock(true);
            // Hiding reuses the start-show state so that Update keeps input locked throughout.
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.AnimationStartShowUi;
            _uiScrollingController.ShowUiElements(false, true, true, true, callback);
        }

        private void EnableInputLock(bool enable)
        {
			_fadingPanel.SetActive(enable);

			if (enable)
            {
                // As the last sibling, the panel draws on top and catches input. As the first
                // sibling, it sits behind everything.
                _fadingPanel.transform.SetAsLastSibling();
            }
            else
            {
                _fadingPanel.transform.SetAsFirstSibling();
            }
        }

        protected void Update()
        {
            // DragEnd counts as idle. Input lock only changes when idleness flips, not on every
            // frame.
            bool animationIdle = (_uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.AnimationIdle || _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.DragEnd);

            if (_isIdleAnimation == animationIdle)
            {
                return;
            }

            _isIdleAnimation = animationIdle;
            EnableInputLock(!_isIdleAnimation);
        }

        private void GetUiElementIndexes(int selectedGoIndex, out int contentIndex, out int uiElementIndex)
        {
            // Finds the pooled row that uses the pressed button's object and looks up its content
            // index in the controller's mapping. Both results stay -1 if nothing matches.
            var iconGo = _buttons[selectedGoIndex].ElementGo;

            contentIndex = -1;
            uiElementIndex = -1;

            foreach (var element in _elementUiComponents)
            {
                if (element.UiGameObject == iconGo)
                {
                    uiElementIndex = _elementUiComponents.IndexOf(element);
                    contentIndex = _uiScrollingController.GetContentIndexes()[uiElementIndex];
                    break;
                }
            }
        }

        private void PlayAchievementPickupAnimation(bool isSoftCurrency, int cost)
        {
            string prefabName = isSoftCurrency ? "SoftCurencyAchievementFX" : "HardCurencyAchievementFX";

            _parentSubState.ResourcesManager.GetAsset<GameObject>("meshes/prefabs/main", prefabName,
                (prefab) => OnPrefabLoaded(prefab, isSoftCurrency, cost));
        }

        private void OnPrefabLoaded(GameObject prefab, bool isSoftCurrency, int cost)
        {
            CurrencyAchievement animation =
                Instantiate(prefab).GetComponent<CurrencyAchievement>();
            if (animation == null)
            {
                return;
            }
            var centerPosition = _canvas.transform.position;
            
            var coinPosition = isSoftCurrency ? _moneyPanel.SoftCurrencyImage.transform.position : _moneyPanel.HardCurrencyImage.transform.position;
            // The balance is read when the prefab loads. The text then animates from that balance
            // minus the reward up to the balance. For example, 500 with a reward of 50 runs from
            // 450 to 500.
            int currency = isSoftCurrency ? _parentSubState.UserGameDataController.UserBalance.Coins : _parentSubState.UserGameDataController.UserBalance.Boosters;
            animation.AnimateAchievement(centerPosition, coinPosition, System.Convert.ToString(cost), isSoftCurrency, 1.0f, () =>
            {
                _moneyPanel.AnimateCurrencyText(isSoftCurrency, currency - cost, currency, OnAchievementAccepted);
            });
        }

        private void OnAchievementAccepted()
        {
            _rewardAccepted++;
            // The second completion, from either the text animation or the refresh, closes the
            // overlay.
            if (_rewardAccepted == 2)
            {
                _rewardAccepted = 0;
                ShowAchievementFadingPanel(false);
            }
            // Every completion releases the money panel lock.
            _moneyPanel.IsLockedForCommercialAnimation = false;
        }

        private void ShowAchievementFadingPanel(bool show, System.Action callback = null)
        {
            if (show)
            {
                _achievementFadingPanel.SetActive(true);
                // The overlay fades to 0.2 alpha before the money panel is shown.
                _parentSubState.UiAnimationController.FadeObject(_achievementFadingPanel, cAnimationTime, 0.2f,
                    () => _moneyPanel.ShowMoneyPanel(true, callback));
            }
            else
            {
                // Hiding runs in reverse order: the money panel hides, the overlay fades to zero
                // and is then deactivated.
                _moneyPanel.ShowMoneyPanel(false,
                    () =>
                    {
                        _parentSubState.UiAnimationController.FadeObject(_achievementFadingPanel, cAnimationTime, 0.0f,
                            () =>
                            {
                                _achievementFadingPanel.SetActive(false);
                                if (callback != null)
                                {
                                    callback();
                                }
                            }
                        );
                    }
                );
            }
        }

        private void OnAchievementCollected(ProfileAchievementItem achievementItem, UiElementProfileAchievements achievementElement, ProfileAchievementItem achievementInfo)
        {
            // Runs after the response callback re-enabled the button, so the button ends up
            // disabled with its inactive sprite.
            achievementElement.CollectButton.interactable = false;
            achievementElement.CollectButton.GetComponent<Image>().sprite = _buttonSprites[1];
            SetupCurrencyImage(achievementElement.CoinImage, achievementInfo, false);
            SetupAchievementAnimation(achievementItem);
            _parentSubState.SplashScreenController.HideSceneSplashScreen();
            // Both branches count toward the two completions that close the overlay.
            _parentSubState.UserGameDataController.Team.GetUserAchievements(-1, true,
                (achievements) =>
                {
                    OnAchievementAccepted();
                    _elementsData = _parentSubState.UserGameDataController.ProfileAchievements;
                    _uiScrollingController.SetUiElementText(false, false);
                },
                (errorData) =>
                {
                    OnAchievementAccepted();
                    OnRequestFailed(errorData);
                });
        }
        #endregion
    }
}
