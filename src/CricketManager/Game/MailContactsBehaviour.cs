/*
 * Runs a screen with two modes, chosen by _currentFilterIndex (0 for transfer letters, 1 for
 * friends). In letter mode the user answers offers to buy or sell players; in friend mode the user
 * browses a friend's players to make a new offer. A small pool of element buttons is bound to rows
 * by an external scrolling controller, which calls back into this class through the handlers
 * registered in InitializeBehaviourData. Entry runs ResetSceneState, then OnFriendListUpdated,
 * then ResetScene and StartScene. Each mode switch or server reply goes through
 * SwitchElementFilter, which hides the elements, rebuilds them and shows them again. While
 * animations run, a fading panel blocks input.
 */
namespace CricketManager.Game
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// Scene behaviour for the letters and friends screen. Each field below holds state that the
    /// callbacks share, so most methods need OnSceneEnabled to have set _parentSubState and
    /// _uiScrollingController first.
    /// </summary>
    public class MailContactsBehaviour : CricketSceneBehaviour
    {
        [SerializeField]
        private Canvas _canvas;

        [SerializeField]
        private CanvasScaler _canvasScaler;

        [SerializeField]
        private GameObject _fadingPanel;

        [SerializeField]
        private GameObject _topImage;

        [SerializeField]
        private Toggle _mailToggle;

        [SerializeField]
        private Toggle _contactsToggle;

        [SerializeField]
        private GameObject _shadowImage;

        /// <summary>
        /// Pool of reusable element containers. FillElementData wraps at most this many, however
        /// many rows the content has.
        /// </summary>
        [SerializeField]
        private UiElementContainerMailContacts[] _elemButtons;

        [SerializeField]
        private GameObject _panel;

        [SerializeField]
        private GameObject _playerList;

        [SerializeField]
        private GameObject _playerInfo;

        [SerializeField]
        private GameObject _referencePlayer;

        [SerializeField]
        private Text _referencePlayerName;

        [SerializeField]
        private Image _referencePlayerSpec;

        [SerializeField]
        private Text _referenceLevelText;

        [SerializeField]
        private Image _referencePlayerFillAmount;

        [SerializeField]
        private GameObject _referenceSkill;

        [SerializeField]
        private GameObject _playerContent;

        [SerializeField]
        private GameObject _skillsContent;

        [SerializeField]
        private Text _stamina;

        [SerializeField]
        private Text _strength;

        [SerializeField]
        private Text _speed;

        [SerializeField]
        private Text _agility;

        [SerializeField]
        private Text _playerName;

        [SerializeField]
        private Image _playerAvatarImage;

        [SerializeField]
        private Text _playerLevel;

        [SerializeField]
        private Image _playerFillAmount;

        [SerializeField]
        private Text _playerListHeaderText;

        [SerializeField]
        private Text _playerPriceText;

        /// <summary>
        /// Sprites for the response button. OnSetUiElementText uses index 0 for buy proposals, 1
        /// for sell proposals and 2 for informational, waiting and refused letters.
        /// </summary>
        [SerializeField]
        private Sprite[] _buttonSprites;

        [SerializeField]
        private Button _minusButton;

        [SerializeField]
        private Button _plusButton;

        [SerializeField]
        private Text _okText;

        [SerializeField]
        private Text _messageText;

        [SerializeField]
        private GameObject _messagePanel;

        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private Button _okButton;

        [SerializeField]
        private SkillsData _textureContainer;

        /// <summary>
        /// Indexed by the integer value of a player's first specialization in GeneratePlayers, so
        /// its order must follow that enum.
        /// </summary>
        [SerializeField]
        private Sprite[] _specSprites;

        /// <summary>
        /// Signed step multiplier for the price counter. Each press starts it at +1 or -1, and
        /// ProcessPriceCounter multiplies it by 10 after every ten ticks.
        /// </summary>
        private int _priceLevel = 1;

        /// <summary>
        /// Price currently shown in the details panel. Changing it away from _initialCost turns the
        /// OK action into a counter-proposal.
        /// </summary>
        private int _currentCost;

        /// <summary>
        /// Price at the moment the details panel opened: the letter's price in letter mode, 0 in
        /// friend mode.
        /// </summary>
        private int _initialCost;

        /// <summary>
        /// Ticks of the price counter since the multiplier last grew. OnProposalPriceUp resets it
        /// to zero.
        /// </summary>
        private int _currentIterationCount;

        /// <summary>
        /// Handle of the running price counter, kept so that releasing the button can stop it.
        /// </summary>
        private Coroutine _priceCounterCoroutine;

        private IUiScrolling _uiScrollingController;

        private List<IUIScrollingElement> _uiComponents;

        private MailContactsState _parentSubState;

        /// <summary>
        /// Vertical slot for each pooled button, spaced DragLimit apart and counted down from
        /// _startPosForElements.
        /// </summary>
        private float[] _elementPosition;

        private float _startPosForElements;

        private float _elementButtonHeight;

        private Color[] _colors;

        /// <summary>
        /// Idle flag from the previous frame, so that Update switches the input lock only when the
        /// state changes.
        /// </summary>
        private bool _isIdleAnimation;

        private List<LetterData> _elementsData;

        /// <summary>
        /// 0 means the letters list and 1 means the friends list, matching the screen names logged
        /// in OnFilterToggleClicked.
        /// </summary>
        private int _currentFilterIndex;

        /// <summary>
        /// Set by the Buy or Sell button on a friend row. It decides whose players are listed and
        /// which offer OnProposalClicked sends.
        /// </summary>
        private bool _buyClicked;

        private MailContactsItem _currentSelectedItem;

        private PlayerInfo _currentSelectedPlayer;

        private UserDetails _currentSelectedFriend;

        /// <summary>
        /// Index of the opened friend row. The asynchronous team reply in OnFriendTeamUpdated uses
        /// it to know which friend the players belong to.
        /// </summary>
        private int _lastSelectedPlayerIndex;

        private int _lastSelectedLetter;

        /// <summary>
        /// Ids of players for which a counter buy offer has already been sent. Only the keys
        /// matter: OnFriendPlayersUpdated disables the bottom buttons when a letter for such a
        /// player is reopened.
        /// </summary>
        private Dictionary<int, bool> _playerSellOffer = new Dictionary<int, bool>();

        /// <summary>
        /// Maps a skill's specialization type, in its string form, to the enum that picks an icon
        /// set. A skill whose type name is not one of these four keys gets no icon assigned.
        /// </summary>
        private readonly Dictionary<string, ESpecializationType> _playerSpecializations =
            new Dictionary<string, ESpecializationType>
            {
                { "Bowling", ESpecializationType.Bowling },
                { "Batting", ESpecializationType.Batting },
                { "Fielding", ESpecializationType.Fielding },
                { "Keeping", ESpecializationType.Keeping }
            };

        /// <summary>
        /// Avatar URL mapped to the Image in the generated player list, so that
        /// OnPlayerAvatarDownloaded can find the target of each download. GeneratePlayers rebuilds
        /// it.
        /// </summary>
        private readonly Dictionary<string, Image> _avatarImages = new Dictionary<string, Image>();

        /// <summary>
        /// One cached wait, reused for every tick, so the price changes four times per second.
        /// </summary>
        private readonly WaitForSeconds _priceWaitTime = new WaitForSeconds(0.25f);

        private const string cAvatarImageTransformName = "Avatar image";

        private const string cPlayerListHeader = "Select a player you want to ";

        private const string cBuyHeader = "Select a player you want to buy:";

        private const string cSellPlayer = "Select a player you want to sell:";

        private const string cBuyPlayerLetter = "Wants to buy a player";

        private const string cSellPlayerLetter = "Wants to sell a player";

        private const string cRefuseLetter = "Refused your proposal";

        private const string cIncomeLetter = "You received {0} coins for transfer";

        private const string cReceivedPlayerLetter = "You received a player";

        private const string cIncomeFormat = "User \"{0}\" bought your player for {1} coins";

        private const string cRefusedFormat = "User \"{0}\" refused your proposal.";

        private const string cProposalText = "PROPOSAL";

        private const string cOkText = "OK";

        private const float cAnimationDelay = 0.05f;

        private const float cAnimationTime = 0.1f;

        private const float cLongAnimationTime = 0.3f;

        private const float cCenterPosition = 0.5f;

        private const float cMoveTime = 0.3f;

        /// <summary>
        /// Spacing factor between stacked elements. For example, a button height of 0.1 gives a
        /// DragLimit of 0.102.
        /// </summary>
        private const float cUiOverlapModifier = 1.02f;

        /// <summary>
        /// Alpha the shadow image fades to when it is shown.
        /// </summary>
        private const float cShadowCoefficient = 0.4f;

        /// <summary>
        /// Price step before the multiplier. For example, holding plus adds 10 per tick for ten
        /// ticks (+100), then 100 per tick (+1,000), then 1,000, then 10,000.
        /// </summary>
        private const int cDefaultPriceIncrease = 10;

        private const int cIncreaseIterationLimit = 10;

        /// <summary>
        /// Once a positive _priceLevel reaches 10000 it is no longer below this limit and stops
        /// growing, so the step stays at 100,000 per tick.
        /// </summary>
        private const int cMaxPriceMultiplier = 10000;

        /// <summary>
        /// Up to this many skills are centred with horizontal scrolling off; more are pivoted to
        /// the right edge and made scrollable.
        /// </summary>
        private const int cSkillCountLimit = 10;

        /// <summary>
        /// Distance between two adjacent element slots: the button height times the overlap factor.
        /// </summary>
        private float DragLimit
        {
            get { return _elementButtonHeight * cUiOverlapModifier; }
        }

        /// <summary>
        /// Plays the exit animation; the callback runs once the scrolling controller has hidden the
        /// elements.
        /// </summary>
        public override void FinishScene(Action callback)
        {
            EndScene(callback);
        }

        /// <summary>
        /// In friend mode this sends a new offer at the chosen price to the selected friend; it is
        /// a buy offer if Buy opened the list, otherwise a sell offer. In letter mode an unchanged
        /// price accepts the letter's offer, while a changed price refuses it and sends a
        /// counter-offer. For example, a letter priced 500 left at 500 calls AcceptOffer, and the
        /// same letter raised to 600 calls SendProposal.
        /// </summary>
        public void OnProposalClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            if (_currentFilterIndex == 1)
            {
                _parentSubState.SplashScreen.ShowSceneSplashScreen();

                if (_buyClicked)
                {
                    SendBuyOffer(_currentSelectedFriend.UserInfo.BaseInfo.UserId, _currentSelectedPlayer.PlayerId, _currentCost);
                }
                else
                {
                    SendSaleOffer(_currentSelectedFriend.UserInfo.BaseInfo.UserId, _currentSelectedPlayer.PlayerId, _currentCost);
                }
            }
            else
            {
                // Compared with _initialCost, not with the letter's price, because
                // ProcessPlayerClick copied that price into both values when the panel opened.
                if (_currentCost == _initialCost)
                {
                    AcceptOffer();
                }
                else
                {
                    SendProposal();
                }
            }
        }

        /// <summary>
        /// In friend mode this only steps back from player details to the player list. In letter
        /// mode it refuses the offer on the server and refreshes the transfers on success, or hides
        /// the splash on failure.
        /// </summary>
        public void OnCancelClicked()
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            if (_currentFilterIndex == 1)
            {
                _parentSubState.UserGameDataController.RivalTeamUserPlayers = null;
                ShowPanel(false, _playerInfo, () => ShowPanel(true, _playerList));
            }
            else
            {
                _parentSubState.SplashScreen.ShowSceneSplashScreen();

                _parentSubState.UserGameDataController.Mail.SendOfferResponse(_currentSelectedItem.OfferId, ETransfersOfferStatus.Refused, response =>
                {
                    UpdateTranfers();
                }, data =>
                {
                    _parentSubState.SplashScreen.HideSceneSplashScreen();
                });

                // The content is collapsed at once, without waiting for the server reply.
                _uiScrollingController.CloseUiElementContent();
            }
        }

        /// <summary>
        /// Fades out the player list and fills the details panel inside the fade callback, so the
        /// new data appears only after the list is gone. If the list is already inactive, as in
        /// letter mode, ShowPanel runs the callback at once.
        /// </summary>
        public void ProcessPlayerClick(PlayerInfo player)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _currentSelectedPlayer = player;
            _parentSubState.UserGameDataController.RivalTeamUserPlayers = null;

            ShowPanel(false, _playerList, () =>
            {
                _playerName.text = player.FullName;
                _parentSubState.UserGameDataController.GetSprite(player.AvatarPath, OnPlayerImageLoaded);
                _playerLevel.text = Convert.ToString(player.Level);
                _playerFillAmount.fillAmount = player.ExperienceInfo.CurrentExperiencePercent;
                _stamina.text = Convert.ToString(player.BodySkills.Stamina);
                _speed.text = Convert.ToString(player.BodySkills.Speed);
                _strength.text = Convert.ToString(player.BodySkills.Power);
                _agility.text = Convert.ToString(player.BodySkills.Agility);
                // Friend-mode offers start at 0, while letter-mode offers start at the letter's
                // price. Setting _initialCost to the same value lets OnProposalClicked detect an
                // unchanged price.
                _currentCost = _currentFilterIndex == 1 ? 0 : _currentSelectedItem.Price;
                _playerPriceText.text = string.Format("{0:#,###,##0}", _currentCost);
                _initialCost = _currentCost;
                // Clears any leftover counter state so that the next press starts again at a step
                // of ±10.
                _priceLevel = 1;
                _currentIterationCount = 0;

                GenerateSkills(player);
                _playerInfo.SetActive(true);

                // Uses the same limit as GenerateSkills, so centred, non-scrolling content goes
                // with the centred pivot.
                if (player.Skills.TrainedSkills.Length <= cSkillCountLimit)
                {
                    _skillsContent.transform.localPosition = Vector3.zero;
                    _skillsContent.GetComponentInParent<ScrollRect>().horizontal = false;
                }
                else
                {
                    _skillsContent.GetComponentInParent<ScrollRect>().horizontal = true;
                }

                ShowPanel(true, _playerInfo);
            });
        }

        /// <summary>
        /// Must run before any other member, because almost every method dereferences
        /// _parentSubState or _uiScrollingController.
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();
            _parentSubState = this.GetParentState<MailContactsState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
        }

        /// <summary>
        /// Pointer-down handler of the plus and minus buttons. Since OnProposalPriceUp resets
        /// _priceLevel to 1, passing true starts the counter at +1 and false at -1. The label
        /// changes to PROPOSAL because a changed price sends a counter-offer.
        /// </summary>
        public void OnProposalPriceDown(bool increase)
        {
            _okText.text = cProposalText;
            _parentSubState.SoundController.PlayButtonClickSound();

            _priceLevel *= increase ? 1 : -1;
            _priceCounterCoroutine = StartCoroutine(ProcessPriceCounter());
        }

        /// <summary>
        /// Pointer-up handler. It stops the counter, and in letter mode it restores the OK label
        /// when the price has come back to its original value, since clicking would then accept the
        /// offer.
        /// </summary>
        public void OnProposalPriceUp()
        {
            if (_currentFilterIndex == 0 && _currentCost == _initialCost)
            {
                _okText.text = cOkText;
            }

            StopCoroutine(_priceCounterCoroutine);
            _priceLevel = 1;
            _currentIterationCount = 0;
        }

        /// <summary>
        /// Forward drag and press events to the scrolling controller, which owns the scrolling and
        /// opening logic.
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

        /// <summary>
        /// A click on the toggle that is already active is ignored. Otherwise the screen name is
        /// logged and the elements are rebuilt for the new mode.
        /// </summary>
        public void OnFilterToggleClicked(int index)
        {
            if (index == _currentFilterIndex)
            {
                return;
            }

            switch (index)
            {
                case 0:
                    AppRoot.LogScreen("Mailbox_mail_offers");
                    break;

                case 1:
                    AppRoot.LogScreen("Mailbox_mail_contact");
                    break;
            }

            _parentSubState.SoundController.PlayButtonClickSound();
            _currentFilterIndex = index;
            SwitchElementFilter();
        }

        /// <summary>
        /// Drags are forwarded only when there is something to scroll: letters exist, or friend
        /// mode is active. When nothing is selected, the pressed object is used instead, so that
        /// the controller knows which element is being dragged.
        /// </summary>
        public void OnDrag(BaseEventData data)
        {
            if (_elementsData.Count > 0 || _currentFilterIndex == 1)
            {
                if (data.selectedObject == null)
                {
                    var eventData = data as PointerEventData;

                    if (eventData != null)
                    {
                        data.selectedObject = eventData.rawPointerPress;
                    }
                }

                _uiScrollingController.OnDrag(data);
            }
        }

        /// <summary>
        /// Scales and fades the shadow together, to alpha 0.4 when shown and to 0 when hidden.
        /// </summary>
        public void ProcessShadow(bool show)
        {
            float fadeFactor = show ? cShadowCoefficient : 0f;
            _parentSubState.UiAnimationControllerBase.ScaleObject(_shadowImage, cAnimationTime, show, false);
            _parentSubState.UiAnimationControllerBase.FadeObject(_shadowImage, cAnimationTime, fadeFactor);
        }

        /// <summary>
        /// Callback from the scrolling controller that binds pooled button `index` to data row
        /// `contentIndex`. In letter mode the sender is looked up among the friends, and the text
        /// and sprite are set first by letter type. The transfer-status switch runs second, so a
        /// waiting or rejected status overrides what the type set. In friend mode the row shows the
        /// friend's details. At the end the bottom buttons are enabled for every friend, but only
        /// for letters whose status is Processed.
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex)
        {
            // Skips binding entirely when the active source has no rows, so an empty list makes no
            // click sound and does no indexing.
            var messagesAreEmpty = _currentFilterIndex == 0 && _elementsData.Count == 0;
            var friends = 
                _currentFilterIndex == 1 &&
                (_parentSubState.UserGameDataController.Friends == null ||
                _parentSubState.UserGameDataController.Friends.Length == 0);

            if (messagesAreEmpty || friends)
            {
                return;
            }

            _parentSubState.SoundController.PlayButtonClickSound();
            var letterButton = _uiComponents[index] as UiElementMailContacts;

            // Recording the row on the button lets OnUiElementClicked find the letter behind a
            // clicked element later.
            letterButton.ContentIndex = contentIndex;

            if (_currentFilterIndex == 0 && _elementsData.Count > 0)
            {
                var currentContent = 
                    _elementsData[contentIndex].ContentParams[ELetterParamType.ItemData];

                var mailContactsData = currentContent as MailContactsItem;

                if (letterButton != null)
                {
                    var id = _elementsData[contentIndex].SenderId;
                    var sender = GetFriendById(id);

                    letterButton.NameText.text = sender.UserInfo.BaseInfo.DisplayName;
                    letterButton.TeamNameText.text = sender.UserInfo.TeamInfo.TeamName;
                    _parentSubState.UserGameDataController.GetSprite(sender.UserInfo.TeamInfo.UserInfo.LogoUrl, (s, sprite) =>
                    {
                        letterButton.UserAvatar.sprite = sprite;
                    });

                    switch (mailContactsData.LetterType)
                    {
                        case ELetterType.ProposeToBuy:
                            letterButton.ResponseText.text = cBuyPlayerLetter;
                            letterButton.ResponseButton.GetComponent<Image>().sprite = _buttonSprites[0];
                            break;

                        case ELetterType.ProposeToSell:
                            letterButton.ResponseButton.GetComponent<Image>().sprite = _buttonSprites[1];
                            letterButton.ResponseText.text = cSellPlayerLetter;
                            break;

                        case ELetterType.SoldPlayer:
                            letterButton.ResponseButton.GetComponent<Image>().sprite = _buttonSprites[2];
                            letterButton.ResponseText.text = string.Format(cIncomeLetter, mailContactsData.Price);
                            break;

                        case ELetterType.BoughtPlayer:
                            letterButton.ResponseButton.GetComponent<Image>().sprite = _buttonSprites[2];
                            letterButton.ResponseText.text = cReceivedPlayerLetter;
                            break;

                        case ELetterType.Refused:
                            letterButton.ResponseButton.GetComponent<Image>().sprite = _buttonSprites[2];
                            letterButton.ResponseText.text = cRefuseLetter;
                            break;
                    }

                    // Runs after the letter-type switch, so a WaitingForResponse letter shows its
                    // own message text instead of the type's label.
                    switch (mailContactsData.TransferStatus)
                    {
                        case ETransferStatus.WaitingForResponse:
                            letterButton.ResponseButton.GetComponent<Image>().sprite = _buttonSprites[2];
                            letterButton.ResponseText.text = _elementsData[contentIndex].MessageText;
                            break;

                        case ETransferStatus.Rejected:
                            letterButton.ResponseButton.GetComponent<Image>().sprite = _buttonSprites[2];
                            letterButton.ResponseText.text = cRefuseLetter;
                            break;
                    }
                }
            }
            else if (_currentFilterIndex == 1 
                        && _parentSubState.UserGameDataController.Friends.Length > 0 
                        && letterButton != null)
            {
                var friend = _parentSubState.UserGameDataController.Friends[contentIndex];
                letterButton.NameText.text = friend.UserInfo.BaseInfo.DisplayName;
                letterButton.TeamNameText.text = friend.UserInfo.TeamInfo.TeamName;
                letterButton.OnlineToggle.isOn = friend.UserInfo.BaseInfo.IsOnline;

                _parentSubState.UserGameDataController.GetSprite(friend.UserInfo.TeamInfo.UserInfo.LogoUrl, (s, sprite) =>
                {
                    letterButton.UserAvatar.sprite = sprite;
                });

                letterButton.TeamAvatar.sprite = friend.UserInfo.TeamInfo.TeamLogoSprite;
            }

            if (_currentSelectedItem != null)
            {
                var active = 
                    _currentFilterIndex == 1 
                        || (_currentFilterIndex == 0 
                            && _currentSelectedItem.TransferStatus == ETransferStatus.Processed);

                _cancelButton.interactable = active;
                _okButton.interactable = active;
            }
        }

        /// <summary>
        /// Acts only when the list is idle. It switches to buy mode and shows the player list. The
        /// selected object is moved from the button to its parent, the element root, so that it can
        /// match an element's UiGameObject. The matching element's Buy and Sell buttons are scaled
        /// away, and the click then goes to the controller, which opens the element and calls
        /// OnInitUiElementContent.
        /// </summary>
        public void OnBuyButtonClicked(BaseEventData data)
        {
            if (_uiScrollingController.UiAnimationState 
                    == UiScrollingController.EUiAnimationState.Idle)
            {
                _buyClicked = true;
                _playerListHeaderText.text = cBuyHeader;
                ShowPanel(true, _playerList);
                _messagePanel.SetActive(false);
                data.selectedObject = data.selectedObject.transform.parent.gameObject;
                var element = new UiElementMailContacts();

                // Linear search over the pool. If nothing matches, the default element created
                // above is used.
                foreach (IUIScrollingElement component in _uiComponents)
                {
                    var uiComponent = (UiElementMailContacts)component;

                    if (uiComponent.UiGameObject == data.selectedObject)
                    {
                        element = uiComponent;
                    }
                }

                _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(
                    cAnimationTime,
                    cAnimationDelay,
                    false,
                    element.SellButton.gameObject,
                    element.BuyButton.gameObject);
                _uiScrollingController.OnUiElementClicked(data);
            }
        }

        /// <summary>
        /// Same sequence as OnBuyButtonClicked, except that it sets sell mode, so the user's own
        /// players are listed and a sale offer is sent.
        /// </summary>
        public void OnSellButtonClicked(BaseEventData data)
        {
            if (_uiScrollingController.UiAnimationState 
                    == UiScrollingController.EUiAnimationState.Idle)
            {
                _buyClicked = false;
                _playerListHeaderText.text = cSellPlayer;
                ShowPanel(true, _playerList);
                _messagePanel.SetActive(false);
                data.selectedObject = data.selectedObject.transform.parent.gameObject;
                var element = new UiElementMailContacts();

                foreach (IUIScrollingElement component in _uiComponents)
                {
                    var uiComponent = (UiElementMailContacts)component;

                    if (uiComponent.UiGameObject == data.selectedObject)
                    {
                        element = uiComponent;
                    }
                }

                _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(
                    cAnimationTime, 
                    cAnimationDelay,
                    false,
                    element.SellButton.gameObject,
                    element.BuyButton.gameObject);
                _uiScrollingController.OnUiElementClicked(data);
            }
        }

        /// <summary>
        /// In friend mode, clicks matter only on an open, full-screen element. The Buy and Sell
        /// buttons are scaled back in, and the click goes to the controller, which closes the
        /// element. In letter mode, only letters that are neither waiting nor rejected are passed
        /// on to be opened.
        /// </summary>
        public void OnUiElementClicked(BaseEventData data)
        {
            var element = new UiElementMailContacts();

            foreach (IUIScrollingElement component in _uiComponents)
            {
                var uiComponent = (UiElementMailContacts)component;

                if (uiComponent.UiGameObject == data.selectedObject)
                {
                    element = uiComponent;
                }
            }

            if (_currentFilterIndex != 0)
            {
                if (_uiScrollingController.UiAnimationState 
                        != UiScrollingController.EUiAnimationState.FullScreen)
                {
                    return;
                }

                var eventData = data as PointerEventData;

                if (eventData != null)
                {
                    data.selectedObject = eventData.rawPointerPress;
                }

                _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(
                    cAnimationTime, 
                    cAnimationDelay,
                    true,
                    element.SellButton.gameObject,
                    element.BuyButton.gameObject);
                _uiScrollingController.OnUiElementClicked(data);
            }
            else
            {
                if (_elementsData.Count > 0)
                {
                    if (data.selectedObject == null)
                    {
                        var eventData = data as PointerEventData;

                        if (eventData != null)
                        {
                            data.selectedObject = eventData.rawPointerPress;
                        }
                    }

                    // ContentIndex was stored on the element by OnSetUiElementText, so it links
                    // the pooled button to the right letter.
                    var item = _elementsData[element.ContentIndex]
                                    .ContentParams[ELetterParamType.ItemData] as MailContactsItem;

                    if (item != null 
                        && item.TransferStatus != ETransferStatus.WaitingForResponse
                        && item.TransferStatus != ETransferStatus.Rejected)
                    {
                        _uiScrollingController.OnUiElementClicked(data);
                    }
                }
            }
        }

        /// <summary>
        /// Called when an element opens. In friend mode Buy fetches the friend's players from the
        /// server, and OnFriendTeamUpdated then builds the list; Sell lists the user's own players
        /// at once. In letter mode the letter type decides the view: a buy request shows the user's
        /// own player, a sell request shows the friend's player, and sold or refused letters show a
        /// message panel. A bought-player letter shows only the price, with no buttons.
        /// </summary>
        public void OnInitUiElementContent(int contentIndex)
        {
            _lastSelectedLetter = contentIndex;

            if (_currentFilterIndex == 1)
            {
                // Stored so that the asynchronous team reply knows which friend the players belong
                // to.
                _lastSelectedPlayerIndex = contentIndex;

                if (_buyClicked)
                {
                    _parentSubState.SplashScreen.ShowSceneSplashScreen();
                    var teamId = 
                        _parentSubState.UserGameDataController.Friends[contentIndex]
                            .UserInfo.TeamInfo.UserInfo.UserId;
                    _parentSubState.UserGameDataController.Team.UpdateUserPlayers(
                            teamId, 
                            true, 
                            OnFriendTeamUpdated, 
                            _parentSubState.OnRequestFailed);
                }
                else
                {
                    GeneratePlayers(contentIndex);
                }
            }

            // Opens the content scrolled to its top.
            var scrollRect = GetComponentInParent<ScrollRect>();

            if (scrollRect != null)
            {
                scrollRect.verticalNormalizedPosition = 1f;
            }

            if (_currentFilterIndex == 0 && _elementsData.Count > 0)
            {
                _okText.text = cOkText;
                _currentSelectedItem =
                    _elementsData[contentIndex].ContentParams[ELetterParamType.ItemData] as MailContactsItem;

                SetBottomButtonActivity(true);

                switch (_currentSelectedItem.LetterType)
                {
                    case ELetterType.ProposeToBuy:
                        ProcessPlayerClick(GetPlayerById(
                            _parentSubState.UserGameDataController.UserPlayers,
                            _currentSelectedItem.PlayerId));
                        SetPlusButtonState(true);
                        break;

                    case ELetterType.ProposeToSell:
                        var sender = GetFriendById(_elementsData[contentIndex].SenderId);

                        // A friend's player list is fetched once and then cached on the friend, so
                        // reopening a sell letter skips the server call.
                        if (sender.Players == null)
                        {
                            UpdatePlayerByFriend(sender, sender, _currentSelectedItem.PlayerId);
                        }
                        else
                        {
                            OnFriendPlayersUpdated(
                                sender.Players, 
                                sender, 
                                _currentSelectedItem.PlayerId);
                        }

                        break;

                    case ELetterType.SoldPlayer:
                        ShowPanel(true, _messagePanel);
                        _messageText.text =
                            string.Format(
                                cIncomeFormat,
                                _currentSelectedItem.UserName,
                                _currentSelectedItem.Price);
                        break;

                    case ELetterType.BoughtPlayer:
                        _playerPriceText.text =
                            string.Format("{0:#,###,##0}", _currentSelectedItem.Price);
                        // These buttons stay hidden until OnCloseUiElementContent shows them
                        // again.
                        _cancelButton.gameObject.SetActive(false);
                        _okButton.gameObject.SetActive(false);
                        SetPlusButtonState(false);
                        break;

                    case ELetterType.Refused:
                        ShowPanel(true, _messagePanel);
                        _messageText.text =
                            string.Format(cRefusedFormat, _currentSelectedItem.UserName);
                        break;
                }
            }
        }

        public void OnOpenUiElementContent(int uiElementIndex)
        {
            _parentSubState.ShowClearAllMailButton(false, true);
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        /// <summary>
        /// Undoes everything an open element may have changed: it shows the clear-all button again,
        /// hides the three panels, resets the price and shows the buttons that a bought-player
        /// letter hid.
        /// </summary>
        public void OnCloseUiElementContent(int contentIndex)
        {
            _parentSubState.ShowClearAllMailButton(true, true);
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.UserGameDataController.RivalTeamUserPlayers = null;
            ShowPanel(false, _playerList);
            ShowPanel(false, _playerInfo);
            ShowPanel(false, _messagePanel);
            _currentCost = 0;
            _cancelButton.gameObject.SetActive(true);
            _okButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Deletes a letter. The offer is removed from the local list, and any offer not waiting
        /// for a response is refused on the server without waiting for the reply. The message is
        /// deleted and its row removed, and the controller's count is updated so that it stops
        /// binding the removed index.
        /// </summary>
        public void OnDelete(int contentIndex)
        {
            _parentSubState.SoundController.PlayButtonClickSound();

            // The letter is read before RemoveAt, because contentIndex names a different row once
            // the removal shifts the list.
            var data =
                _elementsData[contentIndex].ContentParams[ELetterParamType.ItemData] as MailContactsItem;

            _parentSubState.UserGameDataController.Mail.Offers.Remove(data);

            if (data != null && data.TransferStatus != ETransferStatus.WaitingForResponse)
            {
                _parentSubState.UserGameDataController.Mail.SendOfferResponse(
                        data.OfferId, 
                        ETransfersOfferStatus.Refused);
            }

            _parentSubState.UserGameDataController.Mail.DeleteMessage(
                    _elementsData[contentIndex].MessageId);
            _elementsData.RemoveAt(contentIndex);
            
            // The shadow is hidden once the letters list is empty, since no element is left to sit
            // above it.
            if (_parentSubState.UserGameDataController.Mail.MailSectionInfos[ELetterCategory.Mail]
                    .Messages.Count == 0)
            {
                ProcessShadow(false);
            }

            _uiScrollingController.ContentCount = _elementsData.Count;
        }

        /// <summary>
        /// Refreshes the friends list before building anything, because letter rows find their
        /// sender's name and logo among the friends. OnFriendListUpdated continues the start
        /// sequence.
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();

            _parentSubState.SplashScreen.ShowSceneSplashScreen();

            _parentSubState.UserGameDataController.UpdateFriendsList(
                OnFriendListUpdated, 
                _parentSubState.OnRequestFailed);
        }

        /// <summary>
        /// Locks input whenever the controller is in any state other than Idle or FullScreen. The
        /// cached flag keeps the panel from being toggled on every frame.
        /// </summary>
        protected void Update()
        {
            var animationIdleState =
                _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Idle
                || _uiScrollingController.UiAnimationState ==
                UiScrollingController.EUiAnimationState.FullScreen;

            if (_isIdleAnimation != animationIdleState)
            {
                _isIdleAnimation = animationIdleState;
                EnableInputLock(!_isIdleAnimation);
            }
        }

        private void SetPlusButtonState(bool enable)
        {
            _plusButton.gameObject.SetActive(enable);
            _minusButton.gameObject.SetActive(enable);
        }

        private void SetBottomButtonActivity(bool interactable)
        {
            _plusButton.interactable = interactable;
            _minusButton.interactable = interactable;
            _cancelButton.interactable = interactable;
            _okButton.interactable = interactable;
        }

        /// <summary>
        /// Packs timings, colours, canvas data and the element pool into init objects and hands
        /// them to the controller, along with the callbacks it uses to reach this class. It is
        /// rerun on every rebuild with the new row count. The first flag is true only in letter
        /// mode.
        /// </summary>
        private void InitializeBehaviourData(int contentCount)
        {
            _colors = new[] { Color.white, Color.black };
            var eventProcessors =
                new EventProcessors
                {
                    OnCloseUiElementContent = OnCloseUiElementContent,
                    OnDelete = OnDelete,
                    OnInitUiElementContent = OnInitUiElementContent,
                    OnOpenUiElementContent = OnOpenUiElementContent,
                    OnSetUiElementText = OnSetUiElementText,
                    ProcessShadow = ProcessShadow
                };
            var animationData = new InitAnimationData(
                    cMoveTime,
                    cMoveTime,
                    cAnimationDelay,
                    cMoveTime, 
                    cUiOverlapModifier);
            var colorData = new InitColorData(_colors, _colors);
            var scrollingData = new InitScrollingData(
                    _canvas,
                    _canvasScaler,
                    _parentSubState.UiAnimationControllerV2,
                    _parentSubState.SoundController,
                    ScaledScreenSize);
            var uiElementData = new InitUiElementData(
                    _uiComponents, 
                    _panel, 
                    null, 
                    _startPosForElements, 
                    _elementButtonHeight, 
                    contentCount);

            _uiScrollingController.InitUiScrollingController(
                    animationData,
                    uiElementData,
                    scrollingData,
                    colorData,
                    eventProcessors,
                    _currentFilterIndex == 0,
                    false,
                    true, 
                    true,
                    true,
                    false,
                    true);
        }

        /// <summary>
        /// Wraps as many pooled containers as are needed: the row count plus one, capped at the
        /// pool size. For example, a pool of 8 wraps 4 buttons for 3 letters, 8 for 12 letters and
        /// 1 for none. Each wrapped container is moved to the first sibling position, so their
        /// order in the hierarchy ends up reversed.
        /// </summary>
        private void FillElementData()
        {
            _uiComponents = new List<IUIScrollingElement>();
            var length = _currentFilterIndex == 0 ? _elementsData.Count :
                _parentSubState.UserGameDataController.Friends.Length;
            var elementInHierarchyNumber =
                length >= _elemButtons.Length ? _elemButtons.Length : length + 1;

            for (int i = 0; i < elementInHierarchyNumber; i++)
            {
                var buttonContainer = new UiElementMailContacts(_elemButtons[i]);
                buttonContainer.UiGameObject.transform.SetAsFirstSibling();
                _uiComponents.Add(buttonContainer);
            }
        }

        /// <summary>
        /// Locks input and closes any open element first, forcing the controller back to Idle. It
        /// then hides the current elements before rebuilding them, or rebuilds at once when nothing
        /// is shown. ReassignUiElementsData unlocks input at the end.
        /// </summary>
        private void SwitchElementFilter()
        {
            EnableInputLock(true);

            if (_uiScrollingController.UiAnimationState 
                    == UiScrollingController.EUiAnimationState.FullScreen)
            {
                _parentSubState.UiAnimationControllerBase.ScaleObject(
                        _panel, cAnimationTime, false, false, () => OnCloseUiElementContent(0));
                _uiScrollingController.UiAnimationState =
                    UiScrollingController.EUiAnimationState.Idle;
            }

            if (_uiScrollingController.ContentCount != 0)
            {
                _uiScrollingController.ShowUiElements(
                        false, 
                        true, 
                        true, 
                        true, 
                        () => StartCoroutine(ReassignUiElementsData()));
            }
            else
            {
                StartCoroutine(ReassignUiElementsData());
            }
        }

        /// <summary>
        /// Letter rows show the response text and button; friend rows show the team avatar, Buy,
        /// Sell, the online toggle and the close button. Buy and Sell are reset to full scale,
        /// because a Buy or Sell click may have shrunk them. The plus and minus buttons and the OK
        /// label are set from the mode, and they do not depend on the element.
        /// </summary>
        private void ProcessObjectSwitching(int index)
        {
            var isMail = index == 0;

            foreach (var component in _uiComponents)
            {
                var element = (UiElementMailContacts)component;

                if (!isMail)
                {
                    element.SellButton.transform.localScale = Vector3.one;
                    element.BuyButton.transform.localScale = Vector3.one;
                }

                element.TeamAvatar.gameObject.SetActive(!isMail);
                element.SellButton.gameObject.SetActive(!isMail);
                element.BuyButton.gameObject.SetActive(!isMail);
                element.TeamNameText.gameObject.SetActive(!isMail);
                element.OnlineToggle.gameObject.SetActive(!isMail);
                element.CloseButton.gameObject.SetActive(!isMail);

                SetPlusButtonState(!isMail);
                element.ResponseText.gameObject.SetActive(isMail);
                element.ResponseButton.gameObject.SetActive(isMail);
                _okText.text = isMail ? cOkText : cProposalText;
            }
        }

        /// <summary>
        /// Waits for the hide animation, then reloads the letters and resets the container scales.
        /// It rewraps the pool and shows either the no-messages window or the clear-all button,
        /// which appears in letter mode only. It then reinitialises the controller, binds the
        /// texts, sets every container's alpha to 0 so that the show animation fades them in,
        /// switches the widgets for the mode, shows the elements and finally unlocks input. The
        /// callback runs after that, whether or not there are any rows.
        /// </summary>
        private IEnumerator ReassignUiElementsData(Action callback = null)
        {
            yield return new WaitForSeconds(cAnimationTime);
            _elementsData =
                _parentSubState.UserGameDataController.Mail.MailSectionInfos[ELetterCategory.Mail].Messages;

            foreach (UiElementContainerMailContacts buttonContainer in _elemButtons)
            {
                buttonContainer.ElementGo.transform.localScale = Vector3.one;
            }

            FillElementData();
            var contentCount = _currentFilterIndex == 0 ? _elementsData.Count :
                _parentSubState.UserGameDataController.Friends.Length;
            _parentSubState.ShowNoMessageWindow(contentCount == 0);
            _parentSubState.ShowClearAllMailButton(contentCount != 0, _currentFilterIndex == 0);

            InitializeBehaviourData(contentCount);
            _uiScrollingController.SetUiElementText(false, false);

            foreach (UiElementContainerMailContacts buttonContainer in _elemButtons)
            {
                buttonContainer.ElementGo.GetComponent<CanvasGroup>().alpha = 0f;
            }

            ProcessObjectSwitching(_currentFilterIndex);

            if (_uiScrollingController.ContentCount != 0)
            {
                _uiScrollingController.ShowUiElements(
                        true, 
                        true, 
                        false, 
                        true,
                        () =>
                        {
                            EnableInputLock(false);

                            if (callback != null)
                            {
                                callback();
                            }
                        });
            }
            else
            {
                EnableInputLock(false);

                if (callback != null)
                {
                    callback();
                }
            }
        }

        /// <summary>
        /// Puts the screen back into letter mode and lays out its starting positions. The toggles'
        /// listeners are swapped for empty events while isOn changes, and restored afterwards.
        /// Without the swap, setting isOn would call OnFilterToggleClicked and start a rebuild in
        /// the middle of the reset.
        /// </summary>
        private void ResetScene(Action callback = null)
        {
            _currentFilterIndex = 0;
            var contactsToggleEvent = _contactsToggle.onValueChanged;
            var mailToggleEvent = _mailToggle.onValueChanged;
            _contactsToggle.onValueChanged = new Toggle.ToggleEvent();
            _mailToggle.onValueChanged = new Toggle.ToggleEvent();
            _contactsToggle.isOn = false;
            _mailToggle.isOn = true;
            _contactsToggle.onValueChanged = contactsToggleEvent;
            _mailToggle.onValueChanged = mailToggleEvent;
            _elementsData =
                _parentSubState.UserGameDataController.Mail.MailSectionInfos[ELetterCategory.Mail].Messages;

            foreach (UiElementContainerMailContacts buttonContainer in _elemButtons)
            {
                buttonContainer.ElementGo.transform.localScale = Vector3.one;
            }

            // The top image starts one image-height above 1, and ShowSceneObjects later moves it
            // to 1, so it slides in from the top.
            var topImageStartPos =
                1f + _parentSubState.UiAnimationControllerBase.GetObjectSize(_topImage).y;
            _elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_elemButtons[0].ElementGo).y;
            var overlapSize =
                _parentSubState.UiAnimationControllerBase.GetObjectSize(_topImage).y;
            // For example, a top image 0.15 high gives a start of 1 - 0.153 = 0.847. With buttons
            // 0.1 high, the slots are 0.847, 0.745, 0.643 and so on.
            _startPosForElements = 1f - overlapSize * cUiOverlapModifier;

            FillElementData();

            _elementPosition = new float[_elemButtons.Length];

            for (int i = 0; i < _elementPosition.Length; i++)
            {
                _elementPosition[i] = _startPosForElements - i * DragLimit;
            }

            InitializeBehaviourData(_elementsData.Count);
            _uiScrollingController.SetObjectPosition(
                    _topImage.transform,
                    _parentSubState.UiAnimationControllerBase.GetObjectPosition(_topImage).x, 
                    topImageStartPos);

            for (int i = 0; i < _elemButtons.Length; i++)
            {
                // Each button is placed at its offset from the first slot, -i × DragLimit, centred
                // horizontally.
                var elementStartPos = _elementPosition[i] - _startPosForElements;
                _uiScrollingController.SetObjectPosition(
                        _elemButtons[i].ElementGo.transform,
                        0.5f, 
                        elementStartPos);
            }

            // All element canvas groups start fully transparent until the first show animation
            // runs.
            _uiScrollingController.FadeUiElementGroup(
                0f,
                0f,
                0f,
                null,
                _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.SetUiElementText(false, false);

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Accepts the opened offer, then reloads the letters. Only after that does it hide the
        /// splash, show the share popup built from the accept response, rebuild the list and
        /// refresh the friends list in the background. A failure at either step goes to the
        /// parent's failure handler.
        /// </summary>
        private void AcceptOffer()
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen();
            _parentSubState.UserGameDataController.Mail.SendOfferResponse(
                _currentSelectedItem.OfferId,
                ETransfersOfferStatus.Accepted,
                response =>
                {
                    _parentSubState.UserGameDataController.Mail.GetMailMessages(
                        new []
                        {
                            ELetterCategory.Mail
                        },
                        1,
                        10,
                        false,
                        messages =>
                        {
                            _parentSubState.SplashScreen.HideSceneSplashScreen();
                            _parentSubState.SharePopup.ShowPopup(
                                EShareImageType.Transfer, 
                                response.SharePopupInfo,
                                _parentSubState.OnShareClick);
                            SwitchElementFilter();
                            _parentSubState.UserGameDataController.UpdateFriendsList();
                        },
                        _parentSubState.OnRequestFailed);
                },
                _parentSubState.OnRequestFailed);
        }

        /// <summary>
        /// Shared success handler for sent offers; it refreshes the transfers, which rebuilds the
        /// list.
        /// </summary>
        private void OnSuccess(IServerApiResponse data)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            UpdateTranfers();
        }

        private void OnError(RequestErrorData data)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
        }

        /// <summary>
        /// A counter-offer first refuses the original offer, then sends the opposite offer at the
        /// new price: a friend's buy request is answered with a sale offer, and a sell request with
        /// a buy offer. For a sell request the player id is recorded and the buttons are disabled,
        /// so that reopening the letter keeps them disabled. OnSuccess or OnError hides the splash.
        /// </summary>
        private void SendProposal()
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen();

            switch (_currentSelectedItem.LetterType)
            {
                case ELetterType.ProposeToBuy:
                    ProcessProposal(() => SendSaleOffer(
                            _currentSelectedItem.UserId,
                            _currentSelectedItem.PlayerId,
                            _currentCost));
                    break;

                case ELetterType.ProposeToSell:
                    SetBottomButtonActivity(false);

                    if (!_playerSellOffer.ContainsKey(_currentSelectedItem.PlayerId))
                    {
                        _playerSellOffer.Add(_currentSelectedItem.PlayerId, true);
                    }

                    ProcessProposal(() => SendBuyOffer(
                            _currentSelectedItem.UserId, 
                            _currentSelectedItem.PlayerId, 
                            _currentCost));
                    break;
            }
        }

        private void SendBuyOffer(int userId, int playerId, int cost)
        {
            _parentSubState.UserGameDataController.Mail.SendTransferBuyOffer(
                    userId,
                    playerId,
                    cost,
                    OnSuccess,
                    OnError);
        }

        private void SendSaleOffer(int userId, int playerId, int cost)
        {
            _parentSubState.UserGameDataController.Mail.SendTransferSellOffer(
                    userId,
                    playerId,
                    cost,
                    OnSuccess,
                    OnError);
        }

        /// <summary>
        /// The new offer is sent only after the refusal succeeds. If the refusal fails, OnError
        /// hides the splash and nothing else is sent.
        /// </summary>
        private void ProcessProposal(Action callback)
        {
            _parentSubState.UserGameDataController.Mail.SendOfferResponse(
                    _currentSelectedItem.OfferId,
                    ETransfersOfferStatus.Refused,
                    response =>
                {
                    callback();
                },
                OnError);
        }

        /// <summary>
        /// Sets the Move state so that Update locks input during the entry animation.
        /// StartSceneActions returns the state to Idle once the elements have appeared. The
        /// subscription here is paired with the unsubscribe in EndScene.
        /// </summary>
        private void StartScene()
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Move;

            StartCoroutine(ReassignUiElementsData(StartSceneActions));

            ShowSceneObjects(true);
            _parentSubState.MailRootState.OnMailMessagesClearEvent += OnMailMessagesClear;
        }

        /// <summary>
        /// Runs after the first show animation: it releases the input lock through the Idle state
        /// and re-enables the tab toggle on the root behaviour.
        /// </summary>
        private void StartSceneActions()
        {
            _uiScrollingController.UiAnimationState =
                UiScrollingController.EUiAnimationState.Idle;

            _parentSubState.RootState.GetRootLevelBehaviour<MailRootBehaviour>()
                .EnableToggleTab();
        }

        private void ShowSceneObjects(bool show)
        {
            if (show)
            {
                _parentSubState.UiAnimationControllerBase.MoveObject(
                    _topImage,
                    cAnimationTime,
                    _parentSubState.UiAnimationControllerBase.GetObjectPosition(_topImage).x,
                    1f);
            }
            else
            {
                _parentSubState.UiAnimationControllerBase.MoveObjectOutOfScreen(
                    _topImage,
                    cAnimationTime,
                    UiAnimationController.EMoveDirection.Up);
            }
        }

        /// <summary>
        /// Puts the controller in the Move state so that input stays locked while the elements,
        /// panel and top image animate out. It also unsubscribes the clear handler that StartScene
        /// added.
        /// </summary>
        private void EndScene(Action callback = null)
        {
            _uiScrollingController.UiAnimationState = 
                UiScrollingController.EUiAnimationState.Move;
            _uiScrollingController.ShowUiElements(false, true, true, true, callback);
            _parentSubState.UiAnimationControllerBase.ScaleObject(
                _panel, cAnimationTime, false);
            _playerList.SetActive(false);
            _playerInfo.SetActive(false);
            ShowSceneObjects(false);
            _parentSubState.MailRootState.OnMailMessagesClearEvent -= OnMailMessagesClear;
        }

        /// <summary>
        /// Unity UI draws later siblings on top and gives them raycasts first. Moving the panel to
        /// the last position lets it cover and block its siblings; moving it to the first position
        /// takes it out of the way.
        /// </summary>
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

        /// <summary>
        /// Uses the first icon whose skill enum value equals the skill id. If none matches, the
        /// image keeps the template's sprite. The three methods below do the same for the other
        /// specializations.
        /// </summary>
        private void ShowBowlingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var skillIcon in _textureContainer.PlayerBowlingSkills)
            {
                if ((int)skillIcon.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = skillIcon.SkillSprite;
                    break;
                }
            }
        }

        private void ShowBattingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var skillIcon in _textureContainer.PlayerBattingSkills)
            {
                if ((int)skillIcon.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = skillIcon.SkillSprite;
                    break;
                }
            }
        }

        private void ShowFieldingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var skillIcon in _textureContainer.PlayerFieldingSkills)
            {
                if ((int)skillIcon.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = skillIcon.SkillSprite;
                    break;
                }
            }
        }

        private void ShowKeepingSkillIcon(PlayerSkill skill, Image imageSkill)
        {
            foreach (var skillIcon in _textureContainer.PlayerKeepingSkills)
            {
                if ((int)skillIcon.SkillName == skill.SkillId)
                {
                    imageSkill.sprite = skillIcon.SkillSprite;
                    break;
                }
            }
        }

        /// <summary>
        /// Runs until OnProposalPriceUp stops it. The step is applied before the first wait, so a
        /// tap changes the price at once. The value is clamped so it never goes below 0; a price of
        /// 30 held down ends at 0, not -70. The multiplier grows as described at the constants.
        /// </summary>
        private IEnumerator ProcessPriceCounter()
        {
            while (true)
            {
                _currentCost += _priceLevel * cDefaultPriceIncrease;
                _currentCost = Mathf.Clamp(_currentCost, 0, int.MaxValue);
                _playerPriceText.text = string.Format("{0:#,###,##0}", _currentCost);
                yield return _priceWaitTime;
                _currentIterationCount++;

                if (_currentIterationCount >= cIncreaseIterationLimit)
                {
                    if (_priceLevel < cMaxPriceMultiplier)
                    {
                        _priceLevel *= cIncreaseIterationLimit;
                    }

                    _currentIterationCount = 0;
                }
            }
        }

        /// <summary>
        /// Fades a panel in from 0 to 1, or out from 1 to 0, and deactivates it after a fade-out.
        /// Hiding a panel that is already inactive skips the fade and just runs the callback. The
        /// panel must carry a CanvasGroup.
        /// </summary>
        private void ShowPanel(bool show, GameObject panel, Action callback = null)
        {
            float alpha = show ? 1 : 0;
            float baseAlpha = show ? 0 : 1;

            if (!show & !panel.activeSelf)
            {
                if (callback != null)
                {
                    callback();
                }

                return;
            }
            
            panel.SetActive(true);
            panel.GetComponent<CanvasGroup>().alpha = baseAlpha;

            _uiScrollingController.FadeUiElement(
                panel.GetComponent<CanvasGroup>(), cAnimationTime, alpha, () =>
                {
                    panel.SetActive(show);

                    if (callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// Rebuilds the player list for the opened friend row. The template's fields are filled
        /// before each Instantiate, so every clone copies that player's name, specialization, level
        /// and experience. Buy mode lists the friend's players; sell mode lists the user's own.
        /// Avatars start at scale 0 and grow once their sprite has downloaded.
        /// </summary>
        private void GeneratePlayers(int contentIndex)
        {
            _avatarImages.Clear();
            var objectNumber = _playerContent.transform.childCount;

            // The count is read once and child 0 is always destroyed, because DestroyImmediate
            // removes each child from the transform at once.
            for (int i = 0; i < objectNumber; i++)
            {
                DestroyImmediate(_playerContent.transform.GetChild(0).gameObject);
            }

            if (_currentFilterIndex == 1)
            {
                _currentSelectedFriend = _parentSubState.UserGameDataController.Friends[contentIndex];
            }

            var players = _buyClicked
                ? _parentSubState.UserGameDataController.Friends[contentIndex].Players
                : _parentSubState.UserGameDataController.UserPlayers;

            for (var i = 0; i < players.Length; i++)
            {
                Helper.Gui.SetTextWithEllipsisByPreferredWith(
                    _referencePlayerName, players[i].ShortName);
                var playerSpec = players[i].Specializations[0];
                _referencePlayerSpec.sprite = _specSprites[(int)playerSpec];
                _referenceLevelText.text = Convert.ToString(players[i].Level);
                _referencePlayerFillAmount.fillAmount
                    = players[i].ExperienceInfo.CurrentExperiencePercent;

                var playerGo = Instantiate(_referencePlayer);

                // A copy of the loop variable, so that each button's listener keeps its own player
                // index.
                var index = i;
                playerGo.GetComponent<Button>().onClick = new Button.ButtonClickedEvent();
                playerGo.GetComponent<Button>().onClick.AddListener(
                    () =>
                    {
                        ProcessPlayerClick(players[index]);
                    });
                playerGo.transform.SetParent(_playerContent.transform);
                playerGo.transform.localScale = Vector3.one;

                var avatarImage = playerGo.transform.Find(cAvatarImageTransformName);

                if (avatarImage != null)
                {
                    _avatarImages.Add(
                        players[i].AvatarPath, avatarImage.GetComponent<Image>());
                    avatarImage.transform.localScale = Vector3.zero;
                }

                _parentSubState.UserGameDataController.GetSprite(players[i].AvatarPath, OnPlayerAvatarDownloaded);
            }
        }

        /// <summary>
        /// Assigns the downloaded sprite to every listed avatar whose URL matches, then scales that
        /// avatar up into view.
        /// </summary>
        private void OnPlayerAvatarDownloaded(string url, Sprite sprite)
        {
            foreach (string avatarUrl in _avatarImages.Keys)
            {
                if (string.Equals(url, avatarUrl))
                {
                    _avatarImages[avatarUrl].sprite = sprite;

                    _parentSubState.UiAnimationControllerV2.ScaleObject(
                        _avatarImages[avatarUrl].gameObject,
                        cAnimationTime,
                        Vector3.one);
                }
            }
        }

        /// <summary>
        /// Fetches a team's players by team id. OnFriendPlayersUpdated then caches them on the
        /// friend and shows the requested player.
        /// </summary>
        private void UpdatePlayerByFriend(UserDetails userDetails, UserDetails friend, int playerId)
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen();

            _parentSubState.UserGameDataController.Team.UpdateUserPlayers(
                    userDetails.UserInfo.TeamInfo.TeamId,
                    false,
                    infos => OnFriendPlayersUpdated(infos, friend, playerId),
                    _parentSubState.OnRequestFailed,
                    true);
        }

        /// <summary>
        /// Caches the fetched players on the friend and opens the requested player. If a counter
        /// buy offer was already sent for that player, the bottom buttons stay disabled.
        /// </summary>
        private void OnFriendPlayersUpdated(PlayerInfo[] playerInfos, UserDetails friend, int playerId)
        {
            SetPlusButtonState(true);

            if (_playerSellOffer.ContainsKey(playerId))
            {
                SetBottomButtonActivity(false);
            }

            friend.Players = playerInfos;
            ProcessPlayerClick(GetPlayerById(playerInfos, playerId));
            _parentSubState.SplashScreen.HideSceneSplashScreen();
        }

        /// <summary>
        /// Linear search that returns null when no player has the id.
        /// </summary>
        private PlayerInfo GetPlayerById(PlayerInfo[] players, int id)
        {
            foreach (var player in players)
            {
                if (player.PlayerId == id)
                {
                    return player;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search through the friends list that returns null when the id belongs to no
        /// friend.
        /// </summary>
        private UserDetails GetFriendById(int id)
        {
            foreach (var friend in _parentSubState.UserGameDataController.Friends)
            {
                if (friend.UserInfo.BaseInfo.UserId == id)
                {
                    return friend;
                }
            }

            return null;
        }

        /// <summary>
        /// Clears the old skill icons in the same way as GeneratePlayers, picks the pivot from the
        /// skill count and creates one icon per trained skill. Each tooltip shows the skill's name,
        /// a blank line and its description.
        /// </summary>
        private void GenerateSkills(PlayerInfo player)
        {
            var obNumber = _skillsContent.transform.childCount;

            for (var i = 0; i < obNumber; i++)
            {
                DestroyImmediate(_skillsContent.transform.GetChild(0).gameObject);
            }

            if (player.Skills.TrainedSkills.Length <= cSkillCountLimit)
            {
                _skillsContent.GetComponent<RectTransform>().pivot = 
                    new Vector2(cCenterPosition, cCenterPosition);
            }
            else
            {
                _skillsContent.GetComponent<RectTransform>().pivot = new Vector2(1, cCenterPosition);
            }

            for (var i = 0; i < player.Skills.TrainedSkills.Length; i++)
            {
                var skillObject = Instantiate(_referenceSkill);

                var tooltipButton = skillObject.GetComponent<TooltipButton>();
                tooltipButton.TooltipText = player.Skills.TrainedSkills[i].Name +
                                            Environment.NewLine + Environment.NewLine +
                                            player.Skills.TrainedSkills[i].Description;
                var imagePic = skillObject.GetComponent<Image>();

                if (_playerSpecializations.ContainsKey(
                        player.Skills.TrainedSkills[i].SkillSpecializationType.ToString()))
                {
                    switch (_playerSpecializations[
                        player.Skills.TrainedSkills[i].SkillSpecializationType.ToString()])
                    {
                        case ESpecializationType.Batting:
                            ShowBattingSkillIcon(player.Skills.TrainedSkills[i], imagePic);
                            break;

                        case ESpecializationType.Bowling:
                            ShowBowlingSkillIcon(player.Skills.TrainedSkills[i], imagePic);
                            break;

                        case ESpecializationType.Fielding:
                            ShowFieldingSkillIcon(player.Skills.TrainedSkills[i], imagePic);
                            break;

                        case ESpecializationType.Keeping:
                            ShowKeepingSkillIcon(player.Skills.TrainedSkills[i], imagePic);
                            break;
                    }
                }

                skillObject.transform.SetParent(_skillsContent.transform);
                skillObject.transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// Friends are now loaded, so letter senders can be resolved and the scene can be laid out
        /// and started.
        /// </summary>
        private void OnFriendListUpdated(ServerApiData.GetFriendsList getFriendsList)
        {
            ResetScene();
            StartScene();
            _parentSubState.SplashScreen.HideSceneSplashScreen();
        }

        /// <summary>
        /// The reply carries only the players, so the stored row index decides which friend
        /// receives them before the list is built.
        /// </summary>
        private void OnFriendTeamUpdated(PlayerInfo[] players)
        {
            _parentSubState.UserGameDataController.Friends[_lastSelectedPlayerIndex].Players =
                players;
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            GeneratePlayers(_lastSelectedPlayerIndex);
        }

        private void OnPlayerImageLoaded(string url, Sprite sprite)
        {
            _playerAvatarImage.sprite = sprite;
        }

        /// <summary>
        /// Reloads the letters, then OnTransferUpdated rebuilds the list from the new data.
        /// </summary>
        private void UpdateTranfers()
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen();

            _parentSubState.UserGameDataController.Mail.GetMailMessages(
                new[]
                {
                    ELetterCategory.Mail
                },
                1,
                10,
                true,
                OnTransferUpdated,
                _parentSubState.OnRequestFailed);
        }

        private void OnTransferUpdated(ServerApiData.GetMailMessages messages)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            SwitchElementFilter();
        }

        /// <summary>
        /// Rebuilds the list only when the clear succeeded, which is when no error data is passed.
        /// </summary>
        private void OnMailMessagesClear(ELetterCategory eLetterCategory, 
                                                RequestErrorData requestErrorData)
        {
            if (requestErrorData == null)
            {
                SwitchElementFilter();
            }
        }
    }
}
