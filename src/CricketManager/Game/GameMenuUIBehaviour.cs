/*
 * Runs the main menu screen. On enable it gathers the menu buttons into two animation groups and
 * loads the avatar, the two 3D menu players and the player textures. It also sets up the daily
 * quest, daily bonus and quick match panels, then animates the circle menu in. Most button
 * handlers play a press animation and then call EndScene, which hides everything before handing
 * control to a Process method on the parent GameMenuUIState. Some handlers first fetch server data
 * behind a splash screen and continue from the response callback. Shared state is the three
 * side-panel open flags, the common dimming panel, the input-lock panel and the advert-wait
 * coroutine handle.
 */
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class GameMenuUIBehaviour : CricketSceneBehaviour
    {
        /// <summary>
        /// Divisor used to find the screen centre for reward effects: a 1920x1080 screen gives
        /// (960, 540). The division is integer, so an odd height such as 1081 gives 540.
        /// </summary>
        private const int    cHalfScreenSize      = 2;
        /// <summary>
        /// Duration given to nearly every scale, fade, move and rotate call here, including panel
        /// toggles and button presses.
        /// </summary>
        private const float  cAnimationTime       = 0.4f;
        /// <summary>
        /// Stagger between items when a whole button group is scaled by curve.
        /// </summary>
        private const float  cAnimationDelay      = 0.07f;
        /// <summary>
        /// Extra argument passed to panel MoveObject calls and to the circle panel's
        /// ScaleObjectByCurve call.
        /// </summary>
        private const float  cPlayButtonAnimationStart = 0.5f;
        /// <summary>
        /// Alpha the shared dimming panel fades to when a side panel opens. It is also the alpha
        /// applied to the daily quest button's closed content when quest info fails to load.
        /// </summary>
        private const float  cBackFadeAlpha       = 0.7f;
        /// <summary>
        /// Team id passed to UpdateUserPlayers and GetStadiumInfo for the menu's own requests.
        /// </summary>
        private const int    cDefaultTeamId       = -1;

        private const string cMenuPlayersAssetBundle   = "meshes/prefabs/menuplayers";
        /// <summary>
        /// The two asset names also serve as prefixes that UpdatePlayerColor matches against
        /// material names, so renaming them changes which materials get recoloured.
        /// </summary>
        private const string cMenuPlayers1AssetName    = "MenuPlayer_01";
        private const string cMenuPlayers2AssetName    = "MenuPlayer_02";
        /// <summary>
        /// Texture bundle for the decorative player images and the daily bonus image. Each asset
        /// name is taken from the target UI object's GameObject name.
        /// </summary>
        private const string cCharactersMainBundleName = "texture/players/main";

        [Header("Panels")]

        [SerializeField] private GameObject     _circlePanel        = null;
        [SerializeField] private MoneyPanel     _moneyPanel         = null;
        /// <summary>
        /// Full-screen blocker toggled by EnableInputLock. It stops clicks while transitions run.
        /// </summary>
        [SerializeField] private GameObject     _fadingPanel        = null;
        /// <summary>
        /// Parents for the instantiated menu player models; their world position is then set from
        /// _playerCamera.
        /// </summary>
        [SerializeField] private Transform      _leftPlayerPivot    = null;
        [SerializeField] private Transform      _rightPlayerPivot   = null;
        [SerializeField] private Camera         _playerCamera       = null;
        [SerializeField] private GameObject     _postTutorialPopup  = null;
        [SerializeField] private GameObject     _popupFadingPanel   = null;
        [SerializeField] private GameObject     _popupGlowEffect    = null;
        [SerializeField] private BoosterPanel   _boosterPanel       = null;
        /// <summary>
        /// Single dimming layer shared by the daily quest, daily bonus and quick match panels. It
        /// is activated and faded to 0.7 on open, and faded to 0 and deactivated on close.
        /// </summary>
        [SerializeField] private Image          _dailyQuestBonusFadePanel = null;
        [SerializeField] private QuickMatchPanel _quickMatchPanel   = null;
        /// <summary>
        /// Closed and opened content of the quick match button, swapped halfway through
        /// ChangeQuickmatchButtonContent.
        /// </summary>
        [SerializeField] private GameObject     _matchButtonClosedChilds = null;
        [SerializeField] private GameObject     _matchButtonOpenedChilds = null;
        /// <summary>
        /// Kept as a GameObject, so its Button component is looked up with GetComponent whenever
        /// interactability changes.
        /// </summary>
        [SerializeField] private GameObject     _quickMatchButton   = null;
        [SerializeField] private DailyQuestInfoPanel _dailyQuestPanel        = null;
        /// <summary>
        /// Opened and closed content of the daily quest button, swapped by
        /// ChangeDailyQuestButtonContent.
        /// </summary>
        [SerializeField] private GameObject     _dailyButtonOpenedChilds     = null;
        [SerializeField] private GameObject     _dailyButtonClosedChilds     = null;
        [SerializeField] private DailyBonusInfoPanel _dailyBonusPanel        = null;

        [Header("Buttons")]

        [SerializeField] private ExtendedButton _careerButton       = null;
        [SerializeField] private ExtendedButton _settingsButton     = null;
        [SerializeField] private ExtendedButton _trainingButton     = null;
        [SerializeField] private ExtendedButton _healthButton       = null;
        [SerializeField] private ExtendedButton _teamButton         = null;
        [SerializeField] private ExtendedButton _profileButton      = null;
        [SerializeField] private ExtendedButton _friendsButton      = null;
        [SerializeField] private ExtendedButton _mailButton         = null;
        [SerializeField] private ExtendedButton _financeButton      = null;
        [SerializeField] private ExtendedButton _transfersButton    = null;
        [SerializeField] private ExtendedButton _stadiumButton      = null;
        [SerializeField] private ExtendedButton _backButton         = null;
        [SerializeField] private ExtendedButton _bonusButton        = null;
        [SerializeField] private ExtendedButton _videoButton        = null;
        [SerializeField] private Button         _dailyQuestButton   = null;

        [Header("Texts")]

        [SerializeField] private Text       _profileLevelText   = null;

        [Header("Images")]

        [SerializeField] private Image          _userLevelBackground    = null;
        [SerializeField] private Image          _userAvatarImage        = null;
        [SerializeField] private Image          _profileLevelImage      = null;
        /// <summary>
        /// Each Image's GameObject name doubles as the texture asset name requested in
        /// LoadPlayerSprites.
        /// </summary>
        [SerializeField] private Image[]        _playerImage            = null;


        [Header("Animation info")]

        [SerializeField] private AnimationCurve _scaleToOne         = null;
        [SerializeField] private AnimationCurve _scaleToZero        = null;
        [SerializeField] private AnimationCurve _buttonPressScaling = null;


        [Header("Marks Counters")]

        [SerializeField] private Image  _trainingCounterImage = null;
        [SerializeField] private Image  _healthCounterImage   = null;
        [SerializeField] private Image  _financeCounterImage  = null;
        [SerializeField] private Image  _stadiumCounterImage  = null;
        [SerializeField] private Image  _mailCounterImage     = null;

        /// <summary>
        /// Set in OnSceneEnabled. Every handler depends on it, so none of them works before the
        /// scene is enabled.
        /// </summary>
        private GameMenuUIState _parentSubState  = null;

        /// <summary>
        /// Z rotation of 180 degrees applied to the circle panel while it hides.
        /// </summary>
        private Vector3 _circleRotationVector =   new Vector3(0f, 0f, 180f);
        /// <summary>
        /// Viewport coordinates for the menu players: x and y are fractions of the camera view and
        /// z is the distance from the camera. For example, (0.18, 0.1, 10) is 18% from the left,
        /// 10% from the bottom and 10 units in front.
        /// </summary>
        private Vector3 _leftPlayerOffset     =   new Vector3(0.18f, 0.1f, 10f);
        private Vector3 _rightPlayerOffset    =   new Vector3(0.82f, 0.12f, 10f);

        /// <summary>
        /// Filled in OnSceneEnabled and animated as groups: _sceneObjects by ShowSecondaryButtons,
        /// _circleObjects by ShowCircleMenu.
        /// </summary>
        private GameObject[] _sceneObjects  = null;
        private GameObject[] _circleObjects = null;

        /// <summary>
        /// Created once from the asset bundle. On later enables InstantiateMenuPlayers only
        /// recolours them.
        /// </summary>
        private GameObject _leftPlayer             = null;
        private GameObject _rightPlayer            = null;

        /// <summary>
        /// The open flags drive the toggle handlers and EndScene. StartDailyBonusCheck also polls
        /// them, waiting until all three are false.
        /// </summary>
        private bool     _dailyQuestPanelOpened    = false;
        private bool     _dailyBonusPanelOpened    = false;
        private bool     _quickMatchPanelOpened    = false;

        /// <summary>
        /// Kept so the advert wait can be stopped before a restart and when the scene ends.
        /// </summary>
        private Coroutine _advertismentCoroutine   = null;

        public MoneyPanel MoneyPanelObj
        {
            get
            {
                return _moneyPanel;
            }
        }

        public QuickMatchPanel MatchPanel
        {
            get
            {
                return _quickMatchPanel;
            }
        }

        /// <summary>
        /// Order matters here: the button arrays and _parentSubState must exist before ResetScene
        /// runs StartScene, which animates those arrays.
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();

            AppRoot.LogScreen("Main_screen");

            _circleObjects = new GameObject[]
            {
                _trainingButton.gameObject, _teamButton.gameObject, _transfersButton.gameObject, _financeButton.gameObject, _stadiumButton.gameObject, _healthButton.gameObject
            };

            _sceneObjects = new GameObject[]
            {
                _profileButton.gameObject, _boosterPanel.gameObject, _friendsButton.gameObject, _settingsButton.gameObject, _mailButton.gameObject, _userLevelBackground.gameObject, _backButton.gameObject, _dailyQuestButton.gameObject, _quickMatchButton, _bonusButton.gameObject
            };

            _parentSubState = GetParentState<GameMenuUIState>();

            // The avatar loads asynchronously, and the sprite is assigned whenever the download
            // callback fires.
            _parentSubState.UserGameDataController.GetSprite(_parentSubState.UserGameDataController.UserInfo.ProfileUserInfo.LogoUrl,
                (downloadedUrl, sprite) => _userAvatarImage.sprite = sprite);

            InstantiateMenuPlayers();

            InitializeDailyQuestPanel();
            InitializeDailyBonusPanel();
            MatchPanel.Initialize(_parentSubState);

		    // The daily bonus image's texture is fetched using the image object's own name as the
		    // asset name.
		    _parentSubState.ResourcesManager.GetAsset<Texture2D>(cCharactersMainBundleName, _dailyBonusPanel.PlayerImage.name, texture => 
		    { 
			    _dailyBonusPanel.PlayerImage.texture = texture; 
		    });

            _moneyPanel.AssignCurrencyClickProcessor(OnAddCurrencyClicked);
            _moneyPanel.InitializeMoneyPanel(_parentSubState.SubSceneSwitcher, _parentSubState.UiAnimationControllerBase);

            // ResetScene fills the level text and progress and runs the tutorial checks, then
            // calls StartScene to animate the menu in.
            ResetScene(StartScene);
            
            // UpdateMarkCounters is handed over as the callback that receives the counters.
            _parentSubState.UserGameDataController.User.UpdateMarkCounters(UpdateMarkCounters);

            LoadPlayerSprites();

            // Unity frees loaded assets that nothing references any longer, such as those left by
            // the previous screen.
            Resources.UnloadUnusedAssets();
        }

        #region UI Events

        /// <summary>
        /// Shows the splash and registers a response callback for CareerSceneState's
        /// GetScheduledMatches data. The splash is hidden and the menu exits only when that data
        /// arrives.
        /// </summary>
        public void OnCareerButtonClicked()
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);

            _parentSubState.RequestDependency.SetResponseCallback<CareerSceneState, ServerApiData.GetScheduledMatches>(data =>
            {
                _parentSubState.SplashScreen.HideSceneSplashScreen();
                ProcessButtonAnimation(_careerButton.gameObject, () => EndScene(() => _parentSubState.ProcessTournamentClick()));
            });
        }

        /// <summary>
        /// Closes the post-tutorial invite popup and its dim layer. false means the invite was
        /// accepted and continues to the friends screen. true reloads daily bonus info and
        /// auto-opens the bonus panel once if today's bonus is uncollected.
        /// </summary>
        public void OnPopupCloseClick(bool isclosing)
        {
            _parentSubState.UiAnimationControllerV2.ScaleObject(_postTutorialPopup, cAnimationTime, false, false, () =>
            {
                _postTutorialPopup.SetActive(false);
            });

            _parentSubState.UiAnimationControllerV2.FadeObject(_popupFadingPanel, cAnimationTime, 0, () =>
            {
                _popupFadingPanel.SetActive(false);
            });

            if (!isclosing)
            {
                OnFriendsButtonClicked();
            }
            else
            {
                InitializeDailyBonusPanel(() =>
                {
                    if (!_parentSubState.UserGameDataController.User.DailyBonusesInfo.IsCollectedToday && !_parentSubState.UserGameDataController.User.IsBonusWarningShown)
                    {
                        // Setting the flag before opening keeps this auto-open, and the one in
                        // StartDailyBonusCheck, from firing again.
                        _parentSubState.UserGameDataController.User.IsBonusWarningShown = true;
                        OnDailyBonusClicked();
                    }
                } );
            }
        }

        /// <summary>
        /// Unlike the other navigation handlers there is no press animation here, only the click
        /// sound before the menu exits.
        /// </summary>
        public void OnAddCurrencyClicked(ECurrencyType type)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            EndScene(() => _parentSubState.ProcessAddCurrencyClick(type));
        }

        public void OnSettingsButtonClicked()
        {
            ProcessButtonAnimation(_settingsButton.gameObject, () => EndScene(() => _parentSubState.ProcessSettingsClick()));
        }

        public void OnMailButtonClicked()
        {
            // User players are refreshed first; OnMailPlayersUpdated then animates the button and
            // switches to the mail state. Failures go to the parent's OnServerRequestError.
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            _parentSubState.UserGameDataController.Team.UpdateUserPlayers(cDefaultTeamId, false, OnMailPlayersUpdated, _parentSubState.OnServerRequestError);
        }

        public void OnTransfersButtonClicked()
        {	
            ProcessButtonAnimation(_transfersButton.gameObject, () => EndScene(() => _parentSubState.ProcessTransfersClick()));
        }

        public void OnStadiumButtonClicked()
        {
            ProcessButtonAnimation(_stadiumButton.gameObject, () => EndScene(() => _parentSubState.ProcessStadiumClick()));
        }

        public void OnFriendsButtonClicked()
        {
            ProcessButtonAnimation(_friendsButton.gameObject, () => EndScene(() => _parentSubState.ProcessFriendsClick()));
        }

        public void OnShopButtonClicked()
        {

        }

        /// <summary>
        /// Registers a callback for FinanceRootState's GetFinanceStadiumInfo data;
        /// OnStadiumDataUpdated then ends the scene and hides the splash.
        /// </summary>
        public void OnTeamButtonClicked()
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            ResolveDependency<IRequestDependencyController>().SetResponseCallback<FinanceRootState, ServerApiData.GetFinanceStadiumInfo>(OnStadiumDataUpdated);
        }

        public void OnTrainingButtonClicked()
        {
            // Refreshes players before continuing in OnTrainingPlayersUpdated, which hides the
            // splash.
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            _parentSubState.UserGameDataController.Team.UpdateUserPlayers(cDefaultTeamId, false, OnTrainingPlayersUpdated, _parentSubState.OnServerRequestError);
        }

        public void OnHealthButtonClicked()
        {
            // Same pattern as training, continuing in OnHospitalPlayersUpdated.
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            _parentSubState.UserGameDataController.Team.UpdateUserPlayers(cDefaultTeamId, false, OnHospitalPlayersUpdated, _parentSubState.OnServerRequestError);
        }

        public void OnProfileButtonClicked()
        {
            ProcessButtonAnimation(_profileButton.gameObject, () => EndScene(() => _parentSubState.ProcessProfileClick()));
        }
        
        public void OnFinanceButtonClicked()
        {
            // Refreshes players, then OnFinancePlayersUpdated chains the daily and season finance
            // reports before leaving.
            _parentSubState.SplashScreen.ShowSceneSplashScreen(string.Empty);
            _parentSubState.UserGameDataController.Team.UpdateUserPlayers(cDefaultTeamId, false, OnFinancePlayersUpdated, _parentSubState.OnServerRequestError);
        }

        public void OnBackButtonClicked()
        {
            ProcessButtonAnimation(_backButton.gameObject, () => EndScene(() => _parentSubState.ProcessBackClick()));
        }

        /// <summary>
        /// Toggles the quick match panel. Closing slides it to x 1.0 and fades the dim layer out,
        /// and the flag drops only once the fade ends, so StartDailyBonusCheck keeps waiting during
        /// the close. Opening sets the flag at once and slides the panel to 1.0 minus its width: if
        /// GetObjectSize reports 0.3, the target is 0.7.
        /// </summary>
        public void OnQuickMatchButtonClicked()
        {
            // The button content is chosen from the negated flag before the flag changes, so it
            // shows the state being entered.
            ChangeQuickmatchButtonContent(!_quickMatchPanelOpened);

            if(_quickMatchPanelOpened)
            {
                _parentSubState.UiAnimationControllerBase.MoveObject(MatchPanel.gameObject, cAnimationTime, 1.0f, cPlayButtonAnimationStart);
                _parentSubState.UiAnimationControllerBase.FadeObject(_dailyQuestBonusFadePanel.gameObject, cAnimationTime, 0.0f, () =>
                {
                    _dailyQuestBonusFadePanel.gameObject.SetActive(false);
                    // The flag is still true here, so negating it resets it to false.
                    _quickMatchPanelOpened = !_quickMatchPanelOpened;
                });
            }
            else
            {
                _quickMatchPanelOpened = true;

                MatchPanel.StartPanel();

                _dailyQuestBonusFadePanel.gameObject.SetActive(true);
                _parentSubState.UiAnimationControllerBase.FadeObject(_dailyQuestBonusFadePanel.gameObject, cAnimationTime, cBackFadeAlpha);

                float xOffset = _parentSubState.UiAnimationControllerV2.GetObjectSize(MatchPanel.gameObject).x;
                _parentSubState.UiAnimationControllerBase.MoveObject(MatchPanel.gameObject, cAnimationTime, 1.0f - xOffset, cPlayButtonAnimationStart);

            }

            // Dim layer first, then the panel, so the panel draws above the dim layer and both
            // draw above the rest of the menu.
            _dailyQuestBonusFadePanel.transform.SetAsLastSibling();
            _quickMatchPanel.transform.SetAsLastSibling();
        }

        public void OnDailyQuestButtonClicked()
        {
            // With no quest info yet, the info is loaded and this handler runs again. On a load
            // error the callback never fires and the button is disabled, so there is no retry
            // loop.
            if (_parentSubState.UserGameDataController.User.DailyQuestInfo == null)
            {
                InitializeDailyQuestPanel(OnDailyQuestButtonClicked);
                return;
            }

            ChangeDailyQuestButtonContent(!_dailyQuestPanelOpened);
            InitializeDailyQuestPanel();

            // Closing mirrors the quick match panel: slide to x 1.0, fade the dim layer out, then
            // clear the flag only after the fade completes.
            if (_dailyQuestPanelOpened)
            {
                _parentSubState.UiAnimationControllerBase.MoveObject(_dailyQuestPanel.gameObject, cAnimationTime, 1.0f, cPlayButtonAnimationStart); 
				_parentSubState.UiAnimationControllerBase.FadeObject(_dailyQuestBonusFadePanel.gameObject, cAnimationTime, 0.0f, () =>
                {
                    _dailyQuestBonusFadePanel.gameObject.SetActive(false);
                    _dailyQuestPanelOpened = false;
                });
            }
            else
            {
                _dailyQuestPanelOpened = true;
                InitializeDailyQuestPanel();

                _dailyQuestBonusFadePanel.gameObject.SetActive(true);
                _parentSubState.UiAnimationControllerBase.FadeObject(_dailyQuestBonusFadePanel.gameObject, cAnimationTime, cBackFadeAlpha);

                // Open position is 1.0 minus the panel width, the same rule as the quick match
                // panel.
                float xOffset = _parentSubState.UiAnimationControllerV2.GetObjectSize(_dailyQuestPanel.gameObject).x;
                _parentSubState.UiAnimationControllerBase.MoveObject(_dailyQuestPanel.gameObject, cAnimationTime, 1.0f - xOffset, cPlayButtonAnimationStart);
            
            }

            _dailyQuestBonusFadePanel.transform.SetAsLastSibling();
            _dailyQuestPanel.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Adds the five mailbox counters into one mail marker, so stadium 0, finance 1, news 0,
        /// offers 2 and team 0 give 3 and show the mail mark. The other markers each read a single
        /// counter.
        /// </summary>
        public void UpdateMarkCounters(ServerApiData.UpdateMarkCounters countersInfo)
        {
            int totalMailCount = countersInfo.MarkCountersInfo.Mailbox.StadiumCounter;
            totalMailCount += countersInfo.MarkCountersInfo.Mailbox.FinanceCounter;
            totalMailCount += countersInfo.MarkCountersInfo.Mailbox.NewsCounter;
            totalMailCount += countersInfo.MarkCountersInfo.Mailbox.OffersCounter;
            totalMailCount += countersInfo.MarkCountersInfo.Mailbox.TeamCounter;

            // Unity reports destroyed objects as null. If the mail marker is gone, none of the
            // markers is updated.
            if (_mailCounterImage == null || _mailCounterImage.gameObject == null)
            {
                return;
            }

            _mailCounterImage.gameObject.SetActive(totalMailCount > 0);
            _trainingCounterImage.gameObject.SetActive(countersInfo.MarkCountersInfo.TrainingCounter > 0);
            _stadiumCounterImage.gameObject.SetActive(countersInfo.MarkCountersInfo.Stadium.TotalCounter > 0);
            _financeCounterImage.gameObject.SetActive(countersInfo.MarkCountersInfo.FinanceCounter > 0);
            _healthCounterImage.gameObject.SetActive(countersInfo.MarkCountersInfo.Hospital.TotalCounter > 0);
        }

        /// <summary>
        /// In uGUI, later siblings draw on top and receive raycasts first. Moving the blocker last
        /// makes it catch all clicks; moving it first puts it behind everything once deactivated.
        /// </summary>
        public void EnableInputLock(bool enable)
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

        public void OnDailyQuestPanelUpdated()
        {
            InitializeDailyQuestPanel();
        }

        public void OnDailyBonusPanelUpdated()
        {
            InitializeDailyBonusPanel();
        }

        /// <summary>
        /// Toggles the daily bonus panel. It is ignored while the quest panel is open, and missing
        /// info is loaded before retrying. Input stays locked until the scale animation ends.
        /// Unlike the quest panel, the flag flips immediately, before the animation.
        /// </summary>
        public void OnDailyBonusClicked()
        {
            if (_dailyQuestPanelOpened)
            {
                return;
            }

            if (_parentSubState.UserGameDataController.User.DailyBonusesInfo == null)
            {
                InitializeDailyBonusPanel(OnDailyBonusClicked);
                return;
            }

            EnableInputLock(true);

            if (!_dailyBonusPanelOpened)
            {
                _dailyQuestBonusFadePanel.gameObject.SetActive(true);
                _parentSubState.UiAnimationControllerBase.FadeObject(_dailyQuestBonusFadePanel.gameObject, cAnimationTime, cBackFadeAlpha);
            }
            else
            {
                _parentSubState.UiAnimationControllerBase.FadeObject(_dailyQuestBonusFadePanel.gameObject, cAnimationTime, 0.0f, () =>
                {
                    _dailyQuestBonusFadePanel.gameObject.SetActive(false);
                });
            }

            // !_dailyBonusPanelOpened is read before the flag flips, so true means scale in.
            _parentSubState.UiAnimationControllerBase.ScaleObject(_dailyBonusPanel.gameObject, cAnimationTime, !_dailyBonusPanelOpened, true,
                () =>
                {
                    EnableInputLock(false);
                });

            _dailyBonusPanelOpened = !_dailyBonusPanelOpened;

            _dailyQuestBonusFadePanel.transform.SetAsLastSibling();
            _dailyBonusPanel.transform.SetAsLastSibling();

            // Set on every open or close, so a manual visit also suppresses the automatic bonus
            // prompt.
            _parentSubState.UserGameDataController.User.IsBonusWarningShown = true;
        }

        public void OnVideoClicked()
        {
            ProcessButtonAnimation(_videoButton.gameObject, () => EndScene(() => _parentSubState.ProcessAddCurrencyClick(ECurrencyType.CoinsPack)));
        }

        /// <summary>
        /// Coins use the soft currency effect, Boosters the hard currency effect and any other
        /// reward type the custom effect. The prefab loads asynchronously and the animation
        /// continues in OnPrefabLoaded.
        /// </summary>
        public void PlayRewardPickupAnimation(EDailyQuestRewardType rewardType, int cost, Action callback = null)
        {
            string prefabName = string.Empty;
            switch (rewardType)
            {
                case EDailyQuestRewardType.Coins:
                    prefabName = "SoftCurencyAchievementFX";
                    break;
                case EDailyQuestRewardType.Boosters:
                    prefabName = "HardCurencyAchievementFX";
                    break;
                default:
                    prefabName = "CustomRewardFX";
                    break;
            }

            _parentSubState.ResourcesManager.GetAsset<GameObject>("meshes/prefabs/main",
                prefabName, prefab => OnPrefabLoaded(prefab, rewardType, cost, callback));
        }

        #endregion UI Events

        #region Scene manipulation

        /// <summary>
        /// With no cached quest info, the info is fetched and the panel filled in the success
        /// callback. Callback runs only on success. A failure disables the quest button and dims
        /// its closed content to 0.7 instead.
        /// </summary>
        private void InitializeDailyQuestPanel(Action callback = null)
        {
            if (_parentSubState.UserGameDataController.User.DailyQuestInfo == null)
            {
                _parentSubState.UserGameDataController.User.GetDailyQuestInfo(
                    (info) =>
                    {
                        _dailyQuestPanel.Initialize(_parentSubState.UserGameDataController.User.DailyQuestInfo,
                            _parentSubState.OnTakeMainRewardClicked, _parentSubState.OnTakeQuestRewardClicked,
                            _parentSubState.OnShowDailyQuestSectionClicked);
                        Helper.Callback.Invoke(callback);
                    },
                    (error) =>
                    {
                        _dailyQuestButton.interactable = false;
                        _dailyButtonClosedChilds.GetComponent<CanvasGroup>().alpha = cBackFadeAlpha;
                    }
                );
                return;
            }

            _dailyQuestPanel.Initialize(_parentSubState.UserGameDataController.User.DailyQuestInfo,
                _parentSubState.OnTakeMainRewardClicked, _parentSubState.OnTakeQuestRewardClicked,
                _parentSubState.OnShowDailyQuestSectionClicked);

            Helper.Callback.Invoke(callback);
        }

        /// <summary>
        /// No error handler is passed, so if fetching bonus info fails, neither the panel setup nor
        /// callback runs.
        /// </summary>
        private void InitializeDailyBonusPanel(Action callback = null)
        {
            if (_parentSubState.UserGameDataController.User.DailyBonusesInfo == null)
            {
                _parentSubState.UserGameDataController.User.GetDailyBonusesInfo(
                    (info) =>
                    {
                        _dailyBonusPanel.Initialize(_parentSubState.UserGameDataController.User.DailyBonusesInfo,
                            _parentSubState.OnDailyBonusClicked);
                        Helper.Callback.Invoke(callback);
                    }
                );
                return;
            }

            _dailyBonusPanel.Initialize(_parentSubState.UserGameDataController.User.DailyBonusesInfo,
                _parentSubState.OnDailyBonusClicked);
            Helper.Callback.Invoke(callback);
        }

        /// <summary>
        /// Disables the button, scales it to zero, swaps the content while invisible, scales it
        /// back and re-enables it. Clicks are blocked for about 2 × 0.4 = 0.8 seconds.
        /// </summary>
        private void ChangeDailyQuestButtonContent(bool opened)
        {
            _dailyQuestButton.interactable = false;

            _parentSubState.UiAnimationControllerV2.ScaleObject(_dailyQuestButton.gameObject, cAnimationTime, false, true, () =>
            {
                _dailyButtonClosedChilds.SetActive(!opened);
                _dailyButtonOpenedChilds.SetActive(opened);

                _parentSubState.UiAnimationControllerV2.ScaleObject(_dailyQuestButton.gameObject, cAnimationTime, true, false, () =>
                {
                    _dailyQuestButton.interactable = true;
                });
            });
        }

        /// <summary>
        /// Same two-step scale-and-swap as the daily quest button, applied to the quick match
        /// button.
        /// </summary>
        private void ChangeQuickmatchButtonContent(bool opened)
        {
            _quickMatchButton.GetComponent<Button>().interactable = false;

            _parentSubState.UiAnimationControllerV2.ScaleObject(_quickMatchButton.gameObject, cAnimationTime, false, true, () =>
            {
                _matchButtonClosedChilds.SetActive(!opened);
                _matchButtonOpenedChilds.SetActive(opened);

                _parentSubState.UiAnimationControllerV2.ScaleObject(_quickMatchButton.gameObject, cAnimationTime, true, false, () =>
                {
                    _quickMatchButton.GetComponent<Button>().interactable = true;
                });
            });
        }

        /// <summary>
        /// Kit colours come from the parent as strings: GetColorData(true) for the shirt, false for
        /// the legs. Renderer.material gives each renderer its own material instance, whose name
        /// carries an instance suffix, hence the prefix match.
        /// </summary>
        private void UpdatePlayerColor(GameObject playerGameObject)
        {
            Color coatColor = ColorConverter.StringToColor(_parentSubState.GetColorData(true));
            Color knittedStockingsColor = ColorConverter.StringToColor(_parentSubState.GetColorData(false));

            Renderer[] playerMaterials = playerGameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer nextMaterial in playerMaterials)
            {
                string materialName = nextMaterial.material.name;
                if (materialName.StartsWith(cMenuPlayers1AssetName + "_T-Shirt")
                    || materialName.StartsWith(cMenuPlayers2AssetName + "_T-Shirt"))
                {
                    nextMaterial.material.color = coatColor;
                }
                else if (materialName.StartsWith(cMenuPlayers1AssetName + "_Legs"))
                {
                    nextMaterial.material.color = knittedStockingsColor;
                }
            }
        }

        /// <summary>
        /// Reached only after both finance reports have loaded, so the splash is hidden here rather
        /// than in the finance button handler.
        /// </summary>
        private void ProcessFinanceButtonClick()
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();

            ProcessButtonAnimation(_financeButton.gameObject, () => EndScene(() => _parentSubState.ProcessFinanceClick()));
        }

        private void ResetScene(Action callback = null)
        {
            // The level shows 1 while the tutorial runs, whatever the profile says.
            int userLevel = 1;
            if(!_parentSubState.IsOnTutorial)
            {
                userLevel = _parentSubState.UserGameDataController.ProfileUser.Level;
            }

            _profileLevelText.text = Convert.ToString(userLevel);
            // Fractional experience: 250 of 1000 gives 0.25 fill. A zero divisor gives infinity or
            // NaN rather than an exception, because the division is floating-point.
            float progress = _parentSubState.UserGameDataController.UserInfo.ProfileUserInfo.ExperienceInfo.CurrentExperience / (float)_parentSubState.UserGameDataController.UserInfo.ProfileUserInfo.ExperienceInfo.ExperienceToNextLevel;
            _profileLevelImage.fillAmount = progress;

            CheckTutorialScenario();
            
            if(callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Locks input for the entry animation; OnCircleMenuShowed releases it.
        /// </summary>
        private void StartScene()
        {
            EnableInputLock(true);

            ShowSecondaryButtons(true);
            ShowCircleMenu(true, OnCircleMenuShowed);
        }

        /// <summary>
        /// Waits until the stored advert time, makes sure adverts are initialized and ready, then
        /// shows the video button. The "nextAdTime" setting is parsed exactly as dd.MM.yyyy
        /// HH:mm:ss. If parsing fails the out value is DateTime.MinValue and there is no wait.
        /// </summary>
        private IEnumerator AdvertismentWaiter()
        {
            WaitForSeconds waiter = new WaitForSeconds(1.0f);

            string nextAdTimeText;
            _parentSubState.UserSettings.GetValue("nextAdTime", out nextAdTimeText);
            DateTime nextAdTime;
            DateTime.TryParseExact(nextAdTimeText, "dd.MM.yyyy HH:mm:ss"
                , (new DateTimeFormatInfo()), System.Globalization.DateTimeStyles.None, out nextAdTime);
            // The stored time is compared with UtcNow and checked once per frame.
            while (DateTime.UtcNow < nextAdTime)
            {
                yield return null;
            }

            // Initialization is retried once a second until it succeeds, with the game id chosen
            // by whether the player runs on iPhone.
            while (!Advertisement.isInitialized)
            {
                string gameId = Application.platform == RuntimePlatform.IPhonePlayer ? "IOS_ADS_GAME_ID" : "ADS_GAME_ID";
                Advertisement.Initialize(gameId);
                yield return waiter;
            }

            // Polls once a second until either the rewarded or the plain video placement can be
            // shown.
            while (!Advertisement.IsReady("rewardedVideo") && !Advertisement.IsReady("video"))
            {
                yield return waiter;
            }

            _parentSubState.UiAnimationControllerBase.ScaleObject(_videoButton.gameObject, cAnimationTime, true, false);
        }

        /// <summary>
        /// Outside the tutorial, input is released only after the money panel has shown. That path
        /// also starts the advert wait and the daily bonus check. In the tutorial, input is
        /// released at once.
        /// </summary>
        private void OnCircleMenuShowed()
        {
            if(!_parentSubState.IsOnTutorial)
            {
                _moneyPanel.ShowMoneyPanel(true, () => EnableInputLock(false));

                CheckPlayOffNotification();

                // Stopping any earlier waiter keeps repeated menu entries from running two advert
                // coroutines.
                if (_advertismentCoroutine != null)
                {
                    StopCoroutine(_advertismentCoroutine);
                }

                _advertismentCoroutine = StartCoroutine(AdvertismentWaiter());

                // The bonus check starts only after bonus info is available, because it reads
                // IsCollectedToday.
                InitializeDailyBonusPanel(() => StartCoroutine(StartDailyBonusCheck()));
            }
            else
            {
                EnableInputLock(false);
            }
        }

        /// <summary>
        /// Waits frame by frame until no side panel is open, then opens the bonus panel
        /// automatically if today's bonus is uncollected, the warning has not been shown and the
        /// tutorial is not finishing.
        /// </summary>
        private IEnumerator StartDailyBonusCheck()
        {
            while (_dailyQuestPanelOpened || _dailyBonusPanelOpened || _quickMatchPanelOpened)
            {
                yield return null;
            }

            if (!_parentSubState.UserGameDataController.User.DailyBonusesInfo.IsCollectedToday 
                && !_parentSubState.UserGameDataController.User.IsBonusWarningShown
                && !_parentSubState.IsFinishingTutorial)
            {
                OnDailyBonusClicked();
            }
        }

        /// <summary>
        /// Uses the UTC weekday. On a Sunday whose playoff note has not been shown, the cached
        /// tournament info is cleared and fetched again. On any other day a set flag is cleared and
        /// saved, so the next Sunday qualifies again.
        /// </summary>
        private void CheckPlayOffNotification()
        {
            _parentSubState.Settings.LoadSettings();
            if (DateTime.UtcNow.DayOfWeek == DayOfWeek.Sunday && !_parentSubState.Settings.IsSundayPlayOffShown)
            {
                _parentSubState.UserGameDataController.CurrentTournamentInfo = null;
                _parentSubState.UserGameDataController.Tournament.GetCurrentTournamentInfo();
            }
            else if (DateTime.UtcNow.DayOfWeek != DayOfWeek.Sunday && _parentSubState.Settings.IsSundayPlayOffShown)
            {
                _parentSubState.Settings.IsSundayPlayOffShown = false;
                _parentSubState.Settings.SaveSettings();
            }
        }

        private void ShowSecondaryButtons(bool show, Action callback = null)
        {
            // The same object list is used for both directions; only the curve and the show flag
            // change.
            AnimationCurve curve = show ? _scaleToOne : _scaleToZero;
            _parentSubState.UiAnimationControllerV2.ScaleObjectGroupByCurve(cAnimationTime, cAnimationDelay, curve, show, callback, _sceneObjects);
        }

        /// <summary>
        /// On show, the circle buttons are zeroed first so they cannot flash at full size, and the
        /// panel rotation is reset to undo the hide rotation. The panel then scales in, with the
        /// career button and the staggered circle buttons animated from its callbacks. On hide, the
        /// panel rotates and shrinks, and callback follows the career button shrinking.
        /// </summary>
        private void ShowCircleMenu(bool show, Action callback = null)
        {
            if (show)
            {
                foreach (GameObject nextGameObject in _circleObjects)
                {
                    nextGameObject.transform.localScale = Vector3.zero; //turn off circleButtons
                }

                _circlePanel.transform.localRotation = (Quaternion.identity);

                _parentSubState.UiAnimationControllerBase.ScaleObjectByCurve(_circlePanel.gameObject, cAnimationTime, _scaleToOne, cPlayButtonAnimationStart, () =>
                {
                    _parentSubState.UiAnimationControllerBase.ScaleObjectByCurve(_careerButton.gameObject, cAnimationTime, _scaleToOne);
                }, () =>
                {
                    _parentSubState.UiAnimationControllerBase.ScaleObjectGroupByCurve(cAnimationTime, cAnimationDelay, _scaleToOne, callback, _circleObjects);
                });
            }
            else
            {
                _parentSubState.UiAnimationControllerBase.RotateObject(_circlePanel.gameObject, cAnimationTime, _circleRotationVector);
                _parentSubState.UiAnimationControllerBase.ScaleObject(_circlePanel.gameObject, cAnimationTime, false);

                _parentSubState.UiAnimationControllerBase.ScaleObjectByCurve(_careerButton.gameObject, cAnimationTime, _scaleToZero, callback);
            }
        }

        /// <summary>
        /// Exit sequence shared by all navigation. It locks input, hides secondary buttons, toggles
        /// open quest and bonus panels closed and stops the advert wait. Only after the circle menu
        /// and money panel have hidden does it unlock and run callback, so the next screen starts
        /// after every exit animation.
        /// </summary>
        private void EndScene(Action callback = null)
        {
            MatchPanel.EndPanel();

            EnableInputLock(true); 

            ShowSecondaryButtons(false);

            // Each toggle handler flips the panel closed when its flag is set.
            if (_dailyQuestPanelOpened)
            {
                OnDailyQuestButtonClicked();
            }
            if (_dailyBonusPanelOpened)
            {
                OnDailyBonusClicked();
            }

            if (_advertismentCoroutine != null)
            {
                StopCoroutine(_advertismentCoroutine);
            }

            _parentSubState.UiAnimationControllerBase.ScaleObject(_videoButton.gameObject, cAnimationTime, false, false);

            ShowCircleMenu(false, () => _moneyPanel.ShowMoneyPanel(false, () =>
            {
                EnableInputLock(false);

                if (callback != null)
                {
                    callback();
                }
            }));
        }

        /// <summary>
        /// When the tutorial is finishing, a tutorial message box is shown whose callback pops the
        /// invite window with a 0.5 dim and a spinning glow. Then, if only the PlayAfterFinish step
        /// is unplayed, its popup is shown. During the tutorial it also refreshes the balance and
        /// points the Transfer step at the transfers button.
        /// </summary>
        private void CheckTutorialScenario()
        {
            if (_parentSubState.IsFinishingTutorial)
            {
                _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, (type) =>
                {
                    _parentSubState.UiAnimationControllerV2.ScaleObject(_postTutorialPopup, cAnimationTime, true, true);

                    AppRoot.LogScreen("Invite_window");

                    _popupFadingPanel.SetActive(true);
                    _parentSubState.UiAnimationControllerV2.FadeObject(_popupFadingPanel, cAnimationTime, 0.5f);
                    _parentSubState.UiAnimationControllerV2.RotateObjectInfinitely(_popupGlowEffect, 7f);
                }, "", "", ETutorialState.Transfer, 8);
            }

            if (_parentSubState.UserGameDataController.User.TutorialStates[ETutorialState.PlayAfterFinish].IsTutorialPlayed == false)
            {
				// Starts true and ANDs in every other step. With no other steps it stays true;
				// with three others where one is unplayed it becomes false.
				bool isTutorialDone = true;
				foreach(var tutorialState in _parentSubState.UserGameDataController.User.TutorialStates)
				{
					if(tutorialState.Key != ETutorialState.PlayAfterFinish)
					{
						isTutorialDone = isTutorialDone && tutorialState.Value.IsTutorialPlayed;
					}
				}

				if(isTutorialDone)
				{
					_parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, ETutorialState.PlayAfterFinish, 0);
				}
            }
            

            if (!_parentSubState.IsOnTutorial)
            {
                return;
            }

            // The balance is fetched and shown through OnBalanceUpdated, since the money panel is
            // not shown via OnCircleMenuShowed during the tutorial.
            _parentSubState.UserGameDataController.Statistics.UpdateUserBalance(OnBalanceUpdated);
            _transfersButton.interactable = true;

            // Payload for the tutorial popup: step, index, the transfers button's rect, the action
            // to run and the user's display name.
            object[] message = new object[] 
            { 
                ETutorialState.Transfer, 0, _transfersButton.GetComponent<RectTransform>(), 
                new Action(OnTransfersButtonClicked), _parentSubState.UserGameDataController.UserInfo.BaseInfo.DisplayName 
            };
            _parentSubState.PopupController.ShowMessageBox(ENotificationType.TutorialPopup, type => { }, "", "", message);
        }

        /// <summary>
        /// Shows the money panel and writes the fetched coin and booster amounts into it.
        /// </summary>
        private void OnBalanceUpdated(ServerApiData.Balance balance)
        {
            _moneyPanel.ShowMoneyPanel(true);
            _moneyPanel.SetCurrencyValues(balance.UserBalance.Coins, balance.UserBalance.Boosters);
        }

        #endregion Scene manipulation

        #region UI Buttons Events

        /// <summary>
        /// Locks input and plays the press curve, then runs callback. The lock is released by
        /// EndScene's final step, so every callback passed here needs to reach EndScene.
        /// </summary>
        private void ProcessButtonAnimation(GameObject button, Action callback)
        {
            EnableInputLock(true);
            _parentSubState.UiAnimationControllerBase.ScaleObjectByCurve(button.gameObject, cAnimationTime, _buttonPressScaling, callback);
        }

        #endregion UI Buttons Events

        #region Server events

        private void OnDailyBonusChecked(ServerApiData.GetDailyBonusInfo bonusInfo)
        {
            // Shows the share popup only when the controller holds bonus info, then clears it so
            // the popup appears at most once per stored result.
            if (_parentSubState.UserGameDataController.DailyBonusInfo != null)
            {
                _parentSubState.ShowSharingPopup(bonusInfo.SharePopupInfo);
            }

            _parentSubState.UserGameDataController.DailyBonusInfo = null;
        }

        private void OnStadiumDataUpdated(ServerApiData.GetFinanceStadiumInfo stadiumInfo)
        {
            // EndScene starts the exit before the splash hides; ProcessTeamClick runs after the
            // exit animations.
            EndScene(_parentSubState.ProcessTeamClick);
            _parentSubState.SplashScreen.HideSceneSplashScreen();
        }

        private void OnFinancePlayersUpdated(PlayerInfo[] players)
        {
            // True when any Finance-section daily quest is neither collectible yet nor collected.
            // The flag goes to GetDailyReport.
            bool isSeasonTicketsQuestExists = false;
            if (_parentSubState.UserGameDataController.User.DailyQuestInfo != null)
            {
                foreach (DailyQuestItem quest in _parentSubState.UserGameDataController.User.DailyQuestInfo.DailyQuests)
                {
                    if (quest.SectionType == EDailyquestSectionType.Finance && quest.CanCollectReward == false && !quest.IsCollected)
                    {
                        isSeasonTicketsQuestExists = true;
                    }
                }
            }

            // Chains daily report, then season report, then ProcessFinanceButtonClick. A failure
            // at either step goes to OnServerRequestError.
            _parentSubState.UserGameDataController.UserFinance.GetDailyReport(
                (dailyReport) => _parentSubState.UserGameDataController.UserFinance.GetSeasonReport((seasonReport) => ProcessFinanceButtonClick(), _parentSubState.OnServerRequestError),
                _parentSubState.OnServerRequestError, isSeasonTicketsQuestExists);
        }

        private void OnHospitalPlayersUpdated(PlayerInfo[] players)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            ProcessButtonAnimation(_healthButton.gameObject, () => EndScene(() => _parentSubState.ProcessHealthClick()));
        }

        private void OnMailPlayersUpdated(PlayerInfo[] players)
        {
            // Leaves by switching the parent state machine to MailRootState instead of a Process
            // method.
            ProcessButtonAnimation(_mailButton.gameObject, () => EndScene(SwitchToMailScene));
        }

        private void SwitchToMailScene()
        {
            _parentSubState.SubSceneSwitcher.ParentStateSwitcher.SetState<MailRootState>();
        }

        private void OnTeamPlayersUpdated(PlayerInfo[] players)
        {
            // After the press animation, stadium info is requested and OnStadiumDataUpdated
            // performs the exit.
            ProcessButtonAnimation(_teamButton.gameObject, () =>
            {
                _parentSubState.UserGameDataController.UserFinance.GetStadiumInfo(cDefaultTeamId,
                    OnStadiumDataUpdated, _parentSubState.OnServerRequestError);
            });
        }

        private void OnTrainingPlayersUpdated(PlayerInfo[] players)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            ProcessButtonAnimation(_trainingButton.gameObject, () => EndScene(() => _parentSubState.ProcessTrainingClick()));
        }

        private void OnCareerPlayersUpdated(PlayerInfo[] players)
        {
            // Waits for scheduled-match data before animating the career button and leaving for
            // the tournament screen.
            _parentSubState.RequestDependency.SetResponseCallback<CareerSceneState, ServerApiData.GetScheduledMatches>(data =>
            {
                ProcessButtonAnimation(_careerButton.gameObject, () => EndScene(() => _parentSubState.ProcessTournamentClick()));
                _parentSubState.SplashScreen.HideSceneSplashScreen();
            });
        }

        #endregion Server events

        #region Prefab loader

        /// <summary>
        /// Each model is loaded only while its reference is null; later enables just reapply kit
        /// colours.
        /// </summary>
        private void InstantiateMenuPlayers()
        {
            if (_leftPlayer == null)
            {
                _parentSubState.ResourcesManager.GetAsset<GameObject>(cMenuPlayersAssetBundle, cMenuPlayers1AssetName, prefab => OnMenuPlayerLoaded(prefab, _leftPlayerPivot, true));
            }
            else
            {
                UpdatePlayerColor(_leftPlayer);
            }
            if (_rightPlayer == null)
            {
                _parentSubState.ResourcesManager.GetAsset<GameObject>(cMenuPlayersAssetBundle, cMenuPlayers2AssetName, prefab => OnMenuPlayerLoaded(prefab, _rightPlayerPivot, false));
            }
            else
            {
                UpdatePlayerColor(_rightPlayer);
            }
        }

        /// <summary>
        /// Parents the model to its pivot, resets the local transform and enables its Animator if
        /// it has one. It then stores, recolours and places the model. The camera-based placement
        /// overrides the local zero position set here.
        /// </summary>
        private void OnMenuPlayerLoaded(GameObject prefab, Transform parent, bool isLeft)
        {
            GameObject instantiated = GameObject.Instantiate(prefab);

            instantiated.transform.parent = parent;
            instantiated.transform.localPosition = Vector3.zero;
            instantiated.transform.localEulerAngles = Vector3.zero;
            instantiated.transform.localScale = Vector3.one;

            Animator animator = instantiated.GetComponent<Animator>();

            if (animator != null)
            {
                animator.enabled = true;
            }


            if (isLeft)
            {
                _leftPlayer = instantiated;
                UpdatePlayerColor(_leftPlayer);
                SetLeftPlayerPosition();
            }
            else
            {
                _rightPlayer = instantiated;
                UpdatePlayerColor(_rightPlayer);
                SetRightPlayerPosition();
            }
        }

        /// <summary>
        /// Effects start at the screen centre and fly to the hard or soft currency icon for
        /// Boosters and Coins, or to the profile button for item rewards. Any type not listed keeps
        /// the centre as target.
        /// </summary>
        private void OnPrefabLoaded(GameObject prefab, EDailyQuestRewardType rewardType, int cost, Action callback = null)
        {
            int halfScreenSizeW = Screen.width / cHalfScreenSize;
            int halfScreenSizeH = Screen.height / cHalfScreenSize;
            Vector3 centralPoint = new Vector3(halfScreenSizeW, halfScreenSizeH, 0);

            Vector3 moveTo = centralPoint;
            bool softCurrencySound = true;
            switch (rewardType)
            {
                case EDailyQuestRewardType.Boosters: 
                    softCurrencySound = false;
                    moveTo = _moneyPanel.HardCurrencyImage.transform.position;
                break;
                case EDailyQuestRewardType.Coins:
                    moveTo = _moneyPanel.SoftCurrencyImage.transform.position;
                break;
                case EDailyQuestRewardType.Booster:
                case EDailyQuestRewardType.Ticket:
                case EDailyQuestRewardType.TrainingPoint:
                case EDailyQuestRewardType.Gift:
                    moveTo = _profileButton.transform.position;
                break;
            }

            if (rewardType == EDailyQuestRewardType.Coins || rewardType == EDailyQuestRewardType.Boosters)
            {
                CurrencyAchievement achievement = GameObject.Instantiate(prefab).GetComponent<CurrencyAchievement>();
                // The currency text counts from balance minus cost up to the balance in
                // UserBalance: coins 1500 and cost 200 give 1300 up to 1500.
                int currency = softCurrencySound ? _parentSubState.UserGameDataController.UserBalance.Coins : _parentSubState.UserGameDataController.UserBalance.Boosters;
                achievement.AnimateAchievement(centralPoint, moveTo, Convert.ToString(cost), softCurrencySound, 1.0f, () => _moneyPanel.AnimateCurrencyText(softCurrencySound, currency - cost, currency, callback)); 
            }
            else
            {
                // Non-currency rewards use CustomReward and go straight to callback without
                // touching the money panel.
                CustomReward achievement = GameObject.Instantiate(prefab).GetComponent<CustomReward>();
                achievement.AnimateAchievement(centralPoint, moveTo, rewardType, Convert.ToString(cost), softCurrencySound, 1.0f, callback);
            }
        }
        #endregion Prefab loader

        #region Player sprite

        private void SetLeftPlayerPosition()
        {
            // Maps the viewport offset through the player camera; (0.18, 0.1, 10) lands 18%
            // across, 10% up and 10 units in front.
            Vector3 leftPlayerScreenPosition = _playerCamera.ViewportToWorldPoint(_leftPlayerOffset);
            _leftPlayer.transform.position = leftPlayerScreenPosition;
        }

        private void SetRightPlayerPosition()
        {
            // Same as the left player with offset (0.82, 0.12, 10), placing the model near the
            // right edge.
            Vector3 rightPlayerScreenPosition = _playerCamera.ViewportToWorldPoint(_rightPlayerOffset);
            _rightPlayer.transform.position = rightPlayerScreenPosition;
        }

        private void LoadPlayerSprites()
        {
            foreach (Image nextPlayerImage in _playerImage)
            {
                // The local copy gives each asynchronous callback its own Image, whatever the
                // language version's scoping of the foreach variable.
                Image tempImage = nextPlayerImage;
                _parentSubState.ResourcesManager.GetAsset<Texture2D>(cCharactersMainBundleName, nextPlayerImage.name, (texture) => OnPlayerTextureLoaded(texture, tempImage));
            }
        }

        private void OnPlayerTextureLoaded(Texture2D texture, Image playerImage)
        {
            // The Image is enabled only after its sprite is set, so it is never shown empty.
            playerImage.sprite = _parentSubState.UserGameDataController.CreateSpriteFromTexture(texture);
            playerImage.enabled = true;
        }

        #endregion Player sprite
    }
}
