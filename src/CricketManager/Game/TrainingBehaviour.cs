/*
 * Drives the training screen UI: a scrolling list of training slots plus top, bottom and center
 * buttons. Each slot switches between an empty view, a starter panel (Preparing) and a timer panel
 * (Started). OnStart builds the slot data and the scrolling controller, then deactivates the
 * object. A later enable runs SceneStarter, which waits for TrainingState to hand itself in
 * through InitializeParentState, rebuilds the layout and animates the scene in. Button handlers
 * change TrainingSlots and redraw slots through OnSetUiElementText, which is also registered with
 * the scrolling controller. Leaving the screen plays EndScene first and calls the parent state's
 * navigation method only afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace CricketManager.Game
{
    public class TrainingBehaviour : UIScrollingSceneBehaviour
    {
        #region Constants
        private const float cAnimationTime = 0.1f;
        private const float cAnimationDelay = 0.05f;
        private const float cLongAnimationTime = 0.3f;
        private const float cShadowCoefficient = 0.4f;
        /// <summary>
        /// Minutes per hour for the timer text: a time of 75 gives 75 / 60 = 1 hour and 75 % 60 =
        /// 15 minutes.
        /// </summary>
        private const int cMinCount = 60;
        private const float cDefaultAnimationTime = 1f;
        private const float cDefaultAnimationDelay = 0.5f;
        private const float cInverseAngle = 180f;
        /// <summary>
        /// Value given to both Estimate and CurrentTime of every slot built in InitTestPlayerInfo,
        /// so a started slot's fill is 15 / 15 = 1.
        /// </summary>
        private const int cTempTimerValue = 15;
        /// <summary>
        /// Added to the lock panel's sibling count so the input lock sits second from last among
        /// its siblings; with 6 children it goes to index 4.
        /// </summary>
        private const int cPrelastIndex = -2;
        private const float cScrollRectDefaultPosition = 5f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// Controls overlap: slots are spaced at 94% of a slot's height, and the list starts 94% of
        /// the training image's height below the top.
        /// </summary>
        private const float cOverlapModifier = 0.94f;
        /// <summary>
        /// Scale the bottom panel icons reach when shown, while the back and triangle buttons are
        /// shown at full size.
        /// </summary>
        private const float cIconScale = 0.8f;
        private const string cCounterStringFormat = "Finished in: {0}h {1}min";
        private const string cStarterEstimateFormat = "({0} min)";
        private const string cMinuteStringFormat = "({0} min)";
        private const string cTrainingStringFormat = "{0} Training";
        #endregion

        #region Variables
        /// <summary>
        /// Design resolution that AdaptScaleCanvas divides the screen size by to get the canvas
        /// scale factor.
        /// </summary>
        private readonly Vector2 _referenceResolution = new Vector2(2048, 1536);

        private IUiScrolling _uiScrollingController;

        /// <summary>
        /// Set by InitializeParentState; most handlers call through it, so they assume it has been
        /// assigned.
        /// </summary>
        private TrainingState _parentSubState;

        [SerializeField] private Canvas _canvas;

        [SerializeField] private CanvasScaler _canvasScaler;

        [SerializeField] private GameObject _fadingPanel;

        [SerializeField] private GameObject _trainingImage;

        [SerializeField] private GameObject _backButton;

        [SerializeField] private GameObject _messagePanel;

        [SerializeField] private GameObject _shadowImage;

        [SerializeField] private MoneyPanel _moneyPanel;

        [SerializeField] private GameObject _triangleButton;

        /// <summary>
        /// These per-slot arrays are indexed by a slot's position in _trainingSlot, which
        /// OnSetUiElementText computes from the UI component.
        /// </summary>
        [SerializeField] private Text[] _firstPlayerText;

        [SerializeField] private Text[] _secondPlayerText;

        [SerializeField] private GameObject[] _firstPlayerGameObject;

        [SerializeField] private GameObject[] _secondPlayerGameObject;

        [SerializeField] private GameObject[] _skillPickGameObject;

        [SerializeField] private CanvasGroup[] _starter;

        [SerializeField] private Text[] _starterType;

        [SerializeField] private Text[] _starterEstimate;

        [SerializeField] private Text[] _starterStateLabel;

        [SerializeField] private GameObject[] _starterButton;

        [SerializeField] private CanvasGroup[] _timer;

        [SerializeField] private Text[] _timerType;

        [SerializeField] private Text[] _timerTime;

        [SerializeField] private Image[] _timerImage;

        [SerializeField] private GameObject[] _timerCoinButton;

        [SerializeField] private GameObject[] _timerCancelButton;

        /// <summary>
        /// Root objects of the training slots; their order sets the base layout and the index into
        /// the per-slot arrays.
        /// </summary>
        [SerializeField] private List<GameObject> _trainingSlot;

        [SerializeField] private CanvasGroup[] _levelingIcon;

        // Bottom panel
        [SerializeField] private GameObject _financeButton;

        [SerializeField] private GameObject _friendsButton;

        [SerializeField] private GameObject _mailButton;

        [SerializeField] private GameObject _settingsButton;

        // Center panel
        [SerializeField] private ScrollRect _contentScrollRect;

        [SerializeField] private Text _coinsText;

        [SerializeField] private Text _boostersText;

        [SerializeField] private Text _mailText;

        // UiScrolling
        private List<IUIScrollingElement> _trainingSlotUiComponents;

        private GameObject[] _sceneObjects;

        private GameObject[] _scaledIcons;

        /// <summary>
        /// Vertical position of each slot, stepping DragLimit downward from _startPosForPlayerInfo.
        /// </summary>
        private float[] _playerInfoPosition;

        private float _startPosForPlayerInfo;

        private float _playerInfoButtonHeight;

        private Vector2 _currentScreenSize;

        /// <summary>
        /// The slot button and player number picked by OnAssignPlayerClicked, plus their derived
        /// content and UI element indexes; each is -1 until the first pick.
        /// </summary>
        private int _currentClickedButton = -1;

        private int _currentPlayerNumber = -1;

        private int _currentContentIndex = -1;

        private int _currentUiElementIndex = -1;

        /// <summary>
        /// Whether the slot list is shown; the triangle button flips it only after its show or hide
        /// animation ends.
        /// </summary>
        private bool _buttonsShown = true;

        /// <summary>
        /// Set at the end of OnStart; SceneStarter does nothing while it is false.
        /// </summary>
        private bool _sceneStarted;
        #endregion

        #region Properties
        public List<TrainingItem> TrainingSlots { get; private set; }

        /// <summary>
        /// Spacing between neighbouring slots: a slot height of 0.2 gives 0.2 * 0.94 = 0.188.
        /// </summary>
        private float DragLimit
        {
            get { return _playerInfoButtonHeight * cOverlapModifier; }
        }
        #endregion

        /// <summary>
        /// Called by TrainingState once this behaviour exists; sets the animation controller's
        /// default duration to 1 and its delay to 0.5.
        /// </summary>
        public void InitializeParentState(TrainingState parentState)
        {
            _parentSubState = parentState;
            _parentSubState.UiAnimationController.SetDefaultTimers(cDefaultAnimationTime, cDefaultAnimationDelay);
        }

        /// <summary>
        /// Every enable restarts the scene sequence, but an enable before OnStart has run exits
        /// early because _sceneStarted is still false.
        /// </summary>
        public void OnEnable()
        {
            StartCoroutine(SceneStarter());
        }

        /// <summary>
        /// Builds the slot data and the scene object groups, then deactivates itself, so the scene
        /// first appears on a later enable that runs SceneStarter.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);

            InitTestPlayerInfo();

            _sceneObjects = new[] { _backButton, _triangleButton };

            _scaledIcons = new[]
            {
                _financeButton, _friendsButton, _mailButton, _settingsButton
            };

            _sceneStarted = true;

            gameObject.SetActive(false);
        }

        #region Top panel
        /// <summary>
        /// The top panel buttons, and the friends and shop buttons, only play the click sound.
        /// </summary>
        public void OnMoneyPlusButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        public void OnBoostersPlusButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        public void OnRatingButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }
        #endregion

        #region Bottom panel
        public void OnFriendsButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        public void OnShopButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        /// <summary>
        /// Ignored while a scroll animation runs. Input stays locked through the exit animation;
        /// EndSceneActions then unlocks it, resets the triangle and runs the parent's back
        /// navigation.
        /// </summary>
        public void OnBackButtonClicked()
        {
            if(_uiScrollingController.UiAnimationState != UiScrollingController.EUiAnimationState.Idle)
            {
                return;
            }

            _parentSubState.SoundController.PlayButtonClickSound();

            EnableInputLock(true);

            EndScene(() =>
            {
                EndSceneActions(_parentSubState.ProcessTrainingBackClick);
            });
        }

        public void OnDragEnded()
        {
            _uiScrollingController.OnDragEnded();
        }

        public void OnPlayerInfoButtonDown()
        {
            _uiScrollingController.OnUiElementDown();
        }

        public void OnPlayerInfoButtonUp()
        {
            _uiScrollingController.OnUiElementUp();
        }

        /// <summary>
        /// Unlike the back button, these exits neither check the animation state nor lock input;
        /// the parent's handler is passed as the completion callback of the hide animation.
        /// </summary>
        public void OnMailButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            EndScene(_parentSubState.ProcessMailClick);
        }

        public void OnSettingsButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            EndScene(_parentSubState.ProcessSettingsClick);
        }

        public void OnFinanceButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            EndScene(_parentSubState.ProcessFinanceClick);
        }

        public void OnDrag(BaseEventData data)
        {
            _uiScrollingController.OnDrag(data);
        }
        #endregion

        #region Center panel
        /// <summary>
        /// Toggles the slot list: rotates the triangle 180 degrees, moves the training image in or
        /// out and shows or hides the slots. Input stays locked until the animation's callback
        /// flips _buttonsShown.
        /// </summary>
        public void OnTriangleClicked()
        {
            if(_uiScrollingController.UiAnimationState != UiScrollingController.EUiAnimationState.Idle)
            {
                return;
            }

            _parentSubState.SoundController.PlayButtonClickSound();

            EnableInputLock(true);

            _parentSubState.UiAnimationController.RotateObject(_triangleButton, cAnimationTime, new Vector3(0f, 0f, cInverseAngle));

            // When the list is shown again, the fourth slot component is made fully transparent at
            // once, before the show animation starts.
            if (!_buttonsShown)
            {
                _uiScrollingController.FadeUiElement(_trainingSlotUiComponents[3].UiCanvasGroup, 0f, 0f);
            }

            ShowTrainingImage(!_buttonsShown);

            _uiScrollingController.ShowUiElements(!_buttonsShown, true, _buttonsShown, () =>
            {
                _buttonsShown = !_buttonsShown;

                EnableInputLock(false);
            });

            // Sent before the callback flips the flag, so unless the animation completes
            // synchronously the parent receives the value from before this click.
            _parentSubState.SendStateParams(_buttonsShown);
        }
        #endregion

        /// <summary>
        /// Gives the player picked from the list to the slot and player number stored by
        /// OnAssignPlayerClicked (index 7 names it Player 7). It then redraws the slot, shows its
        /// starter and closes the list.
        /// </summary>
        public void OnPlayerItemClicked(int index)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            TrainingSlots[_currentContentIndex].Players[_currentPlayerNumber].Name =
                string.Format("Player {0}", index);

            OnSetUiElementText(_currentUiElementIndex, _currentContentIndex);

            ShowStarter(_currentClickedButton);

            ShowPlayerListPanel(false);
        }

        /// <summary>
        /// Starts the slot's timer only if its item allows it; slot texts are refreshed either way.
        /// </summary>
        public void OnStartTimerClicked(int index)
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            int contentIndex;
            int uiElementIndex;
            GetUiElementIndexes(index, out contentIndex, out uiElementIndex);
            if (TrainingSlots[contentIndex].CanStart)
            {
                ShowTimer(index);
            }

            _uiScrollingController.SetUiElementText();
        }

        /// <summary>
        /// Clears both player names and sends the slot back to its starter panel in the Preparing
        /// state.
        /// </summary>
        public void OnCancelTrainingClicked(int index)
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            int contentIndex;
            int uiElementIndex;
            GetUiElementIndexes(index, out contentIndex, out uiElementIndex);
            TrainingSlots[contentIndex].Players[0].Name = string.Empty;
            TrainingSlots[contentIndex].Players[1].Name = string.Empty;
            ShowStarter(index);
        }

        /// <summary>
        /// Each character of indexes is one digit: the first is the slot button and the second the
        /// player number, so "10" picks button 1, player 0, and only single-digit values fit. The
        /// list opens only if the slot accepts a player.
        /// </summary>
        public void OnAssignPlayerClicked(string indexes)
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            _currentClickedButton = int.Parse(indexes[0].ToString());

            _currentPlayerNumber = int.Parse(indexes[1].ToString());

            GetUiElementIndexes(_currentClickedButton, out _currentContentIndex, out _currentUiElementIndex);

            if (TrainingSlots[_currentContentIndex].CanSetPlayer)
            {
                ShowPlayerListPanel(true);
            }
        }

        public void OnClosePlayerPanelClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            ShowPlayerListPanel(false);
        }

        /// <summary>
        /// Scales the shadow in or out and fades it to 0.4 opacity when shown, or to 0 when hidden.
        /// </summary>
        public override void ProcessShadow(bool show)
        {
            var value = show ? cShadowCoefficient : 0f;

            _parentSubState.UiAnimationController.ScaleObject(_shadowImage, cAnimationTime, show);

            _parentSubState.UiAnimationController.FadeObject(_shadowImage, cAnimationTime, value);
        }

        /// <summary>
        /// Redraws one slot. index is a position in _trainingSlotUiComponents, and its game
        /// object's position in _trainingSlot selects the per-slot arrays. contentIndex separately
        /// selects the data item, so a scrolled element can show any item.
        /// </summary>
        public override void OnSetUiElementText(int index, int contentIndex)
        {
            var uiElementIndex = _trainingSlot.IndexOf(_trainingSlotUiComponents[index].UiGameObject);

            // Empty hides both panels, Preparing shows only the starter and Started shows only the
            // timer; a state not listed here leaves panel visibility unchanged.
            switch (TrainingSlots[contentIndex].State)
            {
                case TrainingItem.ETrainingItemState.Empty:
                    _timer[uiElementIndex].alpha = 0f;
                    _timer[uiElementIndex].blocksRaycasts = false;

                    _starter[uiElementIndex].alpha = 0f;
                    _starter[uiElementIndex].blocksRaycasts = false;

                    _starterEstimate[uiElementIndex].text = string.Format(cStarterEstimateFormat,
                        TrainingSlots[contentIndex].Estimate);
                    _starterType[uiElementIndex].text = TrainingSlots[contentIndex].TrainingSkill.ToString();
                    break;
                case TrainingItem.ETrainingItemState.Preparing:
                    _timer[uiElementIndex].alpha = 0f;
                    _timer[uiElementIndex].blocksRaycasts = false;

                    _starter[uiElementIndex].alpha = 1f;
                    _starter[uiElementIndex].blocksRaycasts = true;

                    _starterEstimate[uiElementIndex].text = string.Format(cStarterEstimateFormat,
                        TrainingSlots[contentIndex].Estimate);
                    _starterType[uiElementIndex].text = TrainingSlots[contentIndex].TrainingSkill.ToString();
                    break;
                case TrainingItem.ETrainingItemState.Started:
                    _timer[uiElementIndex].alpha = 1f;
                    _timer[uiElementIndex].blocksRaycasts = true;

                    _starter[uiElementIndex].alpha = 0f;
                    _starter[uiElementIndex].blocksRaycasts = false;

                    _timerType[uiElementIndex].text = string.Format(cTrainingStringFormat,
                        TrainingSlots[contentIndex].TrainingSkill);
                    var currentTime = TrainingSlots[contentIndex].CurrentTime;
                    var estimate = TrainingSlots[contentIndex].Estimate;
                    // With CurrentTime 15 this gives 0 hours and 15 minutes, and the fill is 15 /
                    // 15 = 1.
                    var finishedValue = Mathf.FloorToInt(currentTime / cMinCount);
                    var minValue = currentTime % cMinCount;
                    var coutnerString = string.Format(cCounterStringFormat, finishedValue, minValue);
                    _timerTime[uiElementIndex].text = coutnerString;
                    _timerImage[uiElementIndex].fillAmount = currentTime / (float)estimate;
                    break;
            }

            // Player names are written in every state, so empty names clear the labels.
            _firstPlayerText[uiElementIndex].text = TrainingSlots[contentIndex].Players[0].Name;
            _secondPlayerText[uiElementIndex].text = TrainingSlots[contentIndex].Players[1].Name;
        }

        /// <summary>
        /// Waits one frame at a time until the parent state and its animation controller exist,
        /// then tells the parent the list's hidden flag. It then rebuilds the layout and starts the
        /// scene once the reset's fade completes.
        /// </summary>
        private IEnumerator SceneStarter()
        {
            if(!_sceneStarted)
            {
                yield break;
            }

            while(!_parentSubState || _parentSubState.UiAnimationController == null)
            {
                yield return null;
            }

            _parentSubState.SendStateParams(!_buttonsShown);

            ResetScene(() =>
            {
                OnSceneResetFinished(StartScene);
            });
        }

        /// <summary>
        /// Formats timer as hours and minutes and fills image by timer / time; time 120 and timer
        /// 75 give 1h 15min and a fill of 0.625.
        /// </summary>
        private static void ProcessTimer(Text textObj, Image image, int time, int timer)
        {
            var finishedValue = Mathf.FloorToInt(timer / cMinCount);
            var minValue = timer % cMinCount;
            var coutnerString = string.Format(cCounterStringFormat, finishedValue, minValue);

            textObj.text = coutnerString;

            image.fillAmount = timer / (float)time;
        }

        private static void OnSceneResetFinished(System.Action callback)
        {
            if(callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Locks input on both paths, but only hiding unlocks it, after the panel has left the
        /// screen. Vertical scrolling is on only while the list is shown and is reset to its
        /// default position on hide.
        /// </summary>
        private void ShowPlayerListPanel(bool show)
        {
            EnableInputLock(true);

            if(show)
            {
                _parentSubState.UiAnimationController.MoveObject(_messagePanel, cAnimationTime, cHorizontalCenter,
                    cHorizontalCenter, true, true, ()=>
                    {
                        _contentScrollRect.vertical = true;
                    });
            }
            else
            {
                _parentSubState.UiAnimationController.MoveObjectOutOfScreen(_messagePanel, cAnimationTime,
                    UiAnimationController.EMoveDirection.Down, ()=>
                    {
                        _contentScrollRect.vertical = false;
                        _contentScrollRect.verticalNormalizedPosition = cScrollRectDefaultPosition;

                        EnableInputLock(false);
                    });
            }
        }

        /// <summary>
        /// Moves a slot to Preparing. It first redraws the slot with its current state and makes
        /// the starter clickable instead of the timer. It then fades out whichever of the leveling
        /// icon or timer was visible before fading the starter in. The state changes only after
        /// that fade-out ends.
        /// </summary>
        private void ShowStarter(int index)
        {
            int contentIndex;
            int uiElementIndex;
            GetUiElementIndexes(index, out contentIndex, out uiElementIndex);

            OnSetUiElementText(uiElementIndex, contentIndex);

            _timer[index].blocksRaycasts = false;
            _starter[index].blocksRaycasts = true;

            if (TrainingSlots[contentIndex].State == TrainingItem.ETrainingItemState.Empty)
            {
                _uiScrollingController.FadeUiElement(_levelingIcon[index], cAnimationTime, 0f, () =>
                {
                    TrainingSlots[contentIndex].State = TrainingItem.ETrainingItemState.Preparing;
                    _uiScrollingController.FadeUiElement(_starter[index], cAnimationTime, 1f);
                });
            }
            else if (TrainingSlots[contentIndex].State == TrainingItem.ETrainingItemState.Started)
            {
                _uiScrollingController.FadeUiElement(_timer[index], cAnimationTime, 0f, () =>
                {
                    TrainingSlots[contentIndex].State = TrainingItem.ETrainingItemState.Preparing;
                    _uiScrollingController.FadeUiElement(_starter[index], cAnimationTime, 1f);
                });
            }
            else
            {
                TrainingSlots[contentIndex].State = TrainingItem.ETrainingItemState.Preparing;
                _uiScrollingController.FadeUiElement(_starter[_currentClickedButton], cAnimationTime, 1f);
            }
        }

        /// <summary>
        /// Moves a slot to Started. It fills the timer text, forces the fill to 1 and swaps which
        /// panel takes clicks. It then fades the starter out, and only afterwards sets the state,
        /// fades the timer in and refreshes all texts.
        /// </summary>
        private void ShowTimer(int index)
        {
            int contentIndex;
            int uiElementIndex;
            GetUiElementIndexes(index, out contentIndex, out uiElementIndex);

            OnSetUiElementText(uiElementIndex, contentIndex);
            
            ProcessTimer(_timerTime[index], _timerImage[index],
                TrainingSlots[contentIndex].Estimate, TrainingSlots[contentIndex].CurrentTime);
            _timerImage[index].fillAmount = 1f;

            _timer[index].blocksRaycasts = true;
            _starter[index].blocksRaycasts = false;

            _uiScrollingController.FadeUiElement(_starter[index], cAnimationTime, 0f, () =>
            {
                TrainingSlots[contentIndex].State = TrainingItem.ETrainingItemState.Started;
                _uiScrollingController.FadeUiElement(_timer[index], cAnimationTime, 1f);
                _uiScrollingController.SetUiElementText();
            });
        }

        /// <summary>
        /// Maps a slot button index to indexes. The parent of that button's first-player object is
        /// the slot root, its position in _trainingSlotUiComponents is the UI element index, and
        /// the controller's content index table gives the data index. Both stay -1 if no component
        /// matches.
        /// </summary>
        private void GetUiElementIndexes(int selectedGoIndex, out int contentIndex, out int uiElementIndex)
        {
            var trainingGo = _firstPlayerGameObject[selectedGoIndex].transform.parent.gameObject;
            contentIndex = -1;
            uiElementIndex = -1;
            foreach (var sloatComponent in _trainingSlotUiComponents)
            {
                if(sloatComponent.UiGameObject != trainingGo)
                {
                    continue;
                }

                uiElementIndex = _trainingSlotUiComponents.IndexOf(sloatComponent);
                contentIndex = _uiScrollingController.GetContentIndexes()[uiElementIndex];
                break;
            }
        }

        /// <summary>
        /// Rebuilds the layout. It rescales the canvas, restores slot scale, measures the training
        /// image and slots and places each slot DragLimit below the previous one. It then
        /// configures the scrolling controller and runs a group fade on its slot canvas groups,
        /// whose completion invokes callback.
        /// </summary>
        private void ResetScene(System.Action callback = null)
        {
            AdaptScaleCanvas();

            foreach (var sloat in _trainingSlot)
            {
                // Slots are returned to unit scale before their height is measured below.
                sloat.transform.localScale = Vector3.one;
            }

            // 1 plus the object's height places the image and money panel beyond the top edge in
            // viewport terms, ready to be moved in.
            var trainingImageSize = 1f + _parentSubState.UiAnimationController.GetObjectSize(_trainingImage).y;
            var moneyPanelSize = 1f + _parentSubState.UiAnimationController.GetObjectSize(_moneyPanel.gameObject).y;

            _playerInfoButtonHeight = _parentSubState.UiAnimationController.GetObjectSize(_trainingSlot[0]).y;
            var trainingImageHeight = _parentSubState.UiAnimationController.GetObjectSize(_trainingImage).y;
            // An image height of 0.3 gives 1 - 0.3 * 0.94 = 0.718.
            _startPosForPlayerInfo = 1f - trainingImageHeight * cOverlapModifier;

            // Must run before InitializeBehaviourData, which hands the new component list to the
            // controller.
            FillPlayerInfoData();

            _playerInfoPosition = new float[_trainingSlot.Count];
            for(var i = 0; i < _playerInfoPosition.Length; i++)
            {
                _playerInfoPosition[i] = _startPosForPlayerInfo - i * DragLimit;
            }

            InitializeBehaviourData();

            _parentSubState.UiAnimationController.SetObjectViewportPos(_trainingImage, cHorizontalCenter, trainingImageSize);
            _parentSubState.UiAnimationController.SetObjectViewportPos(_moneyPanel.gameObject, cHorizontalCenter, moneyPanelSize);

            for(var i = 0; i < _trainingSlot.Count; i++)
            {
                // Measured relative to the first slot, so slots sit at 0, -DragLimit, -2 *
                // DragLimit and so on.
                var trainingSlotPos = _playerInfoPosition[i] - _startPosForPlayerInfo;
                _uiScrollingController.SetObjectPosition(_trainingSlot[i].transform, cHorizontalCenter, trainingSlotPos);
            }

            _uiScrollingController.SetUiElements(_trainingSlotUiComponents, () =>
            {
                _uiScrollingController.FadeUiElementGroup(0f, 0f, 0f, callback, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            });

            _uiScrollingController.SetUiElementText();
        }

        /// <summary>
        /// Shows the number of letters held in user data.
        /// </summary>
        private void UpdateMailText()
        {
            _mailText.text = _parentSubState.UserGameDataController.Letters.Count.ToString();
        }

        /// <summary>
        /// Wraps each slot root in a new component and makes it the first sibling. For slots A, B,
        /// C the sibling order ends as C, B, A, so earlier slots draw over later ones.
        /// </summary>
        private void FillPlayerInfoData()
        {
            _trainingSlotUiComponents = new List<IUIScrollingElement>();

            foreach(var trainingSlot in _trainingSlot)
            {
                var trainingSlotUiComponent = new PlayerTrainingInfoUiComponent(trainingSlot);

                trainingSlotUiComponent.UiGameObject.transform.SetAsFirstSibling();

                _trainingSlotUiComponents.Add(trainingSlotUiComponent);
            }
        }

        /// <summary>
        /// Binds this behaviour's handlers and its animation, screen and slot settings into the
        /// scrolling controller. ResetScene calls it after the slot components and sizes are set.
        /// </summary>
        private void InitializeBehaviourData()
        {
            var eventProcessors = new EventProcessors
            {
                OnUiElementClicked = OnUiElementClicked, OnCloseUiElementContent = OnCloseUiElementContent,
                OnDelete = OnDelete, OnInitUiElementContent = OnInitUiElementContent,
                OnOpenUiElementContent = OnOpenUiElementContent, OnProcessUiElementFade = OnProcessUiElementFade,
                OnSetUiElementText = OnSetUiElementText, OnUiElementContentOpened = OnUiElementContentOpened,
                ProcessShadow = ProcessShadow
            };

            var animationValues = new InitAnimationData(cAnimationTime, cLongAnimationTime, cAnimationDelay, cMoveTime, cOverlapModifier);
            var colorValues = new InitColorData();

            var scrollingValues = new InitScrollingData(_canvas, _canvasScaler, _parentSubState.UiAnimationController, _parentSubState.SoundController, _currentScreenSize);

            var uiElementValues = new InitUiElementData(_trainingSlotUiComponents, _messagePanel, _messagePanel,
                _startPosForPlayerInfo, _playerInfoButtonHeight, TrainingSlots.Count);

            _uiScrollingController.InitUiScrollingController(animationValues, uiElementValues, scrollingValues,
                colorValues, eventProcessors, false, false, false, false, true, false, true );
        } 

        /// <summary>
        /// Scales the canvas by the smaller of the height and width ratios to 2048 x 1536; 1920 x
        /// 1080 gives min(0.703, 0.9375) = 0.703. The canvas size is kept in reference units.
        /// </summary>
        private void AdaptScaleCanvas()
        {
            var scaleHeight = Screen.height / _referenceResolution.y;
            var scaleWidht = Screen.width / _referenceResolution.x;
            var scale = Mathf.Min(scaleHeight, scaleWidht);
            _canvasScaler.scaleFactor = scale;

            _currentScreenSize = _canvas.pixelRect.size / scale;
        }

        /// <summary>
        /// Marks the controller as Moving, so back and triangle clicks are ignored until
        /// StartSceneActions sets it back to Idle after the slots are shown.
        /// </summary>
        private void StartScene()
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Moving;

            ShowTrainingImage(_buttonsShown);
            ShowObjects(true, 1f, _sceneObjects);
            ShowObjects(true, cIconScale, _scaledIcons);
            _uiScrollingController.SetUiElementText();

            _uiScrollingController.ShowUiElements(_buttonsShown, true, false, true, StartSceneActions);
        }

        private void ShowTrainingImage(bool show)
        {
            if(show)
            {
                _parentSubState.UiAnimationController.MoveObject(_trainingImage, cAnimationTime, cHorizontalCenter, 1f);
            }
            else
            {
                _parentSubState.UiAnimationController.MoveObjectOutOfScreen(_trainingImage, cAnimationTime,
                    UiAnimationController.EMoveDirection.Up);
            }
        }

        /// <summary>
        /// Hides every scene element and tells the parent the list is hidden; callback runs when
        /// the slot hide animation ends.
        /// </summary>
        private void EndScene(System.Action callback = null)
        {
            _moneyPanel.ShowMoneyPanel(false);
            ShowTrainingImage(false);
            ShowObjects(false, 1f, _sceneObjects);
            ShowObjects(false, cIconScale, _scaledIcons);

            _parentSubState.SendStateParams(false);
            _uiScrollingController.ShowUiElements(false, true, true, true, callback);
        }

        /// <summary>
        /// Resets the triangle to 0 degrees so the next scene starts unrotated, unlocks input and
        /// runs callback through the parent's fade.
        /// </summary>
        private void EndSceneActions(System.Action callback)
        {
            _triangleButton.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));

            EnableInputLock(false);

            _parentSubState.StartFadeScreen(false, callback);
        }

        /// <summary>
        /// The lock panel blocks clicks while it is active. When enabled it moves to second from
        /// last among its siblings; when disabled it goes back to first.
        /// </summary>
        private void EnableInputLock(bool enable)
        {
            _fadingPanel.SetActive(enable);
            if (enable)
            {
                var lockPos = _fadingPanel.transform.parent.childCount + cPrelastIndex;
                _fadingPanel.transform.SetSiblingIndex(lockPos);
            }
            else
            {
                _fadingPanel.transform.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// Scales and fades a group in or out with a staggered delay; callback runs when the fade
        /// completes.
        /// </summary>
        private void ShowObjects(bool show, float iconFullSize, GameObject[] objs, float customDelay = cAnimationDelay, System.Action callback = null)
        {
            var value = show ? 1f : 0f;

            _parentSubState.UiAnimationController.ScaleObjectGroup(cAnimationTime, customDelay, show, objs);

            _parentSubState.UiAnimationController.FadeObjectGroup(cAnimationTime, customDelay, value, callback, objs);
        }

        private void StartSceneActions()
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;

            _moneyPanel.ShowMoneyPanel(true);
        }

        /// <summary>
        /// Builds four training slots, each Empty, with two unnamed players, Estimate and
        /// CurrentTime of 15, and the skills Pace, Spin, Wicket and Runner.
        /// </summary>
        private void InitTestPlayerInfo()
        {
            TrainingSlots = new List<TrainingItem>
            {
                new TrainingItem()
            };

            TrainingSlots[0].State = TrainingItem.ETrainingItemState.Empty;
            TrainingSlots[0].Players = new List<TrainingPlayer>
            {
                new TrainingPlayer(string.Empty), new TrainingPlayer(string.Empty)
            };
            TrainingSlots[0].Estimate = cTempTimerValue;
            TrainingSlots[0].CurrentTime = cTempTimerValue;
            TrainingSlots[0].TrainingSkill = ESpecializationType.Pace;

            TrainingSlots.Add(new TrainingItem());
            TrainingSlots[1].State = TrainingItem.ETrainingItemState.Empty;
            TrainingSlots[1].Estimate = cTempTimerValue;
            TrainingSlots[1].CurrentTime = cTempTimerValue;
            TrainingSlots[1].TrainingSkill = ESpecializationType.Spin;
            TrainingSlots[1].Players = new List<TrainingPlayer>
            {
                new TrainingPlayer(string.Empty), new TrainingPlayer(string.Empty)
            };

            TrainingSlots.Add(new TrainingItem());

            TrainingSlots[2].State = TrainingItem.ETrainingItemState.Empty;
            TrainingSlots[2].TrainingSkill = ESpecializationType.Wicket;
            TrainingSlots[2].Players = new List<TrainingPlayer>
            {
                new TrainingPlayer(string.Empty), new TrainingPlayer(string.Empty)
            };
            TrainingSlots[2].Estimate = cTempTimerValue;
            TrainingSlots[2].CurrentTime = cTempTimerValue;

            TrainingSlots.Add(new TrainingItem());

            TrainingSlots[3].State = TrainingItem.ETrainingItemState.Empty;
            TrainingSlots[3].Players = new List<TrainingPlayer>
            {
                new TrainingPlayer(string.Empty), new TrainingPlayer(string.Empty)
            };
            TrainingSlots[3].Estimate = cTempTimerValue;
            TrainingSlots[3].CurrentTime = cTempTimerValue;
            TrainingSlots[3].TrainingSkill = ESpecializationType.Runner;
        }
    }
}
