/*
 * Drives a scrollable list of players for choosing a fitness or morale healing. On reset it
 * requests the hospital players, builds two lists over the same player objects, and sorts both
 * ascending by the value of the current healing type. It then sizes and positions the pooled row
 * buttons and hands them to a scrolling controller, which calls back OnSetUiElementText to fill a
 * row and OnUiElementClicked when one is tapped. A tap sends an add, start, boost or accept
 * request chosen by the bed status, and the flow ends in the HospitalSlots scene. Rows whose
 * healing is in progress are kept in _elementUiToUpdate so that Update can animate their progress
 * and countdown every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class HospitalPlayersBehaviour : CricketSceneBehaviour
    {
        /// <summary>
        /// Fitness or morale value at which a player needs no healing; rows at this value show the
        /// full-health image instead of the progress bar and heal button.
        /// </summary>
        private const int cFullHealth = 100;
        /// <summary>
        /// The first placeholder receives the healing type enum, which formats as its name, and the
        /// second the percentage, for example "HEALING_FITNESS - 45%".
        /// </summary>
        private const string cHealthFormat = "{0} - {1}%";
        private const string cAcceptText = "ACCEPT";
        private const float cAnimationDelay = 0.05f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        private const float cUiOverlapModifier = 1.05f;
        private const float cScrollPositionOffset = 0.13f;
        /// <summary>
        /// Indices into _buttonSprites and _currencySprites, so both arrays must keep this order;
        /// the accept index is used only with _buttonSprites.
        /// </summary>
        private const int cEnabledSoftCurrencyIndex = 0;
        private const int cEnabledHardCurrencyIndex = 1;
        private const int cDisabledSoftCurrencyIndex = 2;
        private const int cDisabledHardCurrencyIndex = 3;
        private const int cAcceptedButtonIndex = 4;
        
        #region Fields

        private IUiScrolling _uiScrollingController;
        
        [SerializeField] private Canvas _canvas;
        [SerializeField] private CanvasScaler _canvasScaler;
        [SerializeField] private UiElemContainerHospitalPlayers[] _buttons;
        [SerializeField] private GameObject _panel;
        [SerializeField] private Sprite[] _buttonSprites;
        [SerializeField] private Sprite[] _currencySprites;
        
        /// <summary>
        /// Maps each visible row panel to the player whose healing is in progress on it. Update
        /// reads this map every frame, and OnSetUiElementText removes a panel before refilling it
        /// so that a recycled row stops tracking its previous player.
        /// </summary>
        private Dictionary<HealingPlayersPanel,HospitalPlayerInfo> _elementUiToUpdate = new Dictionary<HealingPlayersPanel, HospitalPlayerInfo>();
        private List<IUIScrollingElement> _elementUiComponents;
        private HospitalPlayersState _parentSubState;
        /// <summary>
        /// Vertical slot positions, one DragLimit apart, going down from _startPosForElements.
        /// </summary>
        private float[] _elementPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;
        private Color[] _colors;
        /// <summary>
        /// Number of players in the list for the current healing type; zero disables dragging and
        /// row filling.
        /// </summary>
        private int _contentCount;
        private List<HospitalPlayerInfo> _moralePlayers;
        private List<HospitalPlayerInfo> _fitnessPlayers;
        private HealingPlayersPanel _selectedPanel;
        /// <summary>
        /// Set when the hospital tutorial has not been played yet; it is read once the player list
        /// arrives, to seed demo values.
        /// </summary>
        private bool _isOnTutorial;
        #endregion

        #region Properties

        /// <summary>
        /// Row height widened by the overlap modifier so that rows sit slightly apart, e.g. a
        /// height of 100 gives a step of 105.
        /// </summary>
        private float DragLimit { get { return _elementButtonHeight * cUiOverlapModifier; } }

        #endregion

        #region SceneControl

        /// <summary>
        /// Runs the base finish first, then hides the rows through EndScene with the same callback.
        /// </summary>
        public override void FinishScene(Action callback)
        {
            base.FinishScene(callback);
            EndScene(callback);
        }

        #endregion
        
        #region Buttons

        /// <summary>
        /// For a pointer tap that did not end a drag, records the tapped row panel and points
        /// selectedObject at the panel's parent, so the scrolling controller receives the row root;
        /// other event data is forwarded unchanged.
        /// </summary>
        public void OnClick(BaseEventData data)
        {
            var pData = data as PointerEventData;
            
            if (pData != null)
            {
                if (pData.dragging) return;
                var go = pData.rawPointerPress;
                // GetComponentInParent resolves the panel from whichever child was pressed, such
                // as the heal button.
                _selectedPanel = go.GetComponentInParent<HealingPlayersPanel>();
                data.selectedObject = _selectedPanel.transform.parent.gameObject;
            }
          
            _uiScrollingController.OnUiElementClicked(data);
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

        /// <summary>
        /// Ignores drags on an empty list, so there is no scrolling and no sound.
        /// </summary>
        public void OnDrag(BaseEventData data)
        {
            if (_contentCount <= 0)
                return;
            
            _uiScrollingController.OnDrag(data);
            
            _parentSubState.SoundController.PlayScrolling();
        }

        /// <summary>
        /// contentIndex selects from the list of the current healing type. The status checks are
        /// separate ifs, and each request runs asynchronously, so only the status at tap time
        /// decides which request is sent. Every request first shows the splash screen; ProcessError
        /// hides it again when a request fails.
        /// </summary>
        public void OnUiElementClicked(int index, int contentIndex)
        {
            var isFitness = _parentSubState.HealingType == EHealingType.HEALING_FITNESS;
            var player = isFitness ? _fitnessPlayers[contentIndex] : _moralePlayers[contentIndex];
            var bedInfo = isFitness ? player.FitnessHospitalBedInfo : player.MoraleHospitalBedInfo;
            
            _parentSubState.SoundController.PlayButtonClickSound();

            var healingTime = isFitness? player.FitnessHealingDuration : player.MoraleHealingDuration;
            var noHealing = healingTime == TimeSpan.Zero;
            
            // Adding a healing needs both a zero healing duration and a free bed.
            if (noHealing && bedInfo.Status == EHealingSlotState.HH_FREE)
            {
                _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);
                _parentSubState.UserGameDataController.Hospital.AddHealing(player.PlayerId, _parentSubState.HealingType, 
                    _parentSubState.SelectedSlotIndex, info =>
                                      {
                                          OnHealAdded(info,player);
                                      }, ProcessError);
            }

            if (bedInfo.Status == EHealingSlotState.HH_WAITING)
            {
                _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);
                _parentSubState.UserGameDataController.Hospital.StartHealing(bedInfo.HospitalBedId, _parentSubState.HealingType,
                                          info =>
                                          {
                                              OnHealStarted(info,player);
                                          }, ProcessError);
            }

            if (bedInfo.Status == EHealingSlotState.HH_INPROGRESS)
            {
                _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);
                _parentSubState.UserGameDataController.Hospital.BoostHealing(bedInfo.HospitalBedId, _parentSubState.HealingType,
                    info =>
                    {
                        OnHealCompleted(info,player);
                    }, ProcessError);
            }

            // Only a ready bed goes further; for every other status the response callbacks switch
            // scenes instead.
            if (bedInfo.Status != EHealingSlotState.HH_READY) return;

            var healingSlots = _parentSubState.HealingType ==  EHealingType.HEALING_FITNESS
                                   ? _parentSubState.UserGameDataController.Hospital.FitnessSlotItems
                                   : _parentSubState.UserGameDataController.Hospital.MoraleSlotItems;
            // Acceptance is sent only when this bed id is missing from the current slot items,
            // with no callbacks; the switch below happens either way, and is skipped when the slot
            // list is null.
            if (healingSlots != null)
            {
                var found = false;
                foreach (var slot in healingSlots)
                {
                    if (slot.HospitalBedId != bedInfo.HospitalBedId) continue;
                    
                    found = true;
                    break;
                }

                if (!found)
                {
                    _parentSubState.UserGameDataController.Hospital.AcceptHealing(bedInfo.HospitalBedId, _parentSubState.HealingType, null,
                        null);
                }
            }
            
            _parentSubState.SubSceneSwitcher.SwitchToScene("HospitalSlots",_parentSubState.HealingType);
        }

        /// <summary>
        /// The scrolling controller calls this method to fill the row at slot index with the player
        /// at contentIndex. It first resets every widget to its default visible state and then
        /// overrides them by status. Example: a fitness of 45 gives a fill of 0.45 and the text
        /// "HEALING_FITNESS - 45%".
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex)
        {
            if (_contentCount == 0) return;
            
            var uiElementButton = _elementUiComponents[index] as UiElementHospitalPlayers;

            if (uiElementButton == null) return;

            var isFitness = _parentSubState.HealingType == EHealingType.HEALING_FITNESS; 
            var player = isFitness ? _fitnessPlayers[contentIndex] : _moralePlayers[contentIndex];
            var fitness = isFitness ? player.Fitness : player.Moral;
            var noHealingNeeded = fitness == cFullHealth;

            _parentSubState.UserGameDataController.GetSprite(player.AvatarUrl, (s, sprite) =>
                                  {
                                      uiElementButton.Panel.Avatar.sprite = sprite;
                }, null, false);

            Helper.Gui.SetTextWithEllipsisByPreferredWith(uiElementButton.Panel.PlayerName, player.ShortName);
            
            uiElementButton.Panel.FullHealthImage.SetActive(noHealingNeeded);
            uiElementButton.Panel.ProgressObject.SetActive(!noHealingNeeded);
            uiElementButton.Panel.HealButton.gameObject.SetActive(!noHealingNeeded);

            // The panel is dropped from tracking here and added back below only if its new
            // player's bed is in progress.
            _elementUiToUpdate.Remove(uiElementButton.Panel);
            
            var bedInfo =  isFitness ? player.FitnessHospitalBedInfo : player.MoraleHospitalBedInfo;
            var healingTime = isFitness? player.FitnessHealingDuration : player.MoraleHealingDuration;
            
            uiElementButton.Panel.ProgressFiller.fillAmount = fitness / 100f;
            uiElementButton.Panel.HealthText.text = string.Format(cHealthFormat,_parentSubState.HealingType, fitness);
            uiElementButton.Panel.CurrencyImage.enabled = true;
            uiElementButton.Panel.HealingTIme.enabled = true;
            uiElementButton.Panel.AcceptText.gameObject.SetActive(false);
            uiElementButton.Panel.HealCostText.gameObject.SetActive(true);
            
            if (!noHealingNeeded)
            {
                // A non-zero duration means healing is underway, so the boost cost and the timer
                // are shown; otherwise the plain healing cost is shown and the timer is hidden.
                var isHealing = healingTime != TimeSpan.Zero;
                var cost = isHealing ? bedInfo.BoostCost : bedInfo.HealingCost;
                
                uiElementButton.Panel.HealCostText.text = Convert.ToString(cost);
                uiElementButton.Panel.HealingTIme.gameObject.SetActive(isHealing);
                uiElementButton.Panel.HealButton.interactable = true;

                // Free and waiting beds use the soft-currency sprites. An in-progress bed uses the
                // hard-currency sprites and is registered for the per-frame updates. Any other
                // status keeps the sprites the row already had.
                switch (bedInfo.Status)
                {
                    case EHealingSlotState.HH_WAITING:
                    case EHealingSlotState.HH_FREE:
                        uiElementButton.Panel.HealButtonImage.sprite = _buttonSprites[cEnabledSoftCurrencyIndex];
                        uiElementButton.Panel.CurrencyImage.sprite = _currencySprites[cEnabledSoftCurrencyIndex];
                        break;

                    case EHealingSlotState.HH_INPROGRESS:
                        uiElementButton.Panel.HealButtonImage.sprite = _buttonSprites[cEnabledHardCurrencyIndex];
                        uiElementButton.Panel.CurrencyImage.sprite = _currencySprites[cEnabledHardCurrencyIndex];
                        if(!_elementUiToUpdate.ContainsKey(uiElementButton.Panel))
                            _elementUiToUpdate.Add(uiElementButton.Panel,player);
                        break;
                }
            }

            // A ready bed overrides everything above, even for a value below 100: it shows a full
            // bar, 100%, the accept label, and no cost or currency.
            if (bedInfo.Status == EHealingSlotState.HH_READY)
            {
                uiElementButton.Panel.HealButton.interactable = true;
                uiElementButton.Panel.ProgressFiller.fillAmount = 1f;
                uiElementButton.Panel.HealthText.text = string.Format(cHealthFormat,_parentSubState.HealingType, cFullHealth);
                uiElementButton.Panel.AcceptText.gameObject.SetActive(true);
                uiElementButton.Panel.HealCostText.gameObject.SetActive(false);
                uiElementButton.Panel.HealButtonImage.sprite = _buttonSprites[cAcceptedButtonIndex];
                uiElementButton.Panel.CurrencyImage.enabled = false;
                uiElementButton.Panel.HealingTIme.enabled = false;
            }
        }
        
        public void OnAddCurrencyClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        /// <summary>
        /// Shows the server error and hides the splash screen shown before the request.
        /// </summary>
        private void ProcessError(RequestErrorData data)
        {
            _parentSubState.AppTools.MessageBox(data.ErrorDescription);
            _parentSubState.SplashScreen.HideSceneSplashScreen();
        }
        
        /// <summary>
        /// Hides the rows first, then switches to HospitalSlots without a healing type argument.
        /// </summary>
        public void OnBackButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
           
            EndScene(()=> _parentSubState.SubSceneSwitcher.SwitchToScene($"{EStableScenes.HospitalSlots}"));
        }
        #endregion

        #region ScrollingSceneStuff

        /// <summary>
        /// Packs the animation timings, colours, canvas data and the row list into the controller's
        /// init structures. It must run after FillElementData, because it passes
        /// _elementUiComponents.
        /// </summary>
        private void InitializeBehaviourData(int contentCount)
        {
            _colors = new[] { Color.white, Color.black };

            EventProcessors processors = new EventProcessors
            {
                OnUiElementClicked = OnUiElementClicked,
                OnSetUiElementText = OnSetUiElementText,
            };

            InitAnimationData aData = new InitAnimationData(cLongAnimationTime, cLongAnimationTime, cAnimationDelay,
                cLongAnimationTime, cUiOverlapModifier);
            
            InitColorData clData = new InitColorData(_colors, _colors);

            InitScrollingData scData = new InitScrollingData(
                _canvas, _canvasScaler, _parentSubState.UiAnimationControllerV2, 
                _parentSubState.SoundController, ScaledScreenSize);

            InitUiElementData uiData = new InitUiElementData(_elementUiComponents, _panel,
                null, _startPosForElements, _elementButtonHeight,contentCount);
            
            _uiScrollingController.InitUiScrollingController(
                aData, uiData, scData, clData, processors,
                false,false,true,false, false, false, false);
        }
        
        /// <summary>
        /// Wraps one more row than there are players while the buttons suffice, otherwise every
        /// button. For example, 3 players and 6 buttons give 4 rows, and 10 players and 6 buttons
        /// give 6. Each wrapped row is moved to first sibling, so the last one wrapped ends up
        /// first in hierarchy order.
        /// </summary>
        private void FillElementData()
        {
            _elementUiComponents = new List<IUIScrollingElement>();

            var elementsToInclude = _contentCount >= _buttons.Length ? _buttons.Length : _contentCount + 1; 
            
            for (var i = 0; i < elementsToInclude; i++)
            {
                var eg = new UiElementHospitalPlayers(_buttons[i]);
                eg.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(eg);
            }
        }
        #endregion

        #region SceneSetup()
        
        /// <summary>
        /// Resolves the parent state, the tutorial flag and the scrolling controller. Every other
        /// method here relies on _parentSubState, so this must run before them.
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            _parentSubState = this.GetParentState<HospitalPlayersState>();

            _isOnTutorial = !_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Hospital].IsTutorialPlayed;
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
        }
        
        /// <summary>
        /// Clears tracking, shows the splash screen and clears the cached fitness player infos
        /// before requesting players. The response goes to OnHospitalPlayersUpdated, and a failure
        /// goes to the parent's OnRequestFailed.
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            _elementUiToUpdate = new Dictionary<HealingPlayersPanel, HospitalPlayerInfo>();
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty, null);
            
            _parentSubState.UserGameDataController.Hospital.FitnessPlayerInfos = null;
            
            _parentSubState.UserGameDataController.Hospital.GetHospitalPlayers(OnHospitalPlayersUpdated, _parentSubState.OnRequestFailed);
        }

        /// <summary>
        /// Both lists hold the same player objects, so a value written through one list, such as
        /// the tutorial values or the full-health writes in Update, shows in the other.
        /// ComparePlayers sorts both lists by the current healing type.
        /// </summary>
        private void OnHospitalPlayersUpdated(HospitalPlayerInfo[] players)
        {
            _moralePlayers = new List<HospitalPlayerInfo>();
            _fitnessPlayers = new List<HospitalPlayerInfo>();
            
             foreach (var player in players)
            {
                _moralePlayers.Add(player);               
                _fitnessPlayers.Add(player);
            }

            _moralePlayers.Sort(ComparePlayers);
            _fitnessPlayers.Sort(ComparePlayers);
            
            // Seeds demo values into the lowest entries during the tutorial; this requires at
            // least one player.
            if (_isOnTutorial)
            {
                _fitnessPlayers[0].Fitness = 20;
                _moralePlayers[0].Moral = 30;            
            }

            _parentSubState.SplashScreen.HideSceneSplashScreen();
            
            ResetScene(SceneStart);
        }
        /// <summary>
        /// The order matters: the scale is reset and the height measured before the rows are built
        /// and the positions computed. Positions are relative to the start, e.g. a step of 0.2
        /// gives 0.87, 0.67 and 0.47, which are placed at 0, -0.2 and -0.4. The rows are then
        /// filled, and callback is handed to the fade call.
        /// </summary>
        private void ResetScene(Action callback=null)
        {
            var isFitness = _parentSubState.HealingType == EHealingType.HEALING_FITNESS;
            _contentCount = isFitness ? _fitnessPlayers.Count : _moralePlayers.Count;

            // Resetting the scale makes the height read next the unscaled size of the first
            // button.
            foreach (var element in _buttons)
                element.ElementGo.transform.localScale = Vector3.one;
            
            _elementButtonHeight =
                _parentSubState.UiAnimationControllerBase.GetObjectSize(_buttons[0].ElementGo).y;
            _startPosForElements = 0.87f;

            FillElementData();

            _elementPosition = new float[_buttons.Length];

            for (var i = 0; i < _elementPosition.Length; i++)
            {
                _elementPosition[i] = _startPosForElements - i * DragLimit;
            }

            InitializeBehaviourData(_contentCount);

            for (var i = 0; i < _buttons.Length; ++i)
            {
                var position = _elementPosition[i] - _startPosForElements;

                _uiScrollingController.SetObjectPosition(_buttons[i].ElementGo.transform, cHorizontalCenter, position);
            }

            _uiScrollingController.SetUiElementText(false,false);
            _uiScrollingController.FadeUiElementGroup(0f, 0f, 0f, callback,
                _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
        }

        /// <summary>
        /// Shows the rows animated through the parent, then runs StartSceneActions. The logged
        /// screen name depends on the healing type and defaults to "Hospital_add" for any other
        /// type.
        /// </summary>
        protected void SceneStart()
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.ANIMATION_VIA_PARENT;

            _uiScrollingController.ShowUiElements(true, true, false,
                true,StartSceneActions);

            var screenAnalytic = "Hospital_add";
            
            if (_parentSubState.HealingType == EHealingType.HEALING_FITNESS)
                screenAnalytic = "Hospital_fitness_choose";

            if (_parentSubState.HealingType == EHealingType.HEALING_MORALE)
                screenAnalytic = "Hospital_morale_choose";
            
            AppRoot.LogScreen(screenAnalytic);
        }

        /// <summary>
        /// Returns control from the parent animation. If the tutorial has not been played, it sets
        /// the first row's cost text, highlights that row and its heal button in a tutorial popup,
        /// and switches to HospitalSlots when the popup closes.
        /// </summary>
        private void StartSceneActions()
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.NONE;
            
            if (!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Hospital].IsTutorialPlayed)
            {
                var button = _elementUiComponents[0] as UiElementHospitalPlayers;
                _buttons[0].Panel.HealCostText.text = Convert.ToString(8000);
                object[] highLight = {ETutorialState.Hospital, 4,
                    button.UiGameObject, button.Panel.HealButton.gameObject};
                
                _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, type =>
                {
                    _parentSubState.SubSceneSwitcher.SwitchToScene($"{EStableScenes.HospitalSlots}", _parentSubState.HealingType); 
                }, string.Empty, string.Empty, highLight);
            }
        }
        
        /// <summary>
        /// Ascending order, so the players with the lowest fitness or morale come first.
        /// </summary>
        private int ComparePlayers(HospitalPlayerInfo player1, HospitalPlayerInfo player2)
        {
            var isFitness = _parentSubState.HealingType == EHealingType.HEALING_FITNESS;
            if (isFitness)
            {
                return player1.Fitness.CompareTo(player2.Fitness);                
            }
 
            return player1.Moral.CompareTo(player2.Moral);
        }

        /// <summary>
        /// Clearing the map first stops Update from touching rows while they animate out.
        /// </summary>
        private void EndScene(Action callback=null)
        {
            _elementUiToUpdate.Clear();
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.ANIMATION_VIA_PARENT;

            _uiScrollingController.ShowUiElements(false, true, true,
            true, callback);
        }
        #endregion
        
        /// <summary>
        /// Interpolates each tracked row from its starting amount to 100 over the healing duration.
        /// Example: a start of 40, a duration of 100 s and 25 s left give a share of 0.25, a
        /// progress of 40 + 60 × 0.75 = 85, a fill of 0.85, a cost text of 15 and a timer of
        /// 00:00:25. At 100 it writes the full value into the player and refreshes every row, which
        /// removes this entry from the map, so the loop breaks instead of enumerating the changed
        /// dictionary.
        /// </summary>
        private void Update()
        {
            var isFitness = _parentSubState.HealingType == EHealingType.HEALING_FITNESS;
            var keys = _elementUiToUpdate.Keys;
            
            foreach (var element in keys)
            {
                var bedInfo =  isFitness ? _elementUiToUpdate[element].FitnessHospitalBedInfo : _elementUiToUpdate[element].MoraleHospitalBedInfo;
                var healingTime = isFitness? _elementUiToUpdate[element].FitnessHealingDuration : _elementUiToUpdate[element].MoraleHealingDuration;
                var endTimeStamp = isFitness? _elementUiToUpdate[element].FitnessHealingEndDate : _elementUiToUpdate[element].MoraleHealingEndDate;
                
                var timeToWait = endTimeStamp - DateTime.UtcNow;
                var shareOfTime = timeToWait.TotalSeconds / healingTime.TotalSeconds;
                var timeStartedProgress = (100f - bedInfo.AmountStarted) * (1 - shareOfTime);
                var progress = bedInfo.AmountStarted + timeStartedProgress;
                
                var progressFrac = progress / 100;

                var healthPercentage = Mathf.FloorToInt((float) progress);

                element.HealthText.text = string.Format(cHealthFormat,_parentSubState.HealingType, healthPercentage);
                // Each time component is clamped at zero so that the countdown never shows
                // negative parts after the end date.
                element.HealingTIme.text = $"{Mathf.Clamp(timeToWait.Hours, 0, int.MaxValue):00}:{Mathf.Clamp(timeToWait.Minutes, 0, int.MaxValue):00}:{Mathf.Clamp(timeToWait.Seconds, 0, int.MaxValue):00}";
                element.ProgressFiller.fillAmount = (float) progressFrac;

                element.HealCostText.text = Convert.ToString(cFullHealth - healthPercentage);
                
                if (healthPercentage == cFullHealth)
                {
                    if (_parentSubState.HealingType == EHealingType.HEALING_FITNESS)
                        _elementUiToUpdate[element].Fitness = cFullHealth;
                    else
                        _elementUiToUpdate[element].Moral = cFullHealth;
                    
                    _uiScrollingController.SetUiElementText(false, false);
                    break;
                }
            }
        }

        #region Server Info
        /// <summary>
        /// Hides the splash screen, switches to the slots scene and marks the bed as waiting
        /// locally.
        /// </summary>
        private void OnHealAdded(ServerApiData.AddHealing healingInfo, HospitalPlayerInfo player)
        {
            var isFitness = _parentSubState.HealingType == EHealingType.HEALING_FITNESS;
            var itemInfo = isFitness ? player.FitnessHospitalBedInfo : player.MoraleHospitalBedInfo; 
            
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _parentSubState.SubSceneSwitcher.SwitchToScene("HospitalSlots",_parentSubState.HealingType); 
            itemInfo.Status = EHealingSlotState.HH_WAITING;
        }
        
        /// <summary>
        /// Switches to the slots scene and marks the bed as in progress locally; the splash screen
        /// is not hidden here.
        /// </summary>
        private void OnHealStarted(ServerApiData.StartHealing healingInfo, HospitalPlayerInfo player)
        {
            var isFitness = _parentSubState.HealingType == EHealingType.HEALING_FITNESS;
            var itemInfo = isFitness ? player.FitnessHospitalBedInfo : player.MoraleHospitalBedInfo; 
            
            _parentSubState.SubSceneSwitcher.SwitchToScene("HospitalSlots",_parentSubState.HealingType); 
            itemInfo.Status = EHealingSlotState.HH_INPROGRESS;
        }
        
        /// <summary>
        /// Switches to the slots scene and marks the bed as ready locally, without hiding the
        /// splash screen.
        /// </summary>
        private void OnHealCompleted(ServerApiData.BoostHealing healingInfo, HospitalPlayerInfo player)
        {
            var isFitness = _parentSubState.HealingType == EHealingType.HEALING_FITNESS;
            var itemInfo = isFitness ? player.FitnessHospitalBedInfo : player.MoraleHospitalBedInfo; 
            
            _parentSubState.SubSceneSwitcher.SwitchToScene("HospitalSlots",_parentSubState.HealingType);
            itemInfo.Status = EHealingSlotState.HH_READY;
        }
        #endregion
    }
}
