/*
 * Runs the team mailbox screen. Letters for the selected filter (team, finance or stadium) come
 * from the mail section cache of the user data controller. They are shown on a fixed pool of
 * letter buttons driven by a scrolling controller, which calls back into this class through the
 * EventProcessors built in InitializeBehaviourData. ResetSceneState loads page one of COMMON mail
 * if it is not cached, then ResetScene lays out the buttons and StartScene animates them in.
 * Binding the last pooled button to content index 0 fetches the next page. Opening a letter builds
 * its content from cloned templates, and its button can route to another root state, sometimes
 * after chained server requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static CricketManager.Game.ServerApiData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CricketManager.Game
{
    /// <summary>
    /// Scene behaviour for the team mail tab; it keeps the filter index, the per-category page
    /// counters and the letter list bound to the scrolling controller in step with each other.
    /// </summary>
    public class MailTeamBehaviour : CricketSceneBehaviour
    {
        #region Fields

        /// <summary>
        /// Delay between staggered element animations, passed to InitAnimationData.
        /// </summary>
        private const float cAnimationDelay = 0.05f;
        /// <summary>
        /// Short duration used for the shadow, the message panel, the news image and the wait in
        /// ReassignUiElementsData before the pool is rebuilt.
        /// </summary>
        private const float cAnimationTime = 0.1f;
        private const float cLongAnimationTime = 0.3f;
        private const float cHorizontalCenter = 0.5f;
        private const float cMoveTime = 0.3f;
        /// <summary>
        /// Scales button height into slot spacing (see DragLimit) and news image height into the
        /// first slot position. It is also handed to the scrolling controller.
        /// </summary>
        private const float cUiOverlapModifier = 0.97f;
        /// <summary>
        /// Target alpha of the shadow image when ProcessShadow shows it; hiding fades it to 0.
        /// </summary>
        private const float cShadowCoefficient = 0.4f;
        /// <summary>
        /// Theme label y position for match letters (MATCH_RESULT or PLAYOFF_MATCH);
        /// cRegularThemePos is used for all other letters. The two font size constants follow the
        /// same split.
        /// </summary>
        private const float cMatchThemePos = -14.27f;
        private const float cRegularThemePos = -4f;
        private const int cFirstUiElementIndex = 0;
        /// <summary>
        /// Font size for the comment text of match letters; other text elements keep the size of
        /// their prefab.
        /// </summary>
        private const int cMatchCommentsFontSize = 64;
        private const int cThemeRegularFontSize = 94;
        private const int cThemeMatchFontSize = 84;
        /// <summary>
        /// Labels and divider captions written into the button and divider templates when a letter
        /// is opened.
        /// </summary>
        private const string cButtonName = "open";
        private const string cTrainingElementText = "go to training camp";
        private const string cStadiumElementText = "go to stadium";
        private const string cTeamElementText = "go to team";
        private const string cHospitalElementText = "go to hospital";
        private const string cMatchButtonName = "result";
        private const string cMatchElementText = "view all results";
        private const string cFirstDividerText = "friendly match";
        private const string cFirstDividerPlayoffText = "tournament match";
        private const string cSecondDividerText = "comments of match";

        /// <summary>
        /// Button colours are passed as dark then light, paired by index with the white then black
        /// text colours in InitializeBehaviourData.
        /// </summary>
        private readonly Color _lightColor = Color.white;

        private readonly Color _darkColor = new Color(0.255f, 0.847f, 0.828f);

        /// <summary>
        /// Maps a filter toggle index to its mail category. GetFilteredLetters, OnDelete and
        /// LoadNextMessages index this dictionary directly, so they need _currentFilterIndex to be
        /// one of these three keys. GetLetterCategoryByIndex instead falls back to COMMON.
        /// </summary>
        private readonly Dictionary<int, ELetterCategory> _letterCategoryIndex = new Dictionary<int, ELetterCategory>
        {
            {(int)EFilterType.Team, ELetterCategory.COMMON},
            {(int)EFilterType.Finance, ELetterCategory.FINANCE},
            {(int)EFilterType.Stadium, ELetterCategory.STADIUM},
        };

        /// <summary>
        /// Created in OnSceneEnabled; it handles all scrolling, opening, fading and per-element
        /// animation state for the letter pool.
        /// </summary>
        private IUiScrolling _uiScrollingController;

        [SerializeField]
        private Canvas _canvas;

        [SerializeField]
        private CanvasScaler _canvasScaler;

        [SerializeField]
        private GameObject _fadingPanel;

        [SerializeField]
        private GameObject _newsImage;

        [SerializeField]
        private GameObject _messagePanel;

        [SerializeField]
        private GameObject _shadowImage;

        /// <summary>
        /// Fixed pool of letter buttons. Its length caps how many letter components FillLetterData
        /// wraps and how many slot positions ResetScene computes.
        /// </summary>
        [SerializeField]
        private UiElementContainer[] _letterButtons;

        [SerializeField]
        private Toggle _allLettersToggle;

        [SerializeField]
        private Toggle _communityToggle;

        [SerializeField]
        private Toggle _teamToggle;

        [SerializeField]
        private GameObject _scrollBar;

        [SerializeField]
        private Scrollbar _bar;

        [SerializeField]
        private ScrollRect _rect;

        /// <summary>
        /// Templates for the content of an opened letter. The Text fields below are written on the
        /// templates just before AddContentElement clones them.
        /// </summary>
        [Header("Reference Items")]
        [SerializeField]
        private Transform _letterContent;

        [SerializeField]
        private GameObject _textElement;

        [SerializeField]
        private GameObject _buttonElement;

        [SerializeField]
        private Text _buttonNameText;

        [SerializeField]
        private Text _preButtonText;

        [SerializeField]
        private GameObject _dividerElement;

        [SerializeField]
        private Text _dividerText;

        [SerializeField]
        private GameObject _matchElement;

        [SerializeField]
        private Image _firstTeamLogo;

        [SerializeField]
        private GameObject _firstTeamGoblet;

        [SerializeField]
        private Text _firstTeamName;

        [SerializeField]
        private Text _firstTeamScore;

        [SerializeField]
        private Text _firstTeamRuns;

        [SerializeField]
        private Image _secondTeamLogo;

        [SerializeField]
        private GameObject _secondTeamGoblet;

        [SerializeField]
        private Text _secondTeamName;

        [SerializeField]
        private Text _secondTeamScore;

        [SerializeField]
        private Text _secondTeamRuns;

        [SerializeField]
        private Font _regularFont;

        [SerializeField]
        private Font _matchFont;

        [Header("Marks Counters")]
        [SerializeField]
        private Image _teamCounterImage;

        [SerializeField]
        private Image _financeCounterImage;

        [SerializeField]
        private Image _stadiumCounterImage;

        /// <summary>
        /// Wrappers around the first pooled buttons in use. FillLetterData rebuilds this list, and
        /// the controller gets it through InitUiElementData.
        /// </summary>
        private List<IUIScrollingElement> _letterUiComponents;

        private MailTeamState _parentSubState;

        /// <summary>
        /// Per-slot vertical positions: the first slot position minus i times DragLimit.
        /// </summary>
        private float[] _letterPosition;

        private float _startPosForLetters;

        private float _letterButtonHeight;

        private Color[] _buttonColors;

        private Color[] _textColors;

        /// <summary>
        /// Last animation idle state seen by Update; only a change of it toggles the input lock.
        /// </summary>
        private bool _isIdleAnimation;

        /// <summary>
        /// Letter list currently bound to the controller; content indices from the controller index
        /// into it.
        /// </summary>
        private List<LetterData> _lettersData;

        /// <summary>
        /// Starts at -1, which is not a key of _letterCategoryIndex. ResetSceneState sets it to
        /// Team before any lookup.
        /// </summary>
        private int _currentFilterIndex = -1;

        /// <summary>
        /// Content index of the letter last opened; SwitchLetterFilter passes it on when it closes
        /// an open letter.
        /// </summary>
        private int _currentContentIndex;

        private Font _requiredFont;

        private LetterData _selectedLetter;

        /// <summary>
        /// Last requested page per category. It is filled with 1 once by SetupMailPageIndexes,
        /// because page one comes from the initial load. LoadNextMessages advances it before each
        /// request.
        /// </summary>
        private Dictionary<ELetterCategory, int> _currentMailPage = new Dictionary<ELetterCategory, int>();

        /// <summary>
        /// Player id from an auction letter, kept until the team player refresh finishes and
        /// OnTeamPlayersUpdated passes it on.
        /// </summary>
        private int _recievedPlayerId;

        /// <summary>
        /// Set while a next-page request is in flight, so that OnSetUiElementText does not start a
        /// second one. It is cleared by the success and error handlers.
        /// </summary>
        private bool _isMailsLoading;

        private int _loadedMailsCount;

        #endregion

        #region Main Methods

        /// <summary>
        /// _parentSubState must be resolved first, because the mark counter request and the clear
        /// event subscription go through it. EndScene removes the subscription made here.
        /// </summary>
        public override void OnSceneEnabled()
        {
            base.OnSceneEnabled();
            _parentSubState = GetParentState<MailTeamState>();
            _uiScrollingController = GameControllerRoot.InitializeUiScrollingController(gameObject);
            _parentSubState.UserGameDataController.User.UpdateMarkCounters(UpdateMarkCounters);
            _parentSubState.MailRootState.OnMailMessagesClearEvent += OnMailMessagesClear;
        }

        /// <summary>
        /// Page counters are created only on the first reset, so they survive later visits. The
        /// Team filter is always reselected. If the COMMON section has no list yet, page 1 with 10
        /// letters is requested behind the splash screen. Otherwise OnTeamMessagesLoaded runs at
        /// once with null, since it ignores its argument.
        /// </summary>
        protected override void ResetSceneState()
        {
            base.ResetSceneState();
            if (_currentMailPage.Keys.Count == 0)
            {
                SetupMailPageIndexes();
            }

            _currentFilterIndex = (int)EFilterType.Team;
            _isMailsLoading = false;
            if (GetFilteredLetters() == null)
            {
                _parentSubState.SplashScreen.ShowSceneSplashScreen();
                _parentSubState.UserGameDataController.Mail.GetMailMessages(new []{ELetterCategory.COMMON},1, 10,
                    false, OnTeamMessagesLoaded, _parentSubState.OnRequestFailed);
            }
            else
            {
                OnTeamMessagesLoaded(null);
            }
        }

        #endregion

        #region On Events

        /// <summary>
        /// The three handlers below forward pointer events from the letter buttons to the scrolling
        /// controller.
        /// </summary>
        public void OnDragEnded()
        {
            _uiScrollingController.OnDragEnded();
        }

        public void OnLetterButtonDown()
        {
            _uiScrollingController.OnUiElementDown();
        }

        public void OnLetterButtonUp()
        {
            _uiScrollingController.OnUiElementUp();
        }

        /// <summary>
        /// index is the EFilterType value of the toggle; clicking the toggle already active does
        /// nothing. The index is stored before GetFilteredLetters runs, so the lookup uses the new
        /// category. An unloaded category is fetched first and switched to in OnMailMessagesLoaded.
        /// A cached one is switched to at once.
        /// </summary>
        public void OnFilterToggleClicked(int index)
        {
            if (index == _currentFilterIndex)
            {
                return;
            }

            switch ((EFilterType)index)
            {
                case EFilterType.Team:
                    AppRoot.LogScreen("Mailbox_squad_team");
                    break;
                case EFilterType.Finance:
                    AppRoot.LogScreen("Mailbox_squad_finance");
                    break;
                case EFilterType.Stadium:
                    AppRoot.LogScreen("Mailbox_squad_stadium");
                    break;
            }

            _parentSubState.SoundController.PlayButtonClickSound();
            _currentFilterIndex = index;
            if (GetFilteredLetters() == null)
            {
                LoadMessages();
            }
            else
            {
                SwitchLetterFilter();
            }
        }

        /// <summary>
        /// Clicks and drags are forwarded only when the current filter has at least one letter.
        /// </summary>
        public void OnLetterButtonClicked(BaseEventData data)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            if (GetFilteredLetters().Count > 0)
            {
                _uiScrollingController.OnUiElementClicked(data);
            }
        }

        public void OnDrag(BaseEventData data)
        {
            if (GetFilteredLetters().Count > 0)
            {
                _uiScrollingController.OnDrag(data);
            }
        }

        /// <summary>
        /// Called by the controller through EventProcessors and by OnDelete. Showing scales the
        /// shadow in and fades it to 0.4; hiding scales it out and fades it to 0.
        /// </summary>
        public void ProcessShadow(bool show)
        {
            var coefficient = show ? cShadowCoefficient : 0f;
            _parentSubState.UiAnimationControllerBase.ScaleObject(_shadowImage, cAnimationTime, show);
            _parentSubState.UiAnimationControllerBase.FadeObject(_shadowImage, cAnimationTime, coefficient);
        }

        /// <summary>
        /// Builds the content panel for the letter at contentIndex. DestroyImmediate removes each
        /// child at once, so GetChild(0) is the next remaining child on every pass. A deferred
        /// Destroy would leave the same child at index 0 until the end of the frame.
        /// </summary>
        public void OnInitUiElementContent(int contentIndex)
        {
            _currentContentIndex = contentIndex;
            var childCount = _letterContent.childCount;
            for (var i = 0; i < childCount; i++)
            {
                DestroyImmediate(_letterContent.GetChild(0).gameObject);
            }

            _selectedLetter = _lettersData[contentIndex];
            // The content type picks the layout. Training and stadium letters show the scroll bar,
            // match and auction letters hide it, and hospital letters and the default case leave
            // it as it was.
            switch (_selectedLetter.ContentType)
            {
                case ELetterContentType.READY_TO_TRAIN:
                    _scrollBar.SetActive(true);
                    AddTextElement(_selectedLetter.MessageText);
                    // The button lambdas read _selectedLetter when clicked, not when built, so
                    // they act on whichever letter is selected at click time.
                    AddButtonElement(cButtonName, cTrainingElementText, () => { InitButtonAction(_selectedLetter.ContentType); });
                    break;
                case ELetterContentType.STADIUM_REVENUE:
                case ELetterContentType.STADIUM_EXPANDED:
                case ELetterContentType.TICKET_SELLING:
                    _scrollBar.SetActive(true);
                    AddTextElement(_selectedLetter.MessageText);
                    AddButtonElement(cButtonName, cStadiumElementText, () => { InitButtonAction(_selectedLetter.ContentType); });
                    break;
                case ELetterContentType.PLAYOFF_MATCH:
                case ELetterContentType.MATCH_RESULT:
                    // Match letters must carry both team infos and, for the results button, a
                    // MATCH_COMMON_INFO entry in ContentParams; the dictionary indexer throws when
                    // a key is absent.
                    var firstMatchInfo = (MatchTeamInfo)_selectedLetter.ContentParams[ELetterParamType.FIRST_MATCH_TEAM_INFO];
                    var secondMatchInfo = (MatchTeamInfo)_selectedLetter.ContentParams[ELetterParamType.SECOND_MATCH_TEAM_INFO];
                    var tournament = _selectedLetter.ContentType == ELetterContentType.PLAYOFF_MATCH;
                    _scrollBar.SetActive(false);
                    AddDividerElement(tournament ? cFirstDividerPlayoffText : cFirstDividerText);
                    AddMatchElement(firstMatchInfo, secondMatchInfo);
                    AddDividerElement(cSecondDividerText);
                    AddTextElement(_selectedLetter.MessageText, cMatchCommentsFontSize);
                    AddButtonElement(cMatchButtonName, cMatchElementText, () => { InitButtonAction(_selectedLetter.ContentType); });
                    break;
                case ELetterContentType.AUCTION_LOT_PURCHASED:
                    _scrollBar.SetActive(false);
                    AddTextElement(_selectedLetter.MessageText);
                    AddButtonElement(cButtonName, cTeamElementText, () => { InitButtonAction(_selectedLetter.ContentType); });
                    break;
                case ELetterContentType.HOSPITAL_READY:
                case ELetterContentType.BECAME_HEALTHY:
                case ELetterContentType.INSURANCE_READY:
                    AddTextElement(_selectedLetter.MessageText);
                    AddButtonElement(cButtonName, cHospitalElementText, () => { InitButtonAction(_selectedLetter.ContentType); });
                    break;
                default:
                    AddTextElement(_selectedLetter.MessageText);
                    break;
            }

            // A normalized position of 1 puts the scroll view at the top, so every opened letter
            // starts at its beginning.
            _rect.verticalNormalizedPosition = 1;
        }

        /// <summary>
        /// Routes the button of an opened letter. Training and hospital letters switch state at
        /// once. Stadium letters run the building info chain starting in UpdateStadiumInfo. Match
        /// letters fetch statistics by MatchId first. Auction letters refresh the user's players
        /// before opening the team state. HOSPITAL_READY and INSURANCE_READY both open the hospital
        /// with Insurance healing; only BECAME_HEALTHY uses Normal.
        /// </summary>
        private void InitButtonAction(ELetterContentType letterContentType)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            switch (letterContentType)
            {
                case ELetterContentType.READY_TO_TRAIN:
                    _parentSubState.RootState.SwitchToState<TrainingRootState>();
                    break;
                case ELetterContentType.STADIUM_REVENUE:
                case ELetterContentType.STADIUM_EXPANDED:
                case ELetterContentType.TICKET_SELLING:
                    UpdateStadiumInfo();
                    break;
                case ELetterContentType.PLAYOFF_MATCH:
                case ELetterContentType.MATCH_RESULT:
                    _parentSubState.SplashScreen.ShowSceneSplashScreen();
                    var matchCommonInfo = (MatchCommonInfo)_selectedLetter.ContentParams[ELetterParamType.MATCH_COMMON_INFO];
                    _parentSubState.UserGameDataController.Statistics.GetMatchStatistics(matchCommonInfo.MatchId, OnMatchStatisticUpdated, _parentSubState.OnRequestFailed);
                    break;
                case ELetterContentType.AUCTION_LOT_PURCHASED:
                    // When the cast yields null (a value of another type, or null), the button
                    // does nothing and no splash screen is shown.
                    var auctionInfo = (AuctionLotHistoryInfo)_selectedLetter.ContentParams[ELetterParamType.TRANSFER_PLAYER_ID];
                    if (auctionInfo != null)
                    {
                        _parentSubState.SplashScreen.ShowSceneSplashScreen();
                        _recievedPlayerId = auctionInfo.PlayerId;
                        _parentSubState.UserGameDataController.Team.UpdateUserPlayers(-1, false, OnTeamPlayersUpdated, _parentSubState.OnRequestFailed, true);
                    }

                    break;
                case ELetterContentType.HOSPITAL_READY:
                case ELetterContentType.INSURANCE_READY:
                    _parentSubState.RootState.SwitchToState<HospitalRootState>(EHealingType.Insurance);
                    break;
                case ELetterContentType.BECAME_HEALTHY:
                    _parentSubState.RootState.SwitchToState<HospitalRootState>(EHealingType.Normal);
                    break;
            }
        }

        /// <summary>
        /// Hides the splash screen shown in InitButtonAction. The statistics state gets
        /// MailRootState as its second argument.
        /// </summary>
        private void OnMatchStatisticUpdated(MatchStatisticsData matchStatisticsData)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _parentSubState.RootState.SwitchToState<GameStatisticsRootState>(matchStatisticsData, typeof(MailRootState));
        }
        
        /// <summary>
        /// The players array is not read; only the stored id is passed to the team state.
        /// </summary>
        private void OnTeamPlayersUpdated(PlayerInfo[] players)
        {
            _parentSubState.RootState.SwitchToState<TeamRootState>(true, _recievedPlayerId);
        }

        /// <summary>
        /// Runs after the open animation, when the content size is final. The bar is attached only
        /// if the content is taller than the viewport. Dragging the content itself is allowed only
        /// for match letters that need scrolling; otherwise the content is pinned at anchored
        /// position zero. Example: a 1200-high text letter in an 800-high view gets an interactable
        /// bar but no content drag.
        /// </summary>
        private void OnUiElementContentOpened()
        {
            var needScroll = _rect.GetComponent<RectTransform>().rect.height < _rect.content.rect.height;
            _rect.verticalScrollbar = needScroll ? _bar : null;
            _bar.interactable = needScroll;
            _bar.value = needScroll ? _bar.value : 0;
            var needUnblockContentDrag = _selectedLetter.ContentType == ELetterContentType.MATCH_RESULT || _selectedLetter.ContentType == ELetterContentType.PLAYOFF_MATCH;
            _rect.vertical = needUnblockContentDrag && needScroll;
            if (!_rect.vertical)
            {
                _rect.content.anchoredPosition = Vector2.zero;
            }
        }

        /// <summary>
        /// Refreshes the unread icons of only the first and last pooled components. firstLetter and
        /// lastLetter are content indices into _lettersData.
        /// </summary>
        public void OnProcessUiElementFade(int firstLetter, int lastLetter)
        {
            var firstLetterComponent = _letterUiComponents[0] as LetterUiComponent;
            var lastLetterComponent = _letterUiComponents[_letterUiComponents.Count - 1] as LetterUiComponent;
            if (firstLetterComponent != null)
            {
                firstLetterComponent.UnreadIconAlpha.alpha = _lettersData[firstLetter].IsRead ? 0 : 1;
            }

            if (lastLetterComponent != null)
            {
                lastLetterComponent.UnreadIconAlpha.alpha = _lettersData[lastLetter].IsRead ? 0 : 1;
            }
        }

        /// <summary>
        /// Binds the pooled button at index to the letter at contentIndex. An empty list shows the
        /// no-message window, hides the clear-all button and stops before any index is used.
        /// </summary>
        public void OnSetUiElementText(int index, int contentIndex)
        {
            if (_lettersData.Count == 0)
            {
                _parentSubState.ShowNoMessageWindow(true);
                _parentSubState.ShowClearAllMailButton(false, true);
                return;
            }

            _parentSubState.ShowNoMessageWindow(false);
            _parentSubState.ShowClearAllMailButton(true, true);
            _parentSubState.SoundController.PlayButtonClickSound();
            var letterButton = _letterUiComponents[index] as LetterUiComponent;
            if (letterButton != null)
            {
                var needExtraMargins = _lettersData[contentIndex].ContentType == ELetterContentType.MATCH_RESULT || _lettersData[contentIndex].ContentType == ELetterContentType.PLAYOFF_MATCH;
                var dateField = letterButton.Date;
                var themeField = letterButton.Theme;
                // CreatedAt is shifted by the local UTC offset for display. Example: 14:05 with a
                // +05:30 offset shows as 19:35, with the month name taken from
                // Constants.cMonthsList at Month - 1, so January uses entry 0.
                var utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
                var currentTime = _lettersData[contentIndex].CreatedAt+utcOffset;
                dateField.text = $"{currentTime.Day} {Constants.cMonthsList[currentTime.Month - 1]} {currentTime.Hour:00}:{currentTime.Minute:00}";
                themeField.text = _lettersData[contentIndex].MessageTitle;
                letterButton.UnreadIconAlpha.alpha = _lettersData[contentIndex].IsRead ? 0 : 1;
                // Icon source order: with no section image the icon is downloaded from the
                // letter's IconUrl. Otherwise the image's own sprite is used if set, else a
                // texture named ImageName is loaded asynchronously from "texture/mail".
                var mailImage = _parentSubState.GetMailSectionImage(_lettersData[contentIndex].ContentType);
                if (mailImage == null)
                {
                    _parentSubState.UserGameDataController.GetSprite(_lettersData[contentIndex].IconUrl, (s, sprite) => { letterButton.LetterImage.texture = sprite.texture; });
                }
                else
                {
                    if (mailImage.MailImage != null)
                    {
                        letterButton.LetterImage.texture = mailImage.MailImage.texture;
                    }
                    else
                    {
                        _parentSubState.ResourcesManager.GetAsset<Texture2D>("texture/mail", mailImage.ImageName,
                            tex => { letterButton.LetterImage.texture = tex; });
                    }
                }

                // Match letters use the match font, size 84 and y -14.27 for the theme. All others
                // use the regular font, size 94 and y -4. The font is assigned only when it
                // differs from the current one.
                _requiredFont = needExtraMargins ? _matchFont : _regularFont;
                letterButton.MatchImage.SetActive(false);
                var position = (Vector3)themeField.rectTransform.anchoredPosition;
                position.y = needExtraMargins ? cMatchThemePos : cRegularThemePos;
                themeField.rectTransform.anchoredPosition = position;
                themeField.fontSize = needExtraMargins ? cThemeMatchFontSize : cThemeRegularFontSize;
                if (themeField.font != _requiredFont)
                {
                    themeField.font = _requiredFont;
                }
            }

            // A next page is requested only when the last pooled button is bound to content index
            // 0 and no page request is in flight.
            if (contentIndex == 0 && index == _letterButtons.Length - 1 && !_isMailsLoading)
            {
                LoadNextMessages(OnMailMessagesUpdated);
            }
        }

        /// <summary>
        /// Uses the same scroll check as OnUiElementContentOpened, but measured before the open
        /// animation runs. The clear-all button stays hidden while a letter is open.
        /// </summary>
        public void OnOpenUiElementContent(int uiElementIndex)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _parentSubState.ShowClearAllMailButton(false, true);
            var needScroll = _rect.GetComponent<RectTransform>().rect.height < _rect.content.rect.height;
            _rect.verticalScrollbar = needScroll ? _bar : null;
            _bar.interactable = needScroll;
            _bar.value = needScroll ? _bar.value : 0;
        }

        /// <summary>
        /// Fades the unread icon out over 0.3 s. The server is told only once per letter, because
        /// IsRead is set locally right after, and later clicks and rebinds then see it as read.
        /// </summary>
        public void OnUiElementClicked(int index, int contentIndex)
        {
            var letterButton = _letterUiComponents[index] as LetterUiComponent;
            _parentSubState.SoundController.PlayButtonClickSound();
            if (letterButton != null)
            {
                _uiScrollingController.FadeUiElement(letterButton.UnreadIconAlpha, 0.3f, 0);
            }

            if (!_lettersData[contentIndex].IsRead)
            {
                _parentSubState.UserGameDataController.Mail.SetMessageRead(_lettersData[contentIndex].MessageId);
                _lettersData[contentIndex].IsRead = true;
            }
        }

        /// <summary>
        /// Rebinds _lettersData to the current filter, which may have changed while the letter was
        /// open. contentIndex is not read.
        /// </summary>
        public void OnCloseUiElementContent(int contentIndex)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            _lettersData = GetFilteredLetters();
            _parentSubState.ShowClearAllMailButton(true, true);
        }

        /// <summary>
        /// Removes the letter from the cached section list and asks the server to delete it, then
        /// tells the controller the new count. When the list becomes empty, the shadow is hidden
        /// and the next page is requested, which goes through SwitchLetterFilter in
        /// OnDeletedMailMessagesUpdated.
        /// </summary>
        public void OnDelete(int contentIndex)
        {
            _parentSubState.SoundController.PlayButtonClickSound();
            var message = GetFilteredLetters()[contentIndex];
            var currentCategory = _letterCategoryIndex[_currentFilterIndex];
            _parentSubState.UserGameDataController.Mail.MailSectionInfos[currentCategory].Messages.Remove(message);
            _parentSubState.UserGameDataController.Mail.DeleteMessage(message.MessageId);
            _lettersData = GetFilteredLetters();
            _uiScrollingController.ContentCount = _lettersData.Count;
            if (GetFilteredLetters().Count == 0)
            {
                ProcessShadow(false);
                LoadNextMessages(OnDeletedMailMessagesUpdated);
            }
        }

        /// <summary>
        /// Same mapping as _letterCategoryIndex, but any unmapped index gives COMMON instead of
        /// throwing.
        /// </summary>
        public ELetterCategory GetCurrentLetterCategory()
        {
            return GetLetterCategoryByIndex(_currentFilterIndex);
        }
        
        #endregion
        #region Monobehaviour Methods

        /// <summary>
        /// The input lock is on while the controller is in any state other than Idle or
        /// ElementOpening. Comparing against the stored flag means the fading panel is reordered
        /// only on a change, not every frame.
        /// </summary>
        protected void Update()
        {
            var isIdleAnimation = _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.Idle ||
                                  _uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.ElementOpening;
            if (_isIdleAnimation != isIdleAnimation)
            {
                _isIdleAnimation = isIdleAnimation;
                EnableInputLock(!_isIdleAnimation);
            }
        }

        #endregion
        #region Scene Handling

        public override void FinishScene(Action callback)
        {
            EndScene(callback);
        }

        /// <summary>
        /// Shows each category badge only when its mailbox counter is above zero.
        /// </summary>
        public void UpdateMarkCounters(ServerApiData.UpdateMarkCounters countersInfo)
        {
            _teamCounterImage.gameObject.SetActive(countersInfo.MarkCountersInfo.Mailbox.TeamCounter > 0);
            _stadiumCounterImage.gameObject.SetActive(countersInfo.MarkCountersInfo.Mailbox.StadiumCounter > 0);
            _financeCounterImage.gameObject.SetActive(countersInfo.MarkCountersInfo.Mailbox.FinanceCounter > 0);
        }

        /// <summary>
        /// Starts a chain behind the splash screen: stadium info, then training info, then hospital
        /// info, then finance data if it is not cached, and finally the stadium state. Any failed
        /// request stops the chain at OnRequestFailed.
        /// </summary>
        private void UpdateStadiumInfo()
        {
            _parentSubState.SplashScreen.ShowSceneSplashScreen();
            _parentSubState.UserGameDataController.Stadium.GetStadiumBuildingInfo(false, OnStadiumInfoUpdated, _parentSubState.OnRequestFailed);
        }

        private void OnStadiumInfoUpdated(ServerApiData.GetStadiumInfo getStadiumInfo)
        {
            _parentSubState.UserGameDataController.Stadium.GetTrainingBuildingInfo(false, OnTrainingInfoUpdated, _parentSubState.OnRequestFailed);
        }

        private void OnTrainingInfoUpdated(ServerApiData.GetTrainingInfo getTrainingInfo)
        {
            _parentSubState.UserGameDataController.Stadium.GetHospitalBuildingInfo(false, OnHospitalInfoUpdated, _parentSubState.OnRequestFailed);
        }

        /// <summary>
        /// Finance data is requested only when FinanceStadiumData is null. Otherwise the last step
        /// runs at once with null, since its argument is not read.
        /// </summary>
        private void OnHospitalInfoUpdated(ServerApiData.GetHospitalInfo getHospitalInfo)
        {
            if (_parentSubState.UserGameDataController.FinanceStadiumData == null)
            {
                _parentSubState.UserGameDataController.UserFinance.GetStadiumInfo(-1, OnFinanceDataUpdated, _parentSubState.OnRequestFailed);
            }
            else
            {
                OnFinanceDataUpdated(null);
            }
        }

        private void OnFinanceDataUpdated(ServerApiData.GetFinanceStadiumInfo getFinanceStadiumInfo)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _parentSubState.RootState.SwitchToState<StadiumRootState>();
        }
        #endregion
        #region Other

        /// <summary>
        /// Rebuilds the controller setup for contentCount letters. It reads _letterUiComponents,
        /// _startPosForLetters and _letterButtonHeight, so FillLetterData and the measurements in
        /// ResetScene must run before it. It is called again whenever the pool or the count
        /// changes.
        /// </summary>
        private void InitializeBehaviourData(int contentCount)
        {
            _textColors = new[] { Color.white, Color.black };
            _buttonColors = new[] { _darkColor, _lightColor };
            // Every controller callback maps to a method of this class, so element events come
            // back through these delegates.
            var eventProcessors = new EventProcessors
            {
                OnUiElementClicked = OnUiElementClicked,
                OnCloseUiElementContent = OnCloseUiElementContent,
                OnDelete = OnDelete,
                OnInitUiElementContent = OnInitUiElementContent,
                OnOpenUiElementContent = OnOpenUiElementContent,
                OnProcessUiElementFade = OnProcessUiElementFade,
                OnSetUiElementText = OnSetUiElementText,
                ProcessShadow = ProcessShadow,
                OnUiElementContentOpened = OnUiElementContentOpened
            };

            var initAnimationData = new InitAnimationData(cMoveTime, cMoveTime, cAnimationDelay, cLongAnimationTime, cUiOverlapModifier);
            var initColorData = new InitColorData(_buttonColors, _textColors);
            var initScrollingData = new InitScrollingData(
                _canvas,
                _canvasScaler,
                _parentSubState.UiAnimationControllerV2,
                _parentSubState.SoundController,
                ScaledScreenSize);
            var initUiElementData = new InitUiElementData(_letterUiComponents, _messagePanel, null, _startPosForLetters, _letterButtonHeight, contentCount);
            _uiScrollingController.InitUiScrollingController(
                initAnimationData,
                initUiElementData,
                initScrollingData,
                initColorData,
                eventProcessors,
                true,
                false,
                true,
                true,
                false,
                false,
                true);
            // Set after each initialization; the controller returns an element to its position
            // after the letter closes.
            _uiScrollingController.RevertPositionAfterClosing = true;
        }

        /// <summary>
        /// Wraps min(pool size, letters + 1) buttons. Example: 6 buttons and 3 letters give 4
        /// components; 0 letters give 1; 10 letters give 6. Each wrapped button is moved to first
        /// sibling, so the last one wrapped ends up first in the hierarchy.
        /// </summary>
        private void FillLetterData()
        {
            _letterUiComponents = new List<IUIScrollingElement>();
            var letterCount = GetFilteredLetters().Count >= _letterButtons.Length ? _letterButtons.Length : GetFilteredLetters().Count + 1;
            for (var i = 0; i < letterCount; i++)
            {
                var letterContainer = new LetterUiComponent(_letterButtons[i]);
                letterContainer.UiGameObject.transform.SetAsFirstSibling();
                _letterUiComponents.Add(letterContainer);
            }
        }

        /// <summary>
        /// Returns the cached list for the current filter, or null when that section has not been
        /// loaded yet; callers check for null before use.
        /// </summary>
        private List<LetterData> GetFilteredLetters()
        {
            var eLetterCategory = _letterCategoryIndex[_currentFilterIndex];
            return _parentSubState.UserGameDataController.Mail.MailSectionInfos[eLetterCategory].Messages;
        }

        /// <summary>
        /// Locks input and, if a letter is open, scales the message panel out and closes its
        /// content when that finishes. The controller is set to Idle straight away. With letters
        /// loaded, the buttons hide and ReassignUiElementsData rebuilds them. With no list, the
        /// lock panel is turned off directly and the no-message window is shown.
        /// </summary>
        private void SwitchLetterFilter()
        {
            EnableInputLock(true);
            if (_uiScrollingController.UiAnimationState == UiScrollingController.EUiAnimationState.ElementOpening)
            {
                _parentSubState.UiAnimationControllerBase.ScaleObject(_messagePanel, cAnimationTime, false, false, () =>
                {
                    OnCloseUiElementContent(_currentContentIndex);
                });
                _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
            }

            _lettersData = GetFilteredLetters();

            if (_lettersData != null)
            {
                _uiScrollingController.ShowUiElements(false, true, true, true, () => { StartCoroutine(ReassignUiElementsData()); });
                _parentSubState.ShowNoMessageWindow(false);
                _parentSubState.ShowClearAllMailButton(_lettersData.Count > 0, true);
            }
            else
            {
                _fadingPanel.SetActive(false);
                _uiScrollingController.ShowUiElements(false, true, true, false);
                _parentSubState.ShowNoMessageWindow(true);
                _parentSubState.ShowClearAllMailButton(false, true);
            }
        }

        /// <summary>
        /// Waits cAnimationTime for the hide animation, then restores button scales. It rebuilds
        /// the pool and controller for the current list, sets all groups to alpha 0 and shows them
        /// again. The input lock from SwitchLetterFilter is released only when that show completes.
        /// </summary>
        private IEnumerator ReassignUiElementsData()
        {
            yield return new WaitForSeconds(cAnimationTime);
            foreach (var uiElement in _letterButtons)
            {
                uiElement.ElementGo.transform.localScale = Vector3.one;
            }

            _lettersData = GetFilteredLetters();
            FillLetterData();
            InitializeBehaviourData(_lettersData.Count);
            _uiScrollingController.SetUiElementText(false,false);
            _uiScrollingController.FadeUiElementGroup(0f, 0, 0, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.ShowUiElements(true, true, false, true, () => { EnableInputLock(false); });
        }

        /// <summary>
        /// A font value of -1 keeps the prefab's font size; match comments pass 64.
        /// </summary>
        private void AddTextElement(string text, int font = -1)
        {
            var go = AddContentElement(_textElement);
            var newText = go.GetComponent<Text>();
            newText.text = text;
            if (font != -1)
            {
                newText.fontSize = font;
            }
        }

        /// <summary>
        /// The caption is written on the template before it is cloned, so the new divider takes
        /// this text.
        /// </summary>
        private void AddDividerElement(string text)
        {
            _dividerText.text = text;
            AddContentElement(_dividerElement);
        }

        /// <summary>To display match results</summary>
        /// <param name="firstTeam">first team info</param>
        /// <param name="secondTeam">second team info</param>
        private void AddMatchElement(MatchTeamInfo firstTeam, MatchTeamInfo secondTeam)
        {
            // The winner is the side with more runs; a tie counts as a win for the second team.
            // Example: 180 vs 175 colours the first team's runs green and the second's white.
            // Scores read wickets:runs.
            var firstTeamWin = firstTeam.Runs > secondTeam.Runs;
            // First team results
            _firstTeamName.text = firstTeam.TeamName;
            _firstTeamScore.text = $"{firstTeam.Wickets}:{firstTeam.Runs}";
            _firstTeamRuns.text = Convert.ToString(firstTeam.Runs);
            _firstTeamRuns.color = firstTeamWin ? Color.green : Color.white;
            _firstTeamGoblet.SetActive(false);
            // Logo alpha is set to 0 on the templates before cloning. The clone's logos fade to 1
            // only when their sprite arrives.
            var firstColor = _firstTeamLogo.color;
            firstColor.a = 0;
            _firstTeamLogo.color = firstColor;
            // Second team results
            var secondColor = _secondTeamLogo.color;
            secondColor.a = 0;
            _secondTeamLogo.color = secondColor;
            _secondTeamName.text = secondTeam.TeamName;
            _secondTeamScore.text = $"{secondTeam.Wickets}:{secondTeam.Runs}";
            _secondTeamRuns.text = Convert.ToString(secondTeam.Runs);
            _secondTeamRuns.color = !firstTeamWin ? Color.green : Color.white;
            _secondTeamGoblet.SetActive(false);
            var element = AddContentElement(_matchElement);
            // The logos are found by child name on the clone; if a name does not match, that logo
            // stays hidden and no sprite is requested.
            var firstLogo = element.transform.Find("Team 1 logo");
            var secondLogo = element.transform.Find("Team 2 logo");
            if (firstLogo != null)
            {
                var firstTeamImage = firstLogo.GetComponent<Image>();
                _parentSubState.UserGameDataController.GetSprite(firstTeam.TeamLogoUrl, (s, sprite) =>
                {
                    _parentSubState.UiAnimationControllerV2.FadeObject(firstTeamImage.gameObject, cAnimationTime, 1);
                    firstTeamImage.sprite = sprite;
                });
            }

            if (secondLogo != null)
            {
                var secondTeamImage = secondLogo.GetComponent<Image>();
                _parentSubState.UserGameDataController.GetSprite(secondTeam.TeamLogoUrl, (s, sprite) =>
                {
                    _parentSubState.UiAnimationControllerV2.FadeObject(secondTeamImage.gameObject, cAnimationTime, 1);
                    secondTeamImage.sprite = sprite;
                });
            }
        }

        /// <summary>
        /// Both labels are set on the template before cloning. Runtime listeners on the clone are
        /// cleared so only onClick runs, and a null onClick leaves the button without one.
        /// </summary>
        private void AddButtonElement(string buttonName, string elementText, Action onClick)
        {
            _preButtonText.text = elementText;
            _buttonNameText.text = buttonName;
            var button = AddContentElement(_buttonElement).GetComponentInChildren<Button>();
            button.onClick.RemoveAllListeners();
            if (onClick != null)
            {
                button.onClick.AddListener(() => onClick());
            }
        }

        /// <summary>
        /// SetParent keeps the world transform by default, so the local scale is reset to one after
        /// parenting under the content.
        /// </summary>
        private GameObject AddContentElement(GameObject element)
        {
            var newElement = Instantiate(element);
            newElement.transform.SetParent(_letterContent);
            newElement.transform.localScale = Vector3.one;
            return newElement;
        }

        /// <summary>
        /// The toggle events are swapped for empty ones while the group is reset to the all-letters
        /// toggle, so these isOn changes run no handlers. allowSwitchOff is on only long enough to
        /// turn the others off. The saved events are then put back.
        /// </summary>
        private void ResetScene()
        {
            var allLettersToggleEvent = _allLettersToggle.onValueChanged;
            var communityToggleEvent = _communityToggle.onValueChanged;
            var teamToggleEvent = _teamToggle.onValueChanged;
            _allLettersToggle.onValueChanged = new Toggle.ToggleEvent();
            _communityToggle.onValueChanged = new Toggle.ToggleEvent();
            _teamToggle.onValueChanged = new Toggle.ToggleEvent();
            _teamToggle.group.allowSwitchOff = true;
            _teamToggle.isOn = false;
            _communityToggle.isOn = false;
            _allLettersToggle.isOn = true;
            _teamToggle.group.allowSwitchOff = false;
            _allLettersToggle.onValueChanged = allLettersToggleEvent;
            _communityToggle.onValueChanged = communityToggleEvent;
            _teamToggle.onValueChanged = teamToggleEvent;
            _lettersData = _parentSubState.UserGameDataController.Mail.MailSectionInfos[ELetterCategory.COMMON].Messages;
            foreach (var letter in _letterButtons)
            {
                letter.ElementGo.transform.localScale = Vector3.one;
            }

            // Positions derive from sizes. Example: a news image height of 0.2 and button height
            // of 0.15 give a first slot at 1 - 0.194 = 0.806 and a DragLimit of 0.1455. The
            // buttons are then placed at offsets 0, -0.1455, -0.291 and so on.
            var newsImageOffset = 1f + _parentSubState.UiAnimationControllerBase.GetObjectSize(_newsImage).y;
            _letterButtonHeight = _parentSubState.UiAnimationControllerBase.GetObjectSize(_letterButtons[0].ElementGo).y;
            var rectTransformSizeDelta = _parentSubState.UiAnimationControllerBase.GetObjectSize(_newsImage).y;
            _startPosForLetters = 1f - rectTransformSizeDelta * cUiOverlapModifier;
            FillLetterData();
            _letterPosition = new float[_letterButtons.Length];
            for (var i = 0; i < _letterPosition.Length; i++)
            {
                _letterPosition[i] = _startPosForLetters - i * DragLimit;
            }

            InitializeBehaviourData(_lettersData.Count);
            // Image in scroll view
            var xPos = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_newsImage).x;
            _uiScrollingController.SetObjectPosition(_newsImage.transform, xPos, newsImageOffset);

            for (var i = 0; i < _letterButtons.Length; i++)
            {
                var pos = _letterPosition[i] - _startPosForLetters;
                _uiScrollingController.SetObjectPosition(_letterButtons[i].ElementGo.transform, cHorizontalCenter, pos);
            }

            // All groups start at alpha 0 and are bound to their letters here; StartScene then
            // animates them in.
            _uiScrollingController.FadeUiElementGroup(0, 0, 0, null, _uiScrollingController.GetUiElementsCanvasGroups(true, true, false));
            _uiScrollingController.SetUiElementText(false, false);
        }

        /// <summary>
        /// SceneStarting keeps Update's input lock on until StartSceneActions sets Idle. The fourth
        /// argument is whether the current list exists. The mail root tab toggles are enabled only
        /// after the show completes.
        /// </summary>
        private void StartScene()
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.SceneStarting;
            ShowSceneObjects(true);
            _uiScrollingController.ShowUiElements(true, true, false, _lettersData != null, StartSceneActions);
        }

        private void StartSceneActions()
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.Idle;
            _parentSubState.RootState.GetRootLevelBehaviour<MailRootBehaviour>().EnableToggleTab();
        }

        /// <summary>
        /// Showing moves the news image to its x at y 1. Hiding moves it off screen upwards and
        /// runs callback after.
        /// </summary>
        private void ShowSceneObjects(bool show, Action callback = null)
        {
            if (show)
            {
                var xPos = _parentSubState.UiAnimationControllerBase.GetObjectPosition(_newsImage).x;
                _parentSubState.UiAnimationControllerBase.MoveObject(_newsImage, cAnimationTime, xPos, 1f);
            }
            else
            {
                _parentSubState.UiAnimationControllerBase.MoveObjectOutOfScreen(_newsImage, cAnimationTime, UiAnimationController.EMoveDirection.Up, callback);
            }
        }
        
        /// <summary>
        /// When the controller has content, callback follows the button hide and the news image
        /// leaves on its own. With no content, callback follows the news image move. The clear
        /// event subscription from OnSceneEnabled is removed either way.
        /// </summary>
        private void EndScene(Action callback = null)
        {
            _uiScrollingController.UiAnimationState = UiScrollingController.EUiAnimationState.SceneStarting;
            ShowObject(false, _messagePanel);
            if (_uiScrollingController.ContentCount != 0)
            {
                _uiScrollingController.ShowUiElements(false, true, true, true, callback);
                ShowSceneObjects(false);
            }
            else
            {
                ShowSceneObjects(false, callback);
            }

            _parentSubState.MailRootState.OnMailMessagesClearEvent -= OnMailMessagesClear;
        }

        /// <summary>
        /// Scales and fades obj together, to 1 when showing and 0 when hiding.
        /// </summary>
        private void ShowObject(bool show, GameObject obj)
        {
            var val = show ? 1 : 0;
            _parentSubState.UiAnimationControllerBase.ScaleObjectGroup(cAnimationTime, 0f, show, obj);
            _parentSubState.UiAnimationControllerBase.FadeObjectGroup(cAnimationTime, 0f, val, obj);
        }

        /// <summary>
        /// As the last sibling, the active fading panel draws over the letters and catches input.
        /// Disabled, it is moved back to first sibling.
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
        /// Used both as the load callback and directly with null; the argument is not read.
        /// </summary>
        private void OnTeamMessagesLoaded(ServerApiData.GetMailMessages getMailMessages)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            ResetScene();
            StartScene();
        }

        /// <summary>
        /// Requests page 1 with 10 letters for the current category. OnMailMessagesLoaded then
        /// switches the view.
        /// </summary>
        private void LoadMessages()
        {
            var eLetterCategories = new[] {GetCurrentLetterCategory()};
            _parentSubState.SplashScreen.ShowSceneSplashScreen();
            _parentSubState.UserGameDataController.Mail.GetMailMessages(eLetterCategories,1, 10,
                true, OnMailMessagesLoaded, _parentSubState.OnRequestFailed);
        }

        private ELetterCategory GetLetterCategoryByIndex(int index)
        {
            var letterCategory = ELetterCategory.COMMON;
            switch (index)
            {
                case (int)EFilterType.Finance:
                    letterCategory = ELetterCategory.FINANCE;
                    break;
                case (int)EFilterType.Stadium:
                    letterCategory = ELetterCategory.STADIUM;
                    break;
            }

            return letterCategory;
        }

        /// <summary>
        /// Hides the splash screen shown in LoadMessages before switching to the newly loaded list.
        /// </summary>
        private void OnMailMessagesLoaded(ServerApiData.GetMailMessages getMailMessages)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            SwitchLetterFilter();
        }

        /// <summary>
        /// Clears the loading flag before SwitchLetterFilter, so binding the rebuilt buttons can
        /// request further pages.
        /// </summary>
        private void OnDeletedMailMessagesUpdated(ServerApiData.GetMailMessages getMailMessages)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _isMailsLoading = false;
            SwitchLetterFilter();
        }

        /// <summary>
        /// Unlike the two handlers above, this one does not call SwitchLetterFilter. The pool and
        /// controller are rebuilt in place with no hide and show animation.
        /// </summary>
        private void OnMailMessagesUpdated(ServerApiData.GetMailMessages getMailMessages)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _isMailsLoading = false;
            // The mail cache has appended the new page to the section list already. The pooled
            // buttons and controller are then rebuilt for the larger count.
            _lettersData = GetFilteredLetters();
            _uiScrollingController.ContentCount = _lettersData.Count;
            FillLetterData();
            InitializeBehaviourData(_lettersData.Count);
            _uiScrollingController.SetUiElementText(false, false);
            _loadedMailsCount = _uiScrollingController.ContentCount;
        }

        /// <summary>
        /// The counter advances before the bounds check. Example: page 1 with PageCount 3 requests
        /// page 2. With PageCount 1 the counter becomes 2, no request is made and no splash is
        /// shown. Each page holds 10 letters.
        /// </summary>
        private void LoadNextMessages(Action<GetMailMessages> onMessagesUpdated)
        {
            var currentCategory = _letterCategoryIndex[_currentFilterIndex];
            _currentMailPage[currentCategory]++;
            var nextPage = _currentMailPage[currentCategory];
            if (nextPage <= _parentSubState.UserGameDataController.Mail.MailSectionInfos[currentCategory].MailsMetaInfo.PageCount)
            {
                _parentSubState.SplashScreen.ShowSceneSplashScreen();
                _isMailsLoading = true;
                var eLetterCategories = new[] { currentCategory };
                _parentSubState.UserGameDataController.Mail.GetMailMessages(eLetterCategories, nextPage, 10,
                    true, onMessagesUpdated, OnMailMessagesUpdateError);
            }
        }

        /// <summary>
        /// Clears the loading flag so a later binding of the last button can try again; the page
        /// counter keeps its advanced value.
        /// </summary>
        private void OnMailMessagesUpdateError(RequestErrorData requestErrorData)
        {
            _parentSubState.SplashScreen.HideSceneSplashScreen();
            _isMailsLoading = false;
        }

        /// <summary>
        /// Called only when the dictionary is empty; Add throws on a duplicate key, so a second
        /// call would fail.
        /// </summary>
        private void SetupMailPageIndexes()
        {
            _currentMailPage.Add(ELetterCategory.COMMON, 1);
            _currentMailPage.Add(ELetterCategory.FINANCE, 1);
            _currentMailPage.Add(ELetterCategory.STADIUM, 1);
        }

        /// <summary>
        /// On success it reruns SwitchLetterFilter for the current filter, whichever category was
        /// cleared; a non-null error leaves the view unchanged.
        /// </summary>
        private void OnMailMessagesClear(ELetterCategory eLetterCategory, RequestErrorData requestErrorData)
        {
            if (requestErrorData == null)
            {
                Debug.Log("Messages cleared : "+eLetterCategory);
                SwitchLetterFilter();    
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Spacing between consecutive button slots. Example: a height of 0.15 gives 0.15 * 0.97 =
        /// 0.1455.
        /// </summary>
        private float DragLimit { get { return _letterButtonHeight * cUiOverlapModifier; } }

        #endregion
    }
}
