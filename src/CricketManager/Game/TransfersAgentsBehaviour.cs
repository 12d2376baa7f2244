/*
 * Runs the free-agent transfer screen. It loads the players, splits them into batsmen and bowlers,
 * shows one group in a pooled scrolling list, shows details for the clicked player and handles
 * purchases. Once the transfer tutorial has been played, players come from the server's free-agent
 * list; before that, market players are used and every purchase stays local. The scene is built in
 * this order: ResetSceneState, OnBalanceUpdated, GetTransferPlayers or GetMarketPlayers,
 * ResetScene, StartScene. The scrolling controller calls back into OnSetUiElementText and
 * OnUiElementClicked to fill rows and report clicks. A tab switch hides the list, refilters the
 * players, rebuilds the rows and selects the first row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using PrineFen.Foundation;
using static CricketManager.Game.ServerApiData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace CricketManager.Game
{
    /// <summary>
    /// Nearly every method reads _parentSubState, so OnSceneEnabled has to run before any of the
    /// handlers below.
    /// </summary>
    public class TransfersAgentsBehaviour : CricketSceneBehaviour {
        /// <summary>
        /// Maximum number of characters of a short name shown in a list row before an ellipsis is
        /// applied.
        /// </summary>
        private const int cPlayerNameCharacterLimit = 12;
        /// <summary>
        /// Starting value of the tutorial counter of bowlers still to buy; the counter is
        /// decremented per tutorial purchase on the bowlers tab.
        /// </summary>
        private const int cBowlersToBuy = 7;
        /// <summary>
        /// Starting value of the tutorial counter of batsmen still to buy; the counter is
        /// decremented per tutorial purchase on any tab other than bowlers.
        /// </summary>
        private const int cBatsmenToBuy = 8;
        private const int cPlayerSkillsLimit = 5;
        /// <summary>
        /// Subtracted, together with the money panel height, from 1 to get the top position of the
        /// first list row.
        /// </summary>
        private const float cDistanceFromToggles = 0.08f;
        private const float cAnimationDelay = 0.05f;
        private const float cAnimationTime = 0.1f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// Multiplier on the row height that gives DragLimit, the spacing between row slots; it is
        /// also passed to the animation data.
        /// </summary>
        private const float cUiOverlapModifier = 1.05f;
        /// <summary>
        /// Horizontal position the info panel moves to when hidden; 0.5 is used when it is shown.
        /// </summary>
        private const float cOutOfScreenPosition = 2f;
        private const string cNoFreeAgents = "No free agents currently available!";

        /// <summary>
        /// Maps the ToString name of a skill's specialization type to the enum value, so
        /// GenerateSkills can pick an icon table; a name missing from this map gets no icon.
        /// </summary>
        private readonly Dictionary<string, ESpecializationType> _playerSpecializations = new Dictionary<string, ESpecializationType>
        {
            {"Bowling", ESpecializationType.Bowling},
            {"Batting", ESpecializationType.Batting},
            {"Fielding", ESpecializationType.Fielding},
            {"Keeping", ESpecializationType.Keeping}
        };
        /// <summary>
        /// Tutorial purchases. It blocks buying the same player twice and is handed to the
        /// TutorialScreenCards scene by OnTeamBought.
        /// </summary>
        private readonly List<PlayerInfo> _boughtPlayers = new List<PlayerInfo>();

        [SerializeField] private Canvas _canvas;
        [SerializeField] private CanvasScaler _canvasScaler;
        [SerializeField] private GameObject _fadingPanel;
        /// <summary>
        /// Pooled row containers. The list never builds more row wrappers than this array holds,
        /// and ResetScene reads the size of the first one, so it must not be empty there.
        /// </summary>
        [SerializeField] private UiElemContainerTeamPlayers[] _buttons;
        [Space]
        [SerializeField] private GameObject _panel;
        [SerializeField] private GameObject _moneyPanel;
        [Space]
        [SerializeField] private Image _infoAvatar;
        [SerializeField] private SceneSpecializationItem _infoSpec;
        [SerializeField] private Text _infoName;
        [SerializeField] private Text _infoSpeed;
        [SerializeField] private Text _infoAgility;
        [SerializeField] private Text _infoStrength;
        [SerializeField] private Text _infoSalary;
        [SerializeField] private Text _infoPrice;
        [SerializeField] private Text _infoPriceHC;
        [SerializeField] private Text _tutorialPrice;
        [SerializeField] private GameObject _buttonSC;
        [SerializeField] private GameObject _buttonHC;
        [SerializeField] private GameObject _tutorialButtonSC;
        [SerializeField] private Image _infoHealthImage;
        [SerializeField] private Image _infoMoralImage;
        [SerializeField] private GameObject _infoPanel;
        [SerializeField] private Image _skillContent;
        [SerializeField] private GameObject _referenceSkill;
        [SerializeField] private SkillsData _textureContainer;
        [SerializeField] private Sprite[] _specializationSprites;
        [SerializeField] private ToggleTab _toggleTab;
        [SerializeField] private Color _pressedButtonColor;

        private List<IUIScrollingElement> _elementUiComponents;
        private TransfersAgentsState _parentSubState;
        private IUiScrolling _uiScrollingController;
        /// <summary>
        /// Slot positions computed in ResetScene, one per container, each spaced by DragLimit.
        /// </summary>
        private float[] _elementPosition;
        private float _startPosForElements;
        private float _elementButtonHeight;
        private Color[] _colors;
        private bool _isIdleAnimation;
        private PlayerInfo[] _allPlayers;
        private PlayerInfo[] _batsmen;
        private PlayerInfo[] _bowlers;
        private PlayerInfo[] _allTutorialPlayers;
        private PlayerInfo[] _tutorialPlayers;
        private PlayerInfo[] _tutorialBatsmen;
        private PlayerInfo[] _tutorialBowlers;
        /// <summary>
        /// 0 selects batsmen and 1 selects bowlers; it is set only by ApplyPlayerFilter.
        /// </summary>
        private int _playerFilterIndex;
        /// <summary>
        /// Group shown once the tutorial has been played; _tutorialPlayers is its counterpart for
        /// the tutorial.
        /// </summary>
        private PlayerInfo[] _players;
        private PlayerInfo _selectedItem;
        private PlayerInfo _selectedTutorialItem;
        /// <summary>
        /// Size of the group currently shown; ApplyPlayerFilter sets it and it drives row creation
        /// and the controller's content count.
        /// </summary>
        private int _contentCount;
        private bool _panelShown;
        /// <summary>
        /// Counts down per tutorial bowler purchase; at zero the completion popup appears.
        /// </summary>
        private int _boughtBowlersCount = cBowlersToBuy;
        private int _boughtBatsmenCount = cBatsmenToBuy;
        /// <summary>
        /// Row index to the avatar path last written into that row, replaced each time the row is
        /// refilled.
        /// </summary>
        private Dictionary<int, string> _loadedPlayerAvatars = new Dictionary<int, string>();

        /// <summary>
        /// Delegates to EndScene, which plays the exit animations before invoking the callback, or
        /// invokes it directly when no free agents were loaded.
        /// </summary>
        public override void FinishScene(Action callback) {
            EndScene(callback);
        }

        /// <summary>
        /// Caches the parent state and creates the scrolling controller that the event handlers and
        /// scene setup forward to.
        /// </summary>
        public override void OnSceneEnabled() {
            base.OnSceneEnabled();

            _parentSubState = GetParentState<TransfersAgentsState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
        }

        /// <summary>
        /// The Uri constructor throws on a null or malformed ShareImageUrl; the same Uri is passed
        /// both as content link and as image.
        /// </summary>
        private void OnShareButtonClick(SharePopupInfo sharePopupInfo) {
            Uri shareUri = new Uri(sharePopupInfo.ShareImageUrl);
            FacebookPlugin.Share(shareUri, sharePopupInfo.Title, sharePopupInfo.Description, shareUri, null, null);
        }

        #region Events

        public void OnAuctionButtonClicked() {
            _parentSubState.SoundController.PlayButtonClickSound();
        }

        /// <summary>
        /// The buy button handler has two flows. Once the tutorial has been played, it updates the
        /// lists locally at once and then confirms with the server, refetching free agents on both
        /// success and failure. During the tutorial, the purchase is simulated locally against the
        /// market list and the soft-currency balance.
        /// </summary>
        public void OnFreeAgentButtonClicked(bool hardCurrency) {
            _parentSubState.SoundController.PlayButtonClickSound();

            if (_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Transfer].IsTutorialPlayed) {
                // Hard currency is checked against Boosters and soft currency against Coins.
                int localUserBalance = hardCurrency ? _parentSubState.UserGameDataController.UserBalance.Boosters : _parentSubState.UserGameDataController.UserBalance.Coins;
                int playerCost = hardCurrency ? _selectedItem.TransfersPriceHard : _selectedItem.TransfersPriceSoft;
                // Example: 500 coins against a soft price of 800 shows the message and changes
                // nothing.
                if (localUserBalance < playerCost) {
                    _parentSubState.AppTools.MessageBox("You don't have enough money to buy this player");
                    return;
                }

                string playerName = string.Copy(_selectedItem.FullName);
                // Keeps the bought player for the local removal and for the roster append below.
                PlayerInfo playerToBuy = _selectedItem;

                // Removes only the first entry with a matching PlayerId; if none matches, the list
                // stays the same.
                List<PlayerInfo> localFreeAgents = new List<PlayerInfo>(_allPlayers);

                for (int i = 0; i < localFreeAgents.Count; i++) {
                    if (localFreeAgents[i].PlayerId == playerToBuy.PlayerId) {
                        localFreeAgents.RemoveAt(i);
                        break;
                    }
                }
                _allPlayers = localFreeAgents.ToArray();
                // Re-splits and reapplies the current tab so _players no longer contains the
                // bought player before the list is redrawn.
                FilterPlayers();
                ApplyPlayerFilter(_playerFilterIndex);

                // The player is added to the local roster before the server confirms the purchase.
                List<PlayerInfo> localUserPlayers = new List<PlayerInfo>(_parentSubState.UserGameDataController.UserPlayers);
                localUserPlayers.Add(playerToBuy);
                _parentSubState.UserGameDataController.UserPlayers = localUserPlayers.ToArray();
                // Hides the rows and shows them again for the same tab, so the list reflects the
                // removal.
                OnPlayerToggleClicked(true, _playerFilterIndex);

                // On success, fetches the free agents again and removes anyone already on the
                // user's roster (first match per roster player). It then stores and refilters the
                // result, refreshes the row text and shows the share popup with the server's share
                // data.
                _parentSubState.UserGameDataController.Transfers.BuyFreeAgent(_selectedItem.PlayerId, hardCurrency, (data) => {
                    _parentSubState.UserGameDataController.Transfers.GetFreeAgents((agentList) => {
                        var agentlist = new List<PlayerInfo>(agentList.Agents);
                        foreach (var player in _parentSubState.UserGameDataController.UserPlayers) {
                            for (int i = 0; i < agentlist.Count; i++) {
                                if (agentlist[i].PlayerId == player.PlayerId) {
                                    agentlist.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                        _allPlayers = agentlist.ToArray();
                        FilterPlayers();
                        ApplyPlayerFilter(_playerFilterIndex);
                        // Overwrites the agents in the cached GetFreeAgents response for
                        // TransfersRootState, so later readers of that response get the
                        // roster-filtered list.
                        _parentSubState.DependencyController.SetResponseCallback<TransfersRootState, GetFreeAgents>(agents => {
                            agents.Agents = agentlist.ToArray();
                        });
                        _uiScrollingController.SetUiElementText(false);

                        _parentSubState.SharePopup.ShowPopup(EShareImageType.TransfersAgentAddedCongratulation, data.SharePopupInfo, _parentSubState.OnShareClick);

                    }, null);
                }, (data) => {

                    // On failure, the free agents are fetched again without roster filtering, a
                    // user-player update is requested from the team service and the error is
                    // shown.
                    _parentSubState.UserGameDataController.Transfers.GetFreeAgents((agentList) => {
                        _allPlayers = agentList.Agents;
                        FilterPlayers();
                        _parentSubState.DependencyController.SetResponseCallback<TransfersRootState, GetFreeAgents>(agents => {
                            agents.Agents = agentList.Agents;
                        });
                        _uiScrollingController.SetUiElementText(false);
                    }, null);
                    _parentSubState.UserGameDataController.Team.UpdateUserPlayers(-1, false, null, null);
                    OnRequestFailed(data);
                });
            } else {
                // Tutorial purchase: nothing is sent to the server here; the market list, the
                // balance object and the counters are changed locally.
                List<PlayerInfo> localUserPlayers = new List<PlayerInfo>(_allTutorialPlayers);
                // A second click on an already bought tutorial player is ignored.
                if (_boughtPlayers.Contains(_selectedTutorialItem)) {
                    return;    
                }
                _boughtPlayers.Add(_selectedTutorialItem);
                // Remove drops the first element equal to the selected player, so that player
                // disappears from the list on the next filter.
                localUserPlayers.Remove(_selectedTutorialItem);
                _allTutorialPlayers = localUserPlayers.ToArray();
                ApplyPlayerFilter(_playerFilterIndex);

                UserBalance balance = _parentSubState.UserGameDataController.UserBalance;
                var moneyPanel = FindObjectOfType<MoneyPanel>();
                // Deducts the tutorial cost from the cached balance and pushes the new values to
                // the money panel found in the scene.
                balance.Coins -= _selectedTutorialItem.Cost.SoftCurrency;
                moneyPanel.SetCurrencyValues(balance.Coins, balance.Boosters);

                // Tab 1 (bowlers) counts down the bowlers counter and any other tab counts down
                // the batsmen counter. Example: on the bowlers tab with 7 left, one purchase
                // leaves 6, and the seventh purchase brings it to 0.
                _boughtBowlersCount -= _playerFilterIndex == 1 ? 1 : 0;
                _boughtBatsmenCount -= _playerFilterIndex == 1 ? 0 : 1;

                int availableItemsCount = _playerFilterIndex == 1 ? _boughtBowlersCount : _boughtBatsmenCount;

                // Exactly zero remaining triggers the tutorial popup. On the bowlers tab it is
                // given the toggle tab; on the batsmen tab it is given OnTeamBought, which ends
                // the scene.
                if (availableItemsCount == 0) {
                    int requiredPlayerCount = _playerFilterIndex == 1 ? 5 : 7;
                    var callback = _playerFilterIndex == 1 ? (object) _toggleTab : (object) (Action) OnTeamBought;
                    // The popup's final action returns the list to tab 0.
                    _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, (type) => { }, string.Empty, string.Empty, ETutorialState.Transfer, requiredPlayerCount, callback , (Action)(() => {
                        OnPlayerToggleClicked(true, 0);
                    }));
                }
                OnPlayerToggleClicked(true, _playerFilterIndex);
            }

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
        /// The local flag is true when the transfer tutorial has NOT been played. Dragging is
        /// forwarded only when the group being shown (tutorial or free agents) has entries.
        /// </summary>
        public void OnDrag(BaseEventData data) {
            bool isTutorialPlayed = !_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Transfer].IsTutorialPlayed;

            if ((!isTutorialPlayed && _players.Length > 0) || (isTutorialPlayed && _tutorialPlayers.Length > 0)) {
                _uiScrollingController.OnDrag(data);
            }
        }

        /// <summary>
        /// Called by the scrolling controller to fill the row at index with the player at
        /// contentIndex of the current group; when that group is empty it returns without touching
        /// rows.
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex) {
            bool isTutorialPlayed = !_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Transfer].IsTutorialPlayed;

            if ((!isTutorialPlayed && _players.Length == 0) || (isTutorialPlayed && _tutorialPlayers.Length == 0)) {
                return;
            }

            var uiTeamPlayer = _elementUiComponents[index] as UiElementTeamPlayers;
            if (uiTeamPlayer != null) {
                PlayerInfo player = isTutorialPlayed ? _tutorialPlayers[contentIndex] : _players[contentIndex];

                uiTeamPlayer.Level.text = Convert.ToString(player.Level);
                uiTeamPlayer.PlayerName.text = player.ShortName;
                Helper.Gui.ApplyEllipsisByCharacterLimit(uiTeamPlayer.PlayerName, cPlayerNameCharacterLimit);
                // AvatarUrl is set before the coroutine starts so SetPlayerAvatar can tell whether
                // the row was refilled while its download was running.
                uiTeamPlayer.AvatarUrl = player.AvatarPath;
                StartCoroutine(SetPlayerAvatar(uiTeamPlayer, player.AvatarPath));
                uiTeamPlayer.Specialization.SetSpecialization(player.Specializations[0]);
                
                // Records which avatar path each row index currently shows, replacing the previous
                // entry for a reused row.
                if (_loadedPlayerAvatars.ContainsKey(index)) {
                    _loadedPlayerAvatars[index] = player.AvatarPath;
                } else {
                    _loadedPlayerAvatars.Add(index, player.AvatarPath);
                }
            }
        }

        /// <summary>
        /// Tries the in-memory sprite cache first; on a miss it waits for the download and reads
        /// the cache again, so the sprite may still be null if the download stored nothing.
        /// </summary>
        private IEnumerator SetPlayerAvatar(UiElementTeamPlayers uiElementButton, string avatarUrl) {
            var avatarSprite = _parentSubState.UserGameDataController.LoadSpriteFromMemory(avatarUrl);
            if (avatarSprite == null) {

                yield return StartCoroutine(_parentSubState.UserGameDataController.DownloadSpriteFromServer(avatarUrl));
                avatarSprite = _parentSubState.UserGameDataController.LoadSpriteFromMemory(avatarUrl);
            }

            // Applies the sprite only if the row still expects this URL. If the row was refilled
            // with another player during the download, the late sprite is dropped.
            if (string.Equals(uiElementButton.AvatarUrl, avatarUrl)) {
                uiElementButton.Avatar.sprite = avatarSprite;
            }
        }

        /// <summary>
        /// Plays the click sound and fills the info panel for the clicked row and its content
        /// index.
        /// </summary>
        public void OnUiElementClicked(int index, int contentIndex) {
            _parentSubState.SoundController.PlayButtonClickSound();

            SetPlayerInfo(index, contentIndex);
        }

        /// <summary>
        /// When the selected object is not tagged as a scrolling element, the handler recovers the
        /// row from the raw pointer press or its direct parent. This lets clicks on a row's child
        /// graphic reach the controller as clicks on the row. Only one parent level is checked.
        /// </summary>
        public void OnClick(BaseEventData data) {
            if (data.selectedObject == null ||
                (data.selectedObject != null &&
                 !string.Equals(data.selectedObject.tag, "UIScrollingElement"))) {
                var pointerData = data as PointerEventData;
                if (pointerData != null) {
                    if (string.Equals(pointerData.rawPointerPress.tag, "UIScrollingElement")) {
                        data.selectedObject = pointerData.rawPointerPress;
                    } else if (string.Equals(pointerData.rawPointerPress.transform.parent.tag,
                        "UIScrollingElement")) {
                        data.selectedObject = pointerData.rawPointerPress.transform.parent.gameObject;
                    }
                }
            }
            _uiScrollingController.OnUiElementClicked(data);
        }

        #endregion

        #region State

        /// <summary>
        /// Shows the splash, then builds the scene right away if a balance is cached, or fetches
        /// the balance first.
        /// </summary>
        protected override void ResetSceneState() {
            base.ResetSceneState();

            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            if (_parentSubState.UserGameDataController.UserBalance != null) {
                // OnBalanceUpdated ignores its argument, so null is passed when the cached balance
                // is used.
                OnBalanceUpdated(null);
            } else {
                _parentSubState.UserGameDataController.Statistics.UpdateUserBalance(OnBalanceUpdated);
            }
        }

        /// <summary>
        /// Chooses the data source: server free agents once the transfer tutorial has been played,
        /// market players otherwise.
        /// </summary>
        private void OnBalanceUpdated(Balance balance) {
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            if (_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Transfer].IsTutorialPlayed) {
                GetTransferPlayers();
            }
            else {
                GetMarketPlayers();
            }
        }

        /// <summary>
        /// Registers a handler for the GetFreeAgents response under TransfersRootState. An empty or
        /// null list shows a message whose Ok or Yes buttons lead to TransfersBuySelector, and the
        /// scene is not built.
        /// </summary>
        private void GetTransferPlayers() {
            _parentSubState.DependencyController.SetResponseCallback<TransfersRootState, GetFreeAgents>(agentList => {
                _parentSubState.SplashScreen.HideSceneSplashScreen();

                if (agentList.Agents == null || agentList.Agents.Length == 0) {
                    _parentSubState.AppTools.MessageBox(cNoFreeAgents, null, MessageTypeId.Ok, ErrorMessageHandler);
                    return;
                }

                _allPlayers = agentList.Agents;
                ResetScene(StartScene);
            }, _parentSubState.OnRequestFailed);
        }

        /// <summary>
        /// Loads tutorial candidates from the team market and then builds and starts the scene.
        /// </summary>
        private void GetMarketPlayers() {
            _parentSubState.UserGameDataController.Team.GetMarketPlayers(items => {
                _parentSubState.SplashScreen.HideSceneSplashScreen();
                _allTutorialPlayers = items.Players;
                ResetScene(StartScene);
            }, _parentSubState.OnRequestFailed);
        }

        /// <summary>
        /// Hides the splash and shows the server's error description.
        /// </summary>
        private void OnRequestFailed(RequestErrorData errorData) {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _parentSubState.AppTools.MessageBox(errorData.ErrorDescription);
        }

        /// <summary>
        /// Finishes the root scene and opens the tutorial cards screen with every player bought
        /// during the tutorial.
        /// </summary>
        private void OnTeamBought() {
            _parentSubState.RootSceneFinisher(true);
            // One argument, the array: passed alone, it would be taken as the params array itself.
            _parentSubState.SubSceneSwitcher.SwitchToScene("TutorialScreenCards", (object)_boughtPlayers.ToArray());
        }

        #endregion

        /// <summary>
        /// Packs animation, colour, scrolling and row data for the scrolling controller. It passes
        /// _elementUiComponents and contentCount, so FillElementData and ApplyPlayerFilter must run
        /// before it.
        /// </summary>
        private void InitializeBehaviourData(int contentCount) {
            _colors = new[] { Color.white, Color.black };

            EventProcessors eventProcessors = new EventProcessors {
                    OnUiElementClicked = OnUiElementClicked,
                    OnSetUiElementText = OnSetUiElementText,
            };

            // The move time is used for three of the timing slots, with the animation delay and
            // overlap modifier.
            InitAnimationData animationData = new InitAnimationData(cMoveTime, cMoveTime, cAnimationDelay, cMoveTime, cUiOverlapModifier);

            InitColorData colorData = new InitColorData(_colors, _colors);

            InitScrollingData scrollingData = new InitScrollingData(_canvas, _canvasScaler,
                _parentSubState.UiAnimationControllerV2, _parentSubState.SoundController, ScaledScreenSize);

            InitUiElementData elementUi = new InitUiElementData(_elementUiComponents, _panel, null,
                _startPosForElements, _elementButtonHeight, contentCount);

            _uiScrollingController.InitUiScrollingController(animationData, elementUi, scrollingData, colorData, eventProcessors,
                false, false, true, false, true, false, true);
        }

        /// <summary>
        /// Wraps containers for the controller: min(content count, container count) plus one,
        /// capped at the container count. Example: 5 containers and 3 players give 4 wrappers; 10
        /// players give 5; no players still gives 1.
        /// </summary>
        private void FillElementData() {
            _elementUiComponents = new List<IUIScrollingElement>();

            int itemCount = _contentCount >= _buttons.Length ? _buttons.Length : _contentCount;
            itemCount += 1;

            if (_buttons.Length == 0) {
                return;
            }

            for (int i = 0; i < itemCount; i++) {
                if (_buttons.Length == i) {
                    return;
                }
                var uiButton = new UiElementTeamPlayers(_buttons[i]);
                // Each wrapped container is moved to the front of its parent's children, so the
                // last one added ends up first in the hierarchy.
                uiButton.UiGameObject.transform.SetAsFirstSibling();
                _elementUiComponents.Add(uiButton);
            }
        }

        /// <summary>
        /// Splits the free agents by their first specialization only. Players whose first entry is
        /// fielding or keeping go into neither list, and each player needs at least one
        /// specialization.
        /// </summary>
        private void FilterPlayers() {
            var batsmenList = new List<PlayerInfo>();
            var bowlerList = new List<PlayerInfo>();

            foreach (PlayerInfo player in _allPlayers) {
                switch (player.Specializations[0]) {
                    case ESpecializationType.Batting:
                        batsmenList.Add(player);
                        break;
                    case ESpecializationType.Bowling:
                        bowlerList.Add(player);
                        break;
                }
            }

            _batsmen = batsmenList.ToArray();
            _bowlers = bowlerList.ToArray();
        }

        /// <summary>
        /// Same split as FilterPlayers, applied to the tutorial market players.
        /// </summary>
        private void FilterTutorialPlayers() {
            var batsmenList = new List<PlayerInfo>();
            var bowlerList = new List<PlayerInfo>();

            foreach (PlayerInfo player in _allTutorialPlayers) {
                switch (player.Specializations[0]) {
                    case ESpecializationType.Batting:
                        batsmenList.Add(player);
                        break;
                    case ESpecializationType.Bowling:
                        bowlerList.Add(player);
                        break;
                }
            }
            _tutorialBatsmen = batsmenList.ToArray();
            _tutorialBowlers = bowlerList.ToArray();
        }


        #region Scene logic

        /// <summary>
        /// Builds the list. It starts on tab 1 (bowlers) during the tutorial and tab 0 otherwise,
        /// measures rows, computes slot positions, wraps rows, initializes the controller and fills
        /// row text, then calls the callback.
        /// </summary>
        private void ResetScene(Action callback = null) {
            int tabIndex = _parentSubState.IsOnTutorial ? 1 : 0;

            _toggleTab.ResetTab();
            _toggleTab.SetToggleIndex(tabIndex);
            _toggleTab.SubscribeOnToggleClick(OnPlayerToggleClicked);

            ApplyPlayerFilter(tabIndex);

            foreach (UiElemContainerTeamPlayers playerContainer in _buttons) {
                playerContainer.ElementGo.transform.localScale = Vector3.one;
            }
            // Reads the size of the first container, so _buttons must have at least one entry
            // here.
            _elementButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_buttons[0].ElementGo).y;
            float moneyPanelHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_moneyPanel).y;
            // Example: a money panel height of 0.1 gives a start position of 1 - 0.1 - 0.08 =
            // 0.82, in the units GetObjectSize returns.
            _startPosForElements = 1 - moneyPanelHeight - (cDistanceFromToggles);

            FillElementData();

            _elementPosition = new float[_buttons.Length];
            for (int i = 0; i < _elementPosition.Length; i++) {
                // Example: a row height of 0.1 gives DragLimit 0.105 and positions 0.82, 0.715,
                // 0.61 and so on.
                _elementPosition[i] = _startPosForElements - i * DragLimit;
            }

            InitializeBehaviourData(_contentCount);
            // Fades the row groups to zero at once, so the first appearance comes from the show
            // animation in StartScene.
            _uiScrollingController.FadeUiElementGroup(0f, 0f, 0f, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.SetUiElementText();

            if (callback != null) {
                callback();
            }
        }

        /// <summary>
        /// Marks the controller as animating, shows the current tab and scales the toggles in.
        /// StartSceneActions then sets the controller back to idle when the rows have appeared.
        /// </summary>
        private void StartScene() {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Animating;
            ShowFilteredPlayers(_playerFilterIndex, StartSceneActions);
            _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, cAnimationDelay, true,
                _toggleTab.ToggleGameObjects);

            AppRoot.LogScreen("Transfer_buy_free_agent");
        }

        /// <summary>
        /// Does nothing if the panel is already in the requested state. Otherwise it slides the
        /// panel horizontally to the centre or off screen, keeping its current height.
        /// </summary>
        private void ShowPlayerInfoPanel(bool show) {
            if (_panelShown == show) {
                return;
            }
            _panelShown = show;

            float yValue = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_infoPanel).y;
            float x = show ? cHorizontalCenter : cOutOfScreenPosition;
            _parentSubState.UiAnimationControllerBase.MoveObject(_infoPanel, cMoveTime, x, yValue);
        }

        /// <summary>
        /// Returns the controller to idle and, during the tutorial, shows the transfer tutorial
        /// popup bound to the toggle tab.
        /// </summary>
        private void StartSceneActions() {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
            if (_parentSubState.IsOnTutorial) {
                _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, ETutorialState.Transfer, 4, _toggleTab);
            }
        }

        /// <summary>
        /// When _allPlayers was never set (no free agents loaded, or the tutorial flow, which fills
        /// only the market list), the callback runs immediately without exit animations.
        /// </summary>
        private void EndScene(Action callback = null) {
            if (_allPlayers != null) {
                _uiScrollingController.ShowUiElements(false, true, true, callback);
                _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, cAnimationDelay, false,
                    _toggleTab.ToggleGameObjects);
                ShowPlayerInfoPanel(false);
            } else {
                if (callback != null) {
                    callback();
                }
            }
        }

        #endregion

        /// <summary>
        /// Highlights the chosen row and fills the info panel. Real players show both price buttons
        /// with their transfer prices; tutorial players show only the tutorial button with their
        /// soft cost. An empty group hides the panel instead.
        /// </summary>
        private void SetPlayerInfo(int elementIndex, int playerIndex) {
            bool isTutorialPlayed = !_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Transfer].IsTutorialPlayed;

            if ((!isTutorialPlayed && _players.Length == 0) || (isTutorialPlayed && _tutorialPlayers.Length == 0)) {
                ShowPlayerInfoPanel(false);
                return;
            }

            // Every row is recoloured, so only the chosen row keeps the pressed colour.
            for (int i = 0; i < _elementUiComponents.Count; i++) {
                ResizableImage border = _elementUiComponents[i].UiGameObject.GetComponent<ResizableImage>();
                border.color = i == elementIndex ? _pressedButtonColor : Color.white;
            }
            ShowPlayerInfoPanel(true);

            PlayerInfo player = null;
            int playerBuyPriceSC = 0;
            int playerBuyPriceHC = 0;

            if (_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Transfer].IsTutorialPlayed) {
                player = _players[playerIndex];
                _selectedItem = player;

                playerBuyPriceSC = player.TransfersPriceSoft;
                playerBuyPriceHC = player.TransfersPriceHard;

                _buttonHC.SetActive(true);
                _buttonSC.SetActive(true);
                _tutorialButtonSC.SetActive(false);
            } else {
                _selectedTutorialItem = _tutorialPlayers[playerIndex];
                player = _selectedTutorialItem;

                playerBuyPriceSC = player.Cost.SoftCurrency;
                playerBuyPriceHC = 1000;

                _buttonHC.SetActive(false);
                _buttonSC.SetActive(false);
                _tutorialButtonSC.SetActive(true);
                _tutorialPrice.text = Convert.ToString(playerBuyPriceSC);
            }

            // If the row is not a team-player row, the panel keeps the highlight and visibility
            // set above but not the new player's details.
            var elementUi = _elementUiComponents[elementIndex] as UiElementTeamPlayers;
            if (elementUi == null) {
                return;
            }
            
            _infoSpeed.text = Convert.ToString(player.BodySkills.Speed);
            _infoAgility.text = Convert.ToString(player.BodySkills.Agility);
            _infoStrength.text = Convert.ToString(player.BodySkills.Power);
            _infoName.text = player.ShortName;
            // The avatar is copied from the row's current sprite, so a row whose download has not
            // finished passes on whatever sprite it shows now.
            _infoAvatar.sprite = elementUi.Avatar.sprite;
            _infoSalary.text = Convert.ToString(player.Salary);
            _infoPrice.text = Convert.ToString(playerBuyPriceSC);
            _infoPriceHC.text = Convert.ToString(playerBuyPriceHC);
            // Health and morale are divided by 100 to give fill amounts; for example, 75 gives
            // 0.75.
            _infoHealthImage.fillAmount = player.BodySkills.Health / 100f;
            _infoMoralImage.fillAmount = player.BodySkills.Morale / 100f;
            _infoSpec.SetSpecialization(player.Specializations[0]);
            GenerateSkills(player);
        }

        /// <summary>
        /// Rebuilds the skill icons from the player's trained skill indexes, then chooses between a
        /// centred static strip and a horizontally scrollable one.
        /// </summary>
        private void GenerateSkills(PlayerInfo player) {
            // Removes child 0 as many times as there were children. DestroyImmediate is needed
            // because a deferred destroy would leave the same child at index 0 on every pass.
            for (int i = _skillContent.transform.childCount, j = 0; j < i; j++) {
                DestroyImmediate(_skillContent.transform.GetChild(0).gameObject);
            }
            List<PlayerSkill> skillList = new List<PlayerSkill>();

            int[] trainedSkillIndices = player.TrainedSkillIndexes;
            foreach (int skillIndex in trainedSkillIndices) {
                // Indexes that return no skill are still added here and skipped when icons are
                // created.
                skillList.Add(_parentSubState.UserGameDataController.GetSkillByIndex(skillIndex));
            }
            for (int i = 0; i < skillList.Count; i++) {
                if (skillList[i] == null) {
                    continue;
                }
                GameObject skillObject = Instantiate(_referenceSkill.gameObject);
                TooltipButton tooltip = skillObject.GetComponent<TooltipButton>();
                tooltip.TooltipText = skillList[i].Name + Environment.NewLine + Environment.NewLine + skillList[i].Description;
                Image imageSkill = skillObject.GetComponent<Image>();
                // The specialization is looked up through its enum name, so a type missing from
                // _playerSpecializations gets the prefab's default sprite.
                if (_playerSpecializations.ContainsKey(skillList[i].SkillSpecializationType.ToString())) {
                    var skill = _playerSpecializations[skillList[i].SkillSpecializationType.ToString()];
                    switch (skill) {
                        case ESpecializationType.Batting:
                            ShowBattingSkillIcon(skillList[i], imageSkill);
                            break;
                        case ESpecializationType.Bowling:
                            ShowBowlingSkillIcon(skillList[i], imageSkill);
                            break;
                        case ESpecializationType.Fielding:
                            ShowFieldingSkillIcon(skillList[i], imageSkill);
                            break;
                        case ESpecializationType.Keeping:
                            ShowKeepingSkillIcon(skillList[i], imageSkill);
                            break;
                    }
                }

                skillObject.transform.SetParent(_skillContent.transform);
                skillObject.transform.localScale = Vector3.one;
            }

            // The count includes skipped null entries. Up to five skills are centred with
            // scrolling off; more are pinned left with horizontal scrolling on, and both reset the
            // position to zero.
            if (skillList.Count <= cPlayerSkillsLimit) {
                _skillContent.GetComponent<RectTransform>().pivot = new Vector2(cHorizontalCenter, cHorizontalCenter);
                _skillContent.GetComponentInParent<ScrollRect>().horizontal = false;
                _skillContent.transform.localPosition = Vector3.zero;
            } else {
                _skillContent.GetComponent<RectTransform>().pivot = new Vector2(0, cHorizontalCenter);
                _skillContent.GetComponentInParent<ScrollRect>().horizontal = true;
                _skillContent.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Uses the first bowling icon whose SkillName, cast to int, equals the skill id; with no
        /// match the image keeps its prefab sprite.
        /// </summary>
        private void ShowBowlingSkillIcon(PlayerSkill skill, Image imageSkill) {
            foreach (BowlingSkillIcon bowlingIcon in _textureContainer.PlayerBowlingSkills) {
                if ((int) bowlingIcon.SkillName != skill.SkillId) {
                    continue;
                }
                imageSkill.sprite = bowlingIcon.SkillSprite;
                break;
            }
        }

        /// <summary>
        /// Same id matching as the bowling lookup, over the batting icon table.
        /// </summary>
        private void ShowBattingSkillIcon(PlayerSkill skill, Image imageSkill) {
            foreach (BattingSkillsIcon battingSkill in _textureContainer.PlayerBattingSkills) {
                if ((int) battingSkill.SkillName != skill.SkillId) {
                    continue;
                }
                imageSkill.sprite = battingSkill.SkillSprite;
                break;
            }
        }

        /// <summary>
        /// Same id matching as the bowling lookup, over the fielding icon table.
        /// </summary>
        private void ShowFieldingSkillIcon(PlayerSkill skill, Image imageSkill) {
            foreach (FieldingSkillsIcon fieldingSkill in _textureContainer.PlayerFieldingSkills) {
                if ((int) fieldingSkill.SkillName != skill.SkillId) {
                    continue;
                }
                imageSkill.sprite = fieldingSkill.SkillSprite;
                break;
            }
        }

        /// <summary>
        /// Same id matching as the bowling lookup, over the keeping icon table.
        /// </summary>
        private void ShowKeepingSkillIcon(PlayerSkill skill, Image imageSkill) {
            foreach (KeepingSkillsIcon keepingSkill in _textureContainer.PlayerKeepingSkills) {
                if ((int) keepingSkill.SkillName != skill.SkillId) {
                    continue;
                }
                imageSkill.sprite = keepingSkill.SkillSprite;
                break;
            }
        }

        /// <summary>
        /// Ignored when correct is false. Outside the tutorial, the toggles stay locked until
        /// ShowFilteredPlayers unlocks them. The rows are hidden first, and cached images and
        /// unused assets are released before the new tab is shown.
        /// </summary>
        private void OnPlayerToggleClicked(bool correct, int index) {
            if (correct) {
                _parentSubState.SoundController.PlayButtonClickSound();
                if (!_parentSubState.IsOnTutorial) {
                    _toggleTab.LockToggleTab(true);
                }
                _uiScrollingController.ShowUiElements(false, true, true, () => {
                    _parentSubState.UserGameDataController.ClearCachedImages();
                    Resources.UnloadUnusedAssets();
                    ShowFilteredPlayers(index);
                });
            }
        }

        /// <summary>
        /// Refilters for the tab and resets every container to full scale and zero alpha before
        /// rebuilding. The first row is selected after the show animation, which hides the panel if
        /// the group is empty.
        /// </summary>
        private void ShowFilteredPlayers(int index, Action callback = null) {
            ApplyPlayerFilter(index);

            foreach (UiElemContainerTeamPlayers playerContainer in _buttons) {
                playerContainer.ElementGo.transform.localScale = Vector3.one;
                playerContainer.ElementGo.GetComponent<CanvasGroup>().alpha = 0f;
            }

            FillElementData();
            InitializeBehaviourData(_contentCount);
            _uiScrollingController.SetUiElementText();
            _uiScrollingController.ShowUiElements(true, true, false, () => {
                if (!_parentSubState.IsOnTutorial) {
                    _toggleTab.LockToggleTab(false);
                }
                SetPlayerInfo(0, 0);
                if (callback != null) {
                    callback();
                }
            });
        }

        /// <summary>
        /// Re-splits the source for the current mode and points both group arrays at the tab.
        /// Indexes other than 0 and 1 keep the previous groups. The content count comes from the
        /// tutorial group before the tutorial is played and from the free-agent group after.
        /// </summary>
        private void ApplyPlayerFilter(int index) {
            if (_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Transfer].IsTutorialPlayed) {
                FilterPlayers();
            } else {
                FilterTutorialPlayers();
            }
            _playerFilterIndex = index;
            switch (_playerFilterIndex) {
                case 0:
                    _tutorialPlayers = _tutorialBatsmen;
                    _players = _batsmen;
                    break;
                case 1:
                    _tutorialPlayers = _tutorialBowlers;
                    _players = _bowlers;
                    break;
            }
            _contentCount = Mathf.CeilToInt(!_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.Transfer].IsTutorialPlayed ? _tutorialPlayers.Length : _players.Length);
        }

        /// <summary>
        /// Yes and Ok return to TransfersBuySelector with sprite 0; any other button leaves the
        /// scene as it is.
        /// </summary>
        private void ErrorMessageHandler(PopupButtonId button) {
            switch (button) {
                case PopupButtonId.Yes:
                case PopupButtonId.Ok:
                    _parentSubState.ChangeSprite(0);
                    _parentSubState.SubSceneSwitcher.SwitchToScene("TransfersBuySelector");
                    break;
            }
        }

        /// <summary>
        /// Row height times the overlap modifier, for example 0.1 * 1.05 = 0.105; ResetScene uses
        /// it to space row slots.
        /// </summary>
        private float DragLimit {
            get {
                return _elementButtonHeight * cUiOverlapModifier;
            }
        }
    }
}
