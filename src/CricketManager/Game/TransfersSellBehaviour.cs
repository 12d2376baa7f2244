/*
 * Drives the screen for selling the user's players: a scrolling list of player rows, an info panel
 * for the selected player, and buttons to put a player on auction, cancel that lot, or release the
 * player as a free agent. OnSceneEnabled must run first, because every handler uses the parent
 * substate and scrolling controller it stores. ResetScene builds row components from the
 * serialized buttons and the current player array and configures the scrolling controller, then
 * StartScene animates the rows in and shows the first player. The scrolling controller calls back
 * into OnSetUiElementText and OnUiElementClicked to fill rows and the info panel from _players.
 * Transfer actions call the transfers service and replace _players, either from a team refresh or
 * by a local edit, before the display is redrawn.
 */
using System;
using System.Collections.Generic;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace CricketManager.Game
{
    public class TransfersSellBehaviour : CricketSceneBehaviour
    {
        private const string cAuctionText = "AUCTION";
        private const string cOnAuctionText = "ON AUCTION";
        /// <summary>
        /// With this many skill icons or fewer, GenerateSkills centres the strip and turns off
        /// horizontal scrolling. With more, the strip is left-pivoted and scrollable.
        /// </summary>
        private const int cPlayerSkillsLimit = 5;
        private const float cDistanceFromToggles = 0.08f;
        private const float cAnimationDelay = 0.05f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        private const float cUiOverlapModifier = 1.05f;
        /// <summary>
        /// Target y for ShowPlayerInfoPanel when hiding the info panel. cHorizontalCenter is the
        /// target when showing it.
        /// </summary>
        private const float cOutOfScreenPosition = 2f;

        /// <summary>
        /// Keys are enum names because GenerateSkills looks them up with
        /// SkillSpecializationType.ToString(). A type whose name is not a key gets no icon from the
        /// Show*SkillIcon methods.
        /// </summary>
        private readonly Dictionary<string, ESpecializationType> _playerSpecializations =
            new Dictionary<string, ESpecializationType> {
                { "Bowling", ESpecializationType.Bowling },
                { "Batting", ESpecializationType.Batting },
                { "Fielding", ESpecializationType.Fielding },
                { "Keeping", ESpecializationType.Keeping }
            };

        private IUiScrolling _uiScrollingController;

        [SerializeField] private Canvas _canvas;
        [SerializeField] private CanvasScaler _canvasScaler;
        [SerializeField] private GameObject _fadingPanel;
        [SerializeField] private UiElemContainerTeamPlayers[] _buttons;
        [SerializeField] private GameObject _panel;
        [SerializeField] private GameObject _moneyPanel;
        [SerializeField] private Button _infoAuctionButton;
        [SerializeField] private Button _infoFreeAgentButton;
        [SerializeField] private Text _auctionText;
        [SerializeField] private GameObject _auctionButtonCancel;
        [SerializeField] private GameObject _auctionButtonCoin;
        [SerializeField] private Image _infoAvatar;
        [SerializeField] private SceneSpecializationItem _infoSpec;
        [SerializeField] private Text _infoName;
        [SerializeField] private Text _infoSpeed;
        [SerializeField] private Text _infoAgility;
        [SerializeField] private Text _infoStrength;
        [SerializeField] private Text _infoLevel;
        [SerializeField] private Text _transferPrice;
        [SerializeField] private Text _auctionPrice;
        [SerializeField] private Image _infoCurrencyImage;
        [SerializeField] private Image _infoHealthImage;
        [SerializeField] private Image _infoMoralImage;
        [SerializeField] private GameObject _infoPanel;
        [SerializeField] private Image _skillContent;
        [SerializeField] private GameObject _referenceSkill;
        [SerializeField] private SkillsData _textureContainer;
        [SerializeField] private Sprite[] _specializationSprites;
        [SerializeField] private Sprite[] _buttonSprites;
        [SerializeField] private Sprite[] _currencySprites;
        [SerializeField] private RectTransform _buttonsPanel;
        [SerializeField] private Color _pressedButtonColor;

        [SerializeField] private Image _auctionCurrencyImage;

        //UI data
        private List<IUIScrollingElement> _elementUiComponents;

        private TransfersSellState _parentSubState;
        /// <summary>
        /// One y position per serialized button, stepped down from _startPosForElements by
        /// DragLimit in ResetScene.
        /// </summary>
        private float[] _elementPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;
        private Color[] _colors;
        private bool _isIdleAnimation;
        /// <summary>
        /// Index into _players. It stays -1 until ResetScene sets it to 0, so the button handlers
        /// that index _players with it expect a reset to have happened.
        /// </summary>
        private int _selectedPlayerIndex = -1;
        private PlayerInfo[] _players;

        /// <summary>
        /// Row spacing is the button height scaled by cUiOverlapModifier. For example, a height of
        /// 0.1 gives 0.105.
        /// </summary>
        private float DragLimit
        {
            get { return _elementButtonHeight * cUiOverlapModifier; }
        }

        public override void FinishScene(Action callback)
        {
            EndScene(callback);
        }

        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();
            _parentSubState = GetParentState<TransfersSellState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
        }

        /// <summary>
        /// Toggles the selected player's auction state. If the player is on auction, the lot is
        /// cancelled; otherwise the player is listed. A splash screen covers the request; on
        /// failure it is hidden and the service's error text is shown.
        /// </summary>
        public void OnAuctionButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            var player = _players[_selectedPlayerIndex];

            if (player.IsOnAuction)
            {
                _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
                _parentSubState.UserGameDataController.Transfers.CancelLot(player.AuctionLotId,
                    (data) => {
                        // The team is reloaded before the buttons are redrawn, because
                        // SetPlayerAuctionState reads IsOnAuction from _players and the old array
                        // still holds the previous state.
                        _parentSubState.UserGameDataController.Team.UpdateUserPlayers(-1, false, (team) => {
                            _players = team;
                            SetPlayerAuctionState(false);
                            _parentSubState.SplashScreen.HideSceneSplashScreen();
                        });
                    }, (data) => {
                        _parentSubState.SplashScreen.HideSceneSplashScreen();
                        _parentSubState.AppTools.MessageBox(data.ErrorDescription);
                    });
            }
            else
            {
                _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
                _parentSubState.UserGameDataController.Transfers.SellPlayerToAuction(player.PlayerId,
                    (data) => {
                        _parentSubState.UserGameDataController.Team.UpdateUserPlayers(-1, false, (players) => {
                            _players = players;
                            SetPlayerAuctionState(true);
                            _parentSubState.SplashScreen.HideSceneSplashScreen();
                        });
                    }, (data) => {
                        _parentSubState.SplashScreen.HideSceneSplashScreen();
                        _parentSubState.AppTools.MessageBox(data.ErrorDescription);
                    });
            }
            
            
        }
        /// <summary>
        /// Releases the selected player as a free agent. The player is removed from the shared
        /// player list and the screen is rebuilt before the service answers. Only the failure
        /// callback reloads the team from the server and rebuilds again.
        /// </summary>
        public void OnFreeAgentButtonClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            var player = _players[_selectedPlayerIndex];
            if (player.IsOnTraining || player.IsOnAuction || player.IsInHospital)
            {
                _parentSubState.AppTools.MessageBox("Your player can't be sold right now.");
            }
            _parentSubState.UserGameDataController.GetPlayerById(player.PlayerId);
            var playersLst = new List<PlayerInfo>(_parentSubState.UserGameDataController.UserPlayers);
            // Removes the entry that GetPlayerById returns for this id. The shared UserPlayers
            // array and the local _players are then both replaced by copies of the shortened list.
            playersLst.Remove(_parentSubState.UserGameDataController.GetPlayerById(player.PlayerId));
            _parentSubState.UserGameDataController.UserPlayers = playersLst.ToArray(); 
            _players = playersLst.ToArray();
            ReassignData();
            _parentSubState.UserGameDataController.Transfers.SellFreeAgent(player.PlayerId,
                (data) => {
                   
                }, (data) => {
                    _fadingPanel.SetActive(false);
                    _parentSubState.SplashScreen.HideSceneSplashScreen();
                    _parentSubState.AppTools.MessageBox(data.ErrorDescription);
                    // The reload restores the player removed above, because the sale did not go
                    // through.
                    _parentSubState.UserGameDataController.Team.UpdateUserPlayers(-1, false, (players) => {
                        _parentSubState.SplashScreen.HideSceneSplashScreen();
                        _players = players;
                        ReassignData();
                    });
                });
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
            // Dragging an empty list is ignored, so the controller never scrolls with no content.
            if (_players.Length > 0)
            {
                _uiScrollingController.OnDrag(data);
            }
        }

        /// <summary>
        /// Fills row `index` with the player at `contentIndex`. The avatar arrives through a
        /// callback, so the row can show its old sprite until loading finishes. Only the first
        /// specialization is shown.
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex)
        {
            if (_players.Length == 0)
            {
                return;
            }
            _parentSubState.SoundController.PlayButtonClickSound();
            var uiElementButton = _elementUiComponents[index] as UiElementTeamPlayers;
            if (uiElementButton != null)
            {
                var player = _players[contentIndex];
                uiElementButton.Level.text = Convert.ToString(player.Level);
                uiElementButton.PlayerName.text = player.DynamicName;
                _parentSubState.UserGameDataController.GetSprite(player.AvatarPath, (s, sprite) => {
                    uiElementButton.Avatar.sprite = sprite;
                });
                uiElementButton.Specialization.SetSpecialization(_players[contentIndex].Specializations[0]);
            }
        }

        public void OnUiElementClicked(int index, int contentIndex)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            // Stores the content index, not the row index, because the auction and free-agent
            // handlers index _players with it.
            _selectedPlayerIndex = contentIndex;
            SetPlayerInfo(index, contentIndex);
        }

        /// <summary>
        /// Retargets the event to the row when the click landed on a row's child. If selectedObject
        /// is missing or not tagged as a scrolling element, the pressed object is used when it
        /// carries the tag, or else its parent when that does. The scrolling controller then
        /// receives the event.
        /// </summary>
        public void OnClick(BaseEventData data)
        {
            if (data.selectedObject == null ||
                (data.selectedObject != null && !string.Equals(data.selectedObject.tag, "UIScrollingElement")))
            {
                var pointerEventData = data as PointerEventData;
                if (pointerEventData != null)
                {
                    if (string.Equals(pointerEventData.rawPointerPress.tag, "UIScrollingElement"))
                    {
                        data.selectedObject = pointerEventData.rawPointerPress;
                    }
                    else if (string.Equals(pointerEventData.rawPointerPress.transform.parent.tag, "UIScrollingElement"))
                    {
                        data.selectedObject = pointerEventData.rawPointerPress.transform.parent.gameObject;
                    }
                }
            }
            _uiScrollingController.OnUiElementClicked(data);
        }

        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            // Takes the current player array from the data controller before rebuilding, so the
            // list reflects any changes made while the scene was away.
            _players = _parentSubState.UserGameDataController.UserPlayers;
            ResetScene(StartScene);
        }

        /// <summary>
        /// Animates the existing rows out, then rebuilds from the current _players and runs
        /// StartScene once hiding completes.
        /// </summary>
        private void ReassignData()
        {
            _uiScrollingController.ShowUiElements(false, true, true, () => {
                ResetScene(StartScene);
            });
        }

        /// <summary>
        /// Sets both action buttons, the currency icons, the label and the cancel/coin icons for
        /// the selected player. On auction, the auction button uses sprite 1 and the free-agent
        /// button uses sprite 2. A player in training or in hospital gets sprite 2 on both buttons,
        /// with both disabled. The auction button stays usable while the player is on auction, so
        /// the lot can be cancelled; the free-agent button does not.
        /// </summary>
        private void SetPlayerAuctionState(bool isOnAuction)
        {
            var buyButtonImage = _infoAuctionButton.GetComponent<Image>();
            var freeAgentButtonImage = _infoFreeAgentButton.GetComponent<Image>();
            buyButtonImage.sprite = isOnAuction ? _buttonSprites[1] : _buttonSprites[0];
            freeAgentButtonImage.sprite = isOnAuction ? _buttonSprites[2] : _buttonSprites[0];
            _infoCurrencyImage.sprite = isOnAuction ? _currencySprites[1] : _currencySprites[0];

            var player = _players[_selectedPlayerIndex];
            // True means the player is training or in hospital and neither action is allowed.
            var isTransferBlocked = player.IsOnTraining || player.IsInHospital;
            if (isTransferBlocked)
            {
                buyButtonImage.sprite = _buttonSprites[2];
                freeAgentButtonImage.sprite = _buttonSprites[2];
                _infoCurrencyImage.sprite = _currencySprites[1];
            }
            _infoFreeAgentButton.interactable = !isOnAuction && !isTransferBlocked;
            _infoAuctionButton.interactable = !isTransferBlocked;
            // Copied after the block above, so the auction price icon also picks up the
            // training/hospital override.
            _auctionCurrencyImage.sprite = _infoCurrencyImage.sprite;
            _auctionText.text = isOnAuction ? cOnAuctionText : cAuctionText;
            _auctionButtonCancel.SetActive(isOnAuction);
            _auctionButtonCoin.SetActive(!isOnAuction);
        }

        private void InitializeBehaviourData(int contentCount)
        {
            _colors = new[] { Color.white, Color.black };
            var processor = new EventProcessors {
                OnUiElementClicked = OnUiElementClicked,
                OnSetUiElementText = OnSetUiElementText
            };
            var animationData = new InitAnimationData(cLongAnimationTime, cMoveTime, cAnimationDelay, cLongAnimationTime,
                cUiOverlapModifier);
            var colorData = new InitColorData(_colors, _colors);
            var scrollingData = new InitScrollingData(_canvas, _canvasScaler,
                _parentSubState.UiAnimationControllerV2, _parentSubState.SoundController, ScaledScreenSize);
            var elementData = new InitUiElementData(_elementUiComponents, _panel, null,
                _startPosForElements,
                _elementButtonHeight, contentCount);
            _uiScrollingController.InitUiScrollingController(animationData, elementData, scrollingData,
                colorData, processor);
        }

        private void FillElementData()
        {
            _elementUiComponents = new List<IUIScrollingElement>();
            // One row component per player, capped at the number of serialized buttons. For
            // example, 3 players and 8 buttons give 3 components.
            var buttonCount = _players.Length >= _buttons.Length ? _buttons.Length : _players.Length;
            for (var i = 0; i < buttonCount; i++)
            {
                var component = new UiElementTeamPlayers(_buttons[i]);
                // Each component is moved to first sibling in turn, so the last one added ends up
                // first in the hierarchy.
                component.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(component);
            }
        }

        private void ResetScene(Action callback = null)
        {
            _selectedPlayerIndex = 0;
            foreach (var item in _buttons)
            {
                item.ElementGo.transform.localScale = Vector3.one;
            }
            // Row height comes from the first button, so at least one button must be serialized.
            _elementButtonHeight = 
                _parentSubState.UiAnimationControllerBase.GetObjectSize(_buttons[0].ElementGo).y;
            var panelSize = _parentSubState.UiAnimationControllerBase.GetObjectSize(_moneyPanel).y;
            // Rows start below the money panel with a fixed gap. For example, a panel height of
            // 0.1 gives 1 - 0.1 - 0.08 = 0.82.
            _startPosForElements = 1f - panelSize - cDistanceFromToggles;
            FillElementData();
            _elementPosition = new float[_buttons.Length];
            for (var i = 0; i < _elementPosition.Length; i++)
            {
                // For example, with a start of 0.82 and a DragLimit of 0.105, the first three
                // positions are 0.82, 0.715 and 0.61.
                _elementPosition[i] = _startPosForElements - (i * DragLimit);
            }
            InitializeBehaviourData(_players.Length);
            // Fades the rows to zero first, so StartScene's ShowUiElements animates them in from
            // invisible.
            _uiScrollingController.FadeUiElementGroup(0f, 0, 0, null,
                _uiScrollingController.GetUiElementsCanvasGroups(true, true));
            _uiScrollingController.SetUiElementText();
            if (callback != null)
            {
                callback();
            }
        }

        private void StartScene()
        {
            // The state is marked InProgress during the show animation. StartSceneActions sets it
            // back to Idle when ShowUiElements calls it.
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.InProgress;
            _uiScrollingController.ShowUiElements(true, true, false, StartSceneActions);
            // Selects the first row and player when the list has any players.
            if (_players.Length > 0)
            {
                SetPlayerInfo(0, 0);
            }
            ShowPlayerInfoPanel(true);
            AppRoot.LogScreen("Transfer_sell");
        }

        private void ShowPlayerInfoPanel(bool show)
        {
            // The panel's current y is passed along with the target y, so the move starts from
            // wherever the panel is now.
            var standartPosition = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_infoPanel).y;
            var endPosition = show ? cHorizontalCenter : cOutOfScreenPosition;
            _parentSubState.UiAnimationControllerBase.MoveObject(_infoPanel, cLongAnimationTime, endPosition,
                standartPosition, () => { _fadingPanel.SetActive(false); });
        }

        private void StartSceneActions()
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
        }

        private void EndScene(Action callback = null)
        {
            // The fading panel is switched on before the rows and info panel animate out. The
            // caller's callback runs when the rows finish hiding.
            _fadingPanel.SetActive(true);
            _uiScrollingController.ShowUiElements(false, true, true, callback);
            ShowPlayerInfoPanel(false);
        }
        /// <summary>
        /// Shows one player in the info panel and highlights its row, resetting every other row's
        /// colour to white. The avatar is copied from the row's image, so it matches whatever
        /// sprite that row has loaded so far.
        /// </summary>
        private void SetPlayerInfo(int elementIndex, int playerIndex)
        {
            var generalInfo = _players[playerIndex];
            var element = _elementUiComponents[elementIndex] as UiElementTeamPlayers;
            if (element == null)
            {
                return;
            }

            for (var i = 0; i < _elementUiComponents.Count; i++)
            {
                var image = _elementUiComponents[i].UiGameObject.GetComponent<ResizableImage>();
                image.color = (i == elementIndex) ? _pressedButtonColor : Color.white;
            }
            SetPlayerAuctionState(generalInfo.IsOnAuction);
            _infoSpeed.text = Convert.ToString(generalInfo.BodySkills.Speed);
            _infoAgility.text = Convert.ToString(generalInfo.BodySkills.Agility);
            _infoStrength.text = Convert.ToString(generalInfo.BodySkills.Power);
            _infoName.text = generalInfo.DynamicName;
            _infoAvatar.sprite = element.Avatar.sprite;
            _infoLevel.text = Convert.ToString(generalInfo.Level);
            _auctionPrice.text = Convert.ToString(generalInfo.AuctionPrice);
            _transferPrice.text = Convert.ToString(generalInfo.TransfersPriceSoft);
            _infoSpec.SetSpecialization(generalInfo.Specializations[0]);
            // Health and morale are divided by 100 to fill the bars. For example, 75 gives a fill
            // of 0.75.
            _infoHealthImage.fillAmount = generalInfo.BodySkills.Health / 100f;
            _infoMoralImage.fillAmount = generalInfo.BodySkills.Morale / 100f;
            GenerateSkills(generalInfo);
        }

        private void GenerateSkills(PlayerInfo player)
        {
            var ammount = _skillContent.transform.childCount;
            for (var i = 0; i < ammount; i++)
            {
                // DestroyImmediate removes each child at once, so GetChild(0) reaches the next
                // child on every pass. A deferred Destroy would keep returning the same child
                // until the frame ends.
                DestroyImmediate(_skillContent.transform.GetChild(0).gameObject);
            }

            var skillList = new List<PlayerSkill>();
            var skillsIndexes = player.TrainedSkillIndexes;

            foreach (var skillsIndex in skillsIndexes)
            {
                skillList.Add(_parentSubState.UserGameDataController.GetSkillByIndex(skillsIndex));
            }

            for (var i = 0; i < skillList.Count; i++)
            {
                // Null skills get no icon but still count in skillList.Count for the layout check
                // below.
                if (skillList[i] == null)
                {
                    continue;
                }
                // The icon keeps the reference object's sprite unless a matching Show*SkillIcon
                // entry replaces it.
                var skillObject = Instantiate(_referenceSkill.gameObject);
                var tooltipButton = skillObject.GetComponent<TooltipButton>();
                tooltipButton.TooltipText = skillList[i].Name + Environment.NewLine + Environment.NewLine +
                                skillList[i].Description;
                var skillImage = skillObject.GetComponent<Image>();
                if (_playerSpecializations.ContainsKey(skillList[i].SkillSpecializationType.ToString()))
                {
                    switch (_playerSpecializations[skillList[i].SkillSpecializationType.ToString()])
                    {
                        case ESpecializationType.Batting:
                            ShowBattingSkillIcon(skillList[i], skillImage);
                            break;
                        case ESpecializationType.Bowling:
                            ShowBowlingSkillIcon(skillList[i], skillImage);
                            break;
                        case ESpecializationType.Fielding:
                            ShowFieldingSkillIcon(skillList[i], skillImage);
                            break;
                        case ESpecializationType.Keeping:
                            ShowKeepingSkillIcon(skillList[i], skillImage);
                            break;
                    }
                }

                skillObject.transform.SetParent(_skillContent.transform);
                skillObject.transform.localScale = Vector3.one;
            }

            // For example, 5 skills stay centred with no scrolling, while 6 switch to a left pivot
            // with horizontal scrolling. Both branches reset the strip's position to zero.
            if (skillList.Count <= cPlayerSkillsLimit)
            {
                _skillContent.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
                _skillContent.GetComponentInParent<ScrollRect>().horizontal = false;
                _skillContent.transform.localPosition = Vector3.zero;
            }
            else
            {
                _skillContent.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
                _skillContent.GetComponentInParent<ScrollRect>().horizontal = true;
                _skillContent.transform.localPosition = Vector3.zero;
            }
        }
        /// <summary>
        /// Uses the first bowling entry whose SkillName, cast to int, equals the skill's id. If
        /// nothing matches, the image is left unchanged. The three methods below work the same way
        /// on their own lists.
        /// </summary>
        private void ShowBowlingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var item in _textureContainer.PlayerBowlingSkills)
            {
                if ((int)item.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = item.SkillSprite;
                    break;
                }
            }
        }
        private void ShowBattingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var item in _textureContainer.PlayerBattingSkills)
            {
                if ((int)item.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = item.SkillSprite;
                    break;
                }
            }
        }
        private void ShowFieldingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var item in _textureContainer.PlayerFieldingSkills)
            {
                if ((int)item.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = item.SkillSprite;
                    break;
                }
            }
        }
        private void ShowKeepingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var item in _textureContainer.PlayerKeepingSkills)
            {
                if ((int)item.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = item.SkillSprite;
                    break;
                }
            }
        }
    }
}
