/*
 * Keeps the signed-in user's game state and is the hub that the section controllers send their
 * server requests through. Initialize(serverApi, ...) creates the sections and stores the API, the
 * serializer and the maintenance callback. The parameterless Initialize builds the on-disk image
 * cache that every sprite lookup reads. Requests run as coroutines that append the session token
 * and then call back or route errors, with status 503 switching to maintenance. Images pass
 * through three tiers: in-memory sprite and texture maps, PNG files in the cache folder, and
 * server downloads. UpdateAllData runs nine refresh operations in parallel, retries failures and
 * reports progress.
 */
namespace CricketManager.Game {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using PrineFen.Foundation;
    using PrineFen.Foundation.DataStorage;
    using PrineFen.Foundation.Unity;
    using SimpleJSON;
    using UnityEngine;
    using UnityEngine.UI;
    using Debug = UnityEngine.Debug;
    using IFileSystem = PrineFen.Foundation.IFileSystem;

    public class UserGameDataController : UnityServiceManager, IUserGameData, IGameDataControllerBase {
        /// <summary>
        /// Pixels per world unit for created sprites: a 200 by 100 texture becomes a 2 by 1 unit
        /// sprite.
        /// </summary>
        private const float cPixelsPerUnit = 100;
        private const string cHttpPrefix = "http://";
        private const string cUrlFormat = "{0}{1}/{2}";
        private const string cResolveError = "Can't resolve dependency for the IFileSystem interface";
        private const string cCacheFolderName = "Images";
        private const string cCachedFileExceptionFormat = "Loading file \"{0}\" failed";
        private const string cDefaultSpritePath = "Textures/DefaultSprite";
        /// <summary>
        /// Maps a data type to its DataControllerPoolItem&lt;T&gt;, stored as object and cast back
        /// on access. There is one pool item per type, holding values per string key.
        /// </summary>
        private readonly IDictionary<Type, object> _userDataPool = new Dictionary<Type, object>();
        /// <summary>
        /// Sprites keyed by the URL they were requested with; _textureStorage below holds the
        /// textures loaded from disk under the same keys.
        /// </summary>
        private readonly Dictionary<string, Sprite> _spriteStorage = new Dictionary<string, Sprite>();
        private readonly Dictionary<string, Texture2D> _textureStorage = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Names of refresh operations that succeeded. It is kept across UpdateAllData runs, so
        /// later runs skip those operations until ResetUpdatedRequest clears it.
        /// </summary>
        private readonly Dictionary<string, IUserDataOperation> _successRequests = new Dictionary<string, IUserDataOperation>();
        /// <summary>
        /// Ten minutes: cached Friends younger than this are returned without a request.
        /// </summary>
        private readonly TimeSpan _friendsUpdateRate = new TimeSpan(0, 10, 0);
        /// <summary>
        /// Operations queued by the current refresh run; it is replaced at the start of each run.
        /// </summary>
        private Dictionary<string, IUserDataOperation> _requestForUpdate = new Dictionary<string, IUserDataOperation>();
        private readonly ProgressBarInfo _currentProgressInfo = new ProgressBarInfo();
        private LocalFileCache _cache;
        private Action<ProgressBarInfo> _progressTracker;
        private Action _onProgressFinished;
        private Action _enableMaintenance;
        private IServerApi _serverApi;
        private IServerRequestSerializer _requestSerializer;
        private IAppTools _appTools;
        private IEnumerator _updateAllDataEnumerator;
        /// <summary>
        /// Count of operations that succeeded in the current run; the refresh loop ends when it
        /// equals the queued count.
        /// </summary>
        private int _updatedRequestCount = 0;
        private TrainingSlotItem[] _trainingSlots;
        private ThrowBallResult _throwBallResult;

        protected internal IDatabase DatabaseController { get; private set; }

        #region DataControllers

        public IMailData Mail { get; private set; }
        public ITournamentsData Tournament { get; private set; }
        public ITeamData Team { get; private set; }
        public IStatisticsData Statistics { get; private set; }
        public IStadiumData Stadium { get; private set; }
        public IShopData Shop { get; private set; }
        public IGameSetupData Game { get; private set; }
        public IUserFinanceData UserFinance { get; private set; }
        public IMatchData Match { get; private set; }
        public IDefaultSettingsData DefaultSettings { get; private set; }
        public IAuthenticationData Authentication { get; private set; }
        public IUserData User { get; private set; }
        public ITransfersData Transfers { get; private set; }
        public IHospitalData Hospital { get; private set; }
        public ITrainingData Training { get; private set; }
        public UnityMonoBehaviour Behaviour { get { return this; } }

        #endregion

        #region Common
        
        /// <summary>
        /// Reads through Match, which exists only after Initialize(serverApi, ...) has run.
        /// </summary>
        public OverData CurrentOverData { get { return Match.CurrentMatchData.CurrentOverData; } }

        #endregion

        #region UserData

        #region Shop Items

        public ShopCurrencyItem[] SoftCurrencyItems { get; set; }
        public ShopCurrencyItem[] HardCurrencyItems { get; set; }
        public ShopBoosterItem[] BoosterItems { get; set; }

        #endregion

        public TeamPlayerOrderInfo TeamPlayersOrder { get; set; }

        public UserInfo UserInfo { get; set; }
        public UserInfo RivalUserInfo { get; set; }
        public UserBalance UserBalance { get; set; }
        public ContractInfo[] AvailableContracts { get; set; }
        public UserFinances UserFinances { get; set; }

        public PlayerInfo[] TransferPlayers { get; set; }
        public PlayerInfo[] UserPlayers { get; set; }
        public PlayerInfo[] RivalTeamUserPlayers { get; set; }
        public PlayerInfo[] TransferBatting { get; set; }
        public PlayerInfo[] TransferKeeping { get; set; }
        public PlayerInfo[] TransferFielding { get; set; }
        public PlayerInfo[] TransferBowling { get; set; }

        //-----------------------------------------------

        public List<Letter> Letters { get; set; }
        public List<Letter> CommunityLetters { get; set; }
        public List<Letter> TeamLetters { get; set; }
        public List<Letter> TipsLetters { get; set; }
        public List<Letter> NewsLetters { get; set; }

        //-----------------------------------------------

        public GetCoinToss CoinTossInfo { get; set; }

        public ThrowBallResult ThrowBallResult {
            get { return _throwBallResult; }
            // Every assignment logs a warning, including assigning the same value again.
            set {
                _throwBallResult = value;
                Debug.LogWarning("CHANGE THROW BALL RESULT");
            }
        }

        //-----------------------------------------------
        public PlayerTacticsData[] BattingTactics { get; set; }
        public PlayerTacticsData[] BowlingTactics { get; set; }
        public PlayerTacticsData[] KeepingTactics { get; set; }
        public PlayerTacticsData[] FieldingTactics { get; set; }
        public PlayerTacticsData[] AllTactics { get; set; }
        public SelectedFielderStrategyInfo SelectedFielderStrategy { get; set; }
        public FieldingStrategyInfo[] FieldingStrategies { get; set; }

        //-----------------------------------------------
        public PlayerHealingInfo[] InjuredPlayers { get; set; }
        public PlayerHealingQueueInfo[] HealingQueue { get; set; }

        //-----------------------------------------------
        public bool WonCoinToss { get; set; }
        public bool BattingChosen { get; set; }

        //===============================================
        #region CareerModel

        public List<CareerScheduleItem> CareerScheduleGroup { get; set; }
        public List<CareerScheduleItem> CareerSchedulePlayOff { get; set; }
        public List<CareerScheduleItem> CareerSchedulePlayers { get; set; }
        public List<CareerGroupItem> CareerGroups { get; set; }
        public TournamentNetInfo[] CareerPlayOffLosers { get; set; }
        public TournamentNetInfo[] CareerPlayOffLeaders { get; set; }

        public CurrentTournamentInfo CurrentTournamentInfo { get; set; }

        public List<CareerFriendlyItem> CareerFriendlyPlayers { get; set; }
        public List<CareerFriendlyItem> CareerFriendlyFriends { get; set; }

        #endregion

        //===============================================
        #region FriendModel CoinSideChoose

        public Teams GetTeams { get; set; }
        public TeamInfo CoinSideChooserInfo { get; set; }

        #region MatchMomentModel
        public List<MatchMoment> MatchMoments { get; set; }

        #endregion

        public LeagueInfo[] Leagues { get; set; }
        public TournamentCountryInfo[] TournamentCountries { get; set; }
        public TournamentStatistics TournamentStatistics { get; set; }
        public ScheduledMatchesInfo ScheduledMatchesInfo { get; set; }

        #endregion

        #region UserMustBeLogged
        public string Token { get; set; }
        public UserDetails[] Friends { get; set; }
        public Dictionary<int, UserInfo> FriendsInfo { get; set; }

        //===============================================
        #region ProfileModel

        public ProfileUserData ProfileUser { get; set; }
        public ProfileUserData ProfileRivalUser { get; set; }
        public ProfileAchievementItem[] ProfileAchievements { get; set; }
        public ProfileAchievementItem[] RivalUserProfileAchievements { get; set; }
        public ProfileTrophyData[] ProfileTrophies { get; set; }
        public ProfileTrophyData[] RivalUserProfileTrophies { get; set; }
        #endregion

        //===============================================
        #region Mail
        public List<MailContactsItem> MailContactLetters { get; set; }

        #endregion
        //====================================================
        #region Finance
        public FinanceStadiumData FinanceStadiumData { get; set; }
        public FinanceContractItem[] FinanceContracts { get; set; }
        public FinanceReportData FinanceDailyReport { get; set; }
        public FinanceReportData FinanceSeasonReport { get; set; }
        public FinancePlayers FinancePlayers { get; set; }
        public PlayerInfo FinancePlayerInfo { get; set; }
        #endregion

        #region MyTeam
        public LogoConstructorInfo LogoConstructorInfo { get; set; }
        public UserAvatarInfo[] StockAvatar { get; set; }
        public UserAvatarInfo[] BoughtAvatar { get; set; }
        public UserFrameInfo[] AvailableFrames { get; set; }
        public AvatarConstructorInfo AvatarConstructorInfo { get; set; }
        #endregion
        #region Facebook Social

        public string FacebookAccessToken { get; set; }

        #endregion

        #region Authentification

        public DailyBonusInfo DailyBonusInfo { get; set; }

        #endregion

        #region Buildings

        public StadiumInfo MainStadiumInfo { get; set; }
        public BuildingInfo StadiumInfo { get; set; }
        public BuildingInfo HospitalInfo { get; set; }
        public BuildingInfo TrainingInfo { get; set; }

        #endregion

        #region Transfers

        public MarketPlayerForms PlayerForms { get; set; }

        #endregion

        #region Training

        public TrainingSlotItem[] TrainingSlots { get; set; }

        #endregion

        #region Skills

        public PlayerSkill[] AvailableSkills { get; set; }

        #endregion

        #endregion

        public MaintenanceData Maintenance { get; set; }

        public bool MaintenanceEnabled { get; set; }

        #endregion

        #region Local functions

        /// <summary>
        /// Progress is reported only when both callbacks from StartTrackProgress are set;
        /// ResetProgressBar clears them after the finish callback.
        /// </summary>
        private bool ProgressIsTracking { get { return _onProgressFinished != null && _progressTracker != null; } }

        /// <summary>
        /// Registers the progress callbacks for the next refresh. They are cleared once the finish
        /// callback runs, so each run needs a new call.
        /// </summary>
        public void StartTrackProgress(Action<ProgressBarInfo> onFill, Action onFinish) {
            _progressTracker = onFill;
            _onProgressFinished = onFinish;
        }

        public void SendFriendIds(string[] ids, Action<ServerApiData.SendFriendIds> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null) {
            // Copies the ids into a JSON array by index and sends it as the ids argument, with the
            // token appended by SendRequest.
            JSONNode array = new JSONArray();
            for(int i = 0; i < ids.Length; i++){
                array[i] = ids[i];
            }
            var args = new IServerApiArgument[] {
                new ServerApiArgument("ids", array)
            };
            SendRequest<ServerApiData.SendFriendIds>(true, onDataUpdated, onRequestFailed, args);
        }


        public void UpdateFriendsList(Action<ServerApiData.GetFriendsList> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null) {
            // Age of the friends row's stored timestamp. With no row, the age is measured from
            // DateTime.MinValue, which is far beyond ten minutes and forces a request.
            var time = DateTimeDifference(typeof (ServerApiData.GetFriendsList), "friends");
            // Answers from memory only when Friends is already loaded and the stored timestamp is
            // under ten minutes old.
            if(Friends != null && time < _friendsUpdateRate) {
                var list = new ServerApiData.GetFriendsList {Friends = Friends};
                ProcessCallback(onDataUpdated, list);
            } else {
                Action<ServerApiData.GetFriendsList> updateFriendsData = (list) => {
                    Friends = list.Friends;
                    // Logo downloads start here but finish on their own schedule, so onDataUpdated
                    // can run before the sprites are assigned.
                    foreach(var friend in Friends) {
                        // A separate local per iteration gives each sprite callback its own friend
                        // to update.
                        var currentFriend = friend;
                        GetSprite(currentFriend.UserInfo.TeamInfo.LogoUrl, (url, sprite) => {
                            currentFriend.UserInfo.TeamInfo.TeamLogoSprite = sprite;
                        });
                        GetSprite(currentFriend.UserInfo.ProfileUserInfo.LogoUrl, (url, sprite) => {
                            currentFriend.UserInfo.ProfileUserInfo.LogoSprite = sprite;
                        });
                    }
                    ProcessCallback(onDataUpdated, list);
                };
                SendRequest(true, updateFriendsData, onRequestFailed);
            }
        }

        public void Initialize(IServerApi serverApi, IDatabase database, IAppTools appTools, Action enableMaintenance) {
            _serverApi = serverApi;
            // Each section gets this controller and the API. They must exist before
            // LoadDataFromDatabase, UpdateAllData or CurrentOverData are used.
            Tournament = new TournamentsData(this, serverApi);
            Team = new TeamData(this, serverApi);
            Statistics = new StatisticsData(this, serverApi);
            Stadium = new StadiumData(this, serverApi);
            Shop = new ShopData(this, serverApi);
            Game = new GameSetupData(this, serverApi);
            UserFinance = new UserFinance(this, serverApi);
            Match = new MatchData(this, serverApi);
            DefaultSettings = new DefaultSettingsData(this, serverApi);
            Authentication = new AuthenticationData(this, serverApi);
            User = new UserData(this, serverApi);
            Transfers = new TransfersData(this, serverApi);
            Hospital = new HospitalData(this, serverApi);
            Training = new TrainingData(this, serverApi);
            Mail = new MailData(this, serverApi);
            DatabaseController = database;
            _requestSerializer = ServerApiRoot.CreateJsonRequestSerializer();
            _appTools = appTools;
            // Called when a request fails with status 503, in place of the caller's failure
            // callback.
            _enableMaintenance = enableMaintenance;
        }

        public void UpdateAllData(Action onDataUpdated = null) {
            // The enumerator is kept so StopUpdateAllData can stop this run; operation coroutines
            // it has already started keep running on their own.
            _updateAllDataEnumerator = ProcessUpdateUserGameData(onDataUpdated);
            StartCoroutine(_updateAllDataEnumerator);
        }

        public void StopUpdateAllData() {
            if (_updateAllDataEnumerator != null) {
                StopCoroutine(_updateAllDataEnumerator);
            }
        }

        public void GetSprites(string[] url, Action onSpriteDownloaded = null, bool overwrite = false) {
            // Adapts the dictionary overload, discarding the sprites and only signalling
            // completion.
            GetSprites(url, sprites => Helper.Callback.Invoke(onSpriteDownloaded), overwrite);
        }

        public void GetSprites(string[] url, Action<Dictionary<string, Sprite>> onSpriteDownloaded = null, bool overwrite = false) {
            var spriteDictionary = new Dictionary<string, Sprite>();
            // An empty list calls back at once with an empty dictionary, without starting a
            // coroutine.
            if(url.Length == 0) {
                if (onSpriteDownloaded != null) {
                    onSpriteDownloaded(spriteDictionary);
                }
                return;
            }
            StartCoroutine(ProccessDownloadingSprites(url, onSpriteDownloaded, overwrite));
        }

        /// <summary>
        /// Looks in memory, then in the disk cache, then on the server, and overwrite skips both
        /// caches. If the download fails, the default sprite from Resources is delivered first and
        /// onDownloadFailed is called after it. A 503 failure goes to maintenance instead, and
        /// neither callback runs.
        /// </summary>
        public void GetSprite(string url, Action<string, Sprite> onSpriteDownloaded, Action<RequestErrorData> onDownloadFailed = null, bool overwrite = false) {
            var checkedUrl = GetFixedUrl(url);
            if (!string.IsNullOrEmpty(checkedUrl) && _spriteStorage.ContainsKey(checkedUrl) && !overwrite) {
                ProcessDownloadedSprite(onSpriteDownloaded, checkedUrl, _spriteStorage[checkedUrl]);
            } else {
                // Even with overwrite set, this load still runs and may add the texture to
                // _textureStorage; its result is simply not used.
                var downloadedTexture = LoadFromLocalCache(checkedUrl);
                if (downloadedTexture != null && !overwrite) {
                    var sprite = AddTextureToSpriteCache(downloadedTexture, checkedUrl);
                    ProcessDownloadedSprite(onSpriteDownloaded, checkedUrl, sprite);
                } else {
                    DownloadSprite(
                        checkedUrl,
                        (spriteUrl, sprite) => {
                            // The downloaded texture is written to disk as PNG. The sprite itself
                            // is not added to _spriteStorage, so the next call rebuilds it from
                            // the file.
                            SaveToLocalCache(checkedUrl, sprite.texture);
                            ProcessDownloadedSprite(onSpriteDownloaded, checkedUrl, sprite);
                        },
                        data => {
                            Debug.LogWarning("Wrong url: " + url);
                            var spriteTemp = Resources.Load<Sprite>(cDefaultSpritePath);
                            ProcessDownloadedSprite(onSpriteDownloaded, checkedUrl, spriteTemp);
                            if (onDownloadFailed != null)
                                onDownloadFailed(data);
                        });
                }
            }
        }

        public void ProcessCallback(Action callback) {
            if (callback != null)
                callback();
        }

        public void ProcessCallback<T>(Action<T> callback, object callbackValue) {
            // The value is cast to T, so a value of another type throws InvalidCastException
            // whenever a callback is given.
            if (callback != null)
                callback((T) callbackValue);
        }

        public void ProcessRequestError(IServerRequest request, Action<RequestErrorData> onRequestFailed) {
            // Basic error data carries only the message; requests that also implement
            // IServerRequestErrorHandler add the description, type and code.
            var errorData = new RequestErrorData(request.ErrorMessage);
            var requestHandler = request as IServerRequestErrorHandler;
            if (requestHandler != null) {
                errorData = new RequestErrorData(request.ErrorMessage, requestHandler.ErrorDescription,
                    requestHandler.ErrorType, request.ErrorCode);
            }

            // 503 = "Service Unavailable"
            if (request.ErrorCode == 503) {
                // For status 503 the maintenance callback replaces onRequestFailed, which is then
                // not called.
                Helper.Callback.Invoke(_enableMaintenance);
            }
            else Helper.Callback.Invoke(onRequestFailed, errorData);
        }

        public void SendRequest<T>(bool addToken, Action<T> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null, params IServerApiArgument[] args) where T : class, IServerApiResponse, new() {
            // Returns at once, and the callbacks run later from the coroutine. Unity runs the
            // coroutine up to its first yield right away, so the token is read during this call.
            StartCoroutine(ProcessRequest(addToken, onDataUpdated, onRequestFailed, args));
        }

        public void SendRequest( bool addToken, Type dataType, Action<object> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null,
            params IServerApiArgument[] args) {
            StartCoroutine(ProcessRequest(addToken, dataType, onDataUpdated, onRequestFailed, args));
        }

        public IEnumerator ProcessRequest<T>(bool addToken, Action<T> onDataUpdated, Action<RequestErrorData> onRequestFailed, params IServerApiArgument[] args) where T : class, IServerApiResponse, new() {
            if(addToken) {
                // Copies the arguments into an array one element longer and puts the token last:
                // two arguments become three, with the token at index 2. The caller's array is not
                // modified.
                var tempArgs = args;
                args = new IServerApiArgument[tempArgs.Length + 1];
                for(int i = 0; i < tempArgs.Length; i++) {
                    args[i] = tempArgs[i];
                }
                args[args.Length - 1] = new ServerApiArgument("token", Token);
            }

            var request = _serverApi.ProcessRequest(typeof(T), args);
            yield return request.Execute();
            // On success the raw data is cast with as, so a response of another type reaches
            // onDataUpdated as null.
            if(request.IsCompetedSuccessfully) {
                if(onDataUpdated != null) {
                    onDataUpdated(request.RawData as T);
                }
            } else {
                // An application error with no failure handler is shown to the user in a message
                // box before the usual error routing.
                if(request.ErrorType == EServerErrorType.Application && onRequestFailed == null) {
                    _appTools.MessageBox(request.ErrorDescription);
                }
                ProcessRequestError(request, onRequestFailed);
            }
        }
        /// <summary>
        /// Untyped twin of ProcessRequest&lt;T&gt;: the request type comes from dataType, and
        /// RawData is passed on without a cast.
        /// </summary>
        public IEnumerator ProcessRequest(bool addToken, Type dataType, Action<object> onDataUpdated, Action<RequestErrorData> onRequestFailed, params IServerApiArgument[] args) {
            if (addToken) {
                IServerApiArgument[] tempArgs = args;
                args = new IServerApiArgument[tempArgs.Length + 1];
                for (int i = 0; i < tempArgs.Length; i++) {
                    args[i] = tempArgs[i];
                }
                args[args.Length - 1] = new ServerApiArgument("token", Token);
            }

            IServerDataRequest request = _serverApi.ProcessRequest(dataType, args);
            yield return request.Execute();
            if (request.IsCompetedSuccessfully) {
                if (onDataUpdated != null) {
                    onDataUpdated(request.RawData);
                }
            } else {
                if (request.ErrorType == EServerErrorType.Application && onRequestFailed == null) {
                    _appTools.MessageBox(request.ErrorDescription);
                }
                ProcessRequestError(request, onRequestFailed);
            }
        }

        public PlayerSkill[] GetPlayerSkills(PlayerSkill[] playerSkills, int[] skillId) {
            // The passed array is reused when its length matches; otherwise a new one is made, so
            // callers must use the return value. Example: a null array and ids {4, 7} give a new
            // two-element array.
            if (playerSkills == null || playerSkills.Length != skillId.Length) {
                playerSkills = null;
                playerSkills = new PlayerSkill[skillId.Length];
            }

            for (int i = 0; i < playerSkills.Length; i++) {
                // Ids not found in AvailableSkills leave null in that slot.
                playerSkills[i] = GetSkillByIndex(skillId[i]);
            }

            return playerSkills;
        }
        
        #region UserData

        internal void AddUserData<T>(T data) where T : new() {
            AddUserData(data, string.Empty);
        }
        
        /// <summary>
        /// Stores data under key for type T, replacing any existing value; the first value for a
        /// type creates its pool item.
        /// </summary>
        internal void AddUserData<T>(T data, string key) where T : new() {
            var dataType = typeof (T);
            if (_userDataPool.ContainsKey(dataType)) {
                ((DataControllerPoolItem<T>)_userDataPool[dataType])[key] = data;
            } else {
                _userDataPool[dataType] = new DataControllerPoolItem<T>(key, data);
            }
        }

        internal T GetUserData<T>() where T : new() {
            return GetUserData<T>(string.Empty);
        }

        /// <summary>
        /// Never returns a missing entry. An absent type gets a pool item holding new T() under
        /// key, and an absent key inside an existing item is filled by the pool item's indexer.
        /// </summary>
        internal T GetUserData<T>(string key) where T : new() {
            var dataType = typeof(T);
            
            if (_userDataPool.ContainsKey(dataType)) {
                if (_userDataPool[dataType] == null) {
                    _userDataPool[dataType] = new DataControllerPoolItem<T>(key, new T());
                }
            } else {
                _userDataPool.Add(dataType, new DataControllerPoolItem<T>(key, new T()));
            }
            return ((DataControllerPoolItem<T>) _userDataPool[dataType])[key];
        }

        #endregion

        #endregion

        #region Service methods

        public override void Initialize() {
            base.Initialize();
            // The file system is required for the image cache; without it the service fails to
            // start instead of failing at the first sprite load.
            var fileSystem = ResolveDependency<IFileSystem>();
            if (fileSystem == null) {
                throw new Exception(cResolveError);
            }

            // Image files live in the Images folder of that file system, and every sprite and
            // texture disk lookup goes through this cache.
            _cache = new LocalFileCache(fileSystem, cCacheFolderName); ;
        }

        #region Request methods

        public PlayerSkill GetSkillByIndex(int skillIndex) {
            // Matches by SkillId, not by array position, and returns null when nothing matches.
            foreach (var playerSkill in AvailableSkills) {
                if (playerSkill.SkillId == skillIndex) {
                    return playerSkill;
                }
            }
            return null;
        }

        public bool IsDataExist(Type type, string id) {
            // The table check comes first, so the row lookup is skipped for a type whose table was
            // never created.
            return DatabaseController.IsTableExist(type) && DatabaseController.IsDataExist(type, id);
        }

        public TimeSpan DateTimeDifference(Type type, string tableName) {
            var tempDateTime = DateTime.MinValue;
            if (IsDataExist(type, tableName)) {
                tempDateTime = DatabaseController.GetTimestamp(type, tableName);
            }
            // Compares the current UTC time with the stored timestamp; a missing row gives the age
            // since DateTime.MinValue.
            return DateTime.UtcNow - tempDateTime;
        }

        public void ClearCachedImages(string[] urlsToLeave = null) {
            // Without a keep list, both maps are only cleared and nothing is destroyed. With a
            // list, sprites not in it are destroyed and removed, while _textureStorage is left as
            // it is.
            if (urlsToLeave == null) {
                _spriteStorage.Clear();
                _textureStorage.Clear();
            }
            else {
                var urlToDelete = new List<string>();
                // Keys are collected first because removing entries while enumerating the
                // dictionary would throw.
                foreach (var sprite in _spriteStorage.Keys) {
                    if (urlsToLeave.Contains(sprite)) {
                        continue;
                    }
                    urlToDelete.Add(sprite);
                }

                foreach (var url in urlToDelete) {
                    DestroyImmediate(_spriteStorage[url]);
                    _spriteStorage[url] = null;
                    _spriteStorage.Remove(url);
                }
            }
        }

        public void ResetUpdatedRequest() {
            // After this, the next UpdateAllData queues all nine operations again.
            _successRequests.Clear();
        }

        public PlayerInfo GetPlayerById(int playerId) {
            // Linear search of UserPlayers; returns null when no player has that id.
            foreach (var playerInfo in UserPlayers) {
                if (playerInfo.PlayerId == playerId) {
                    return playerInfo;
                }
            }
            return null;
        }

        #region Load info from local database
        
        /// <summary>
        /// This method loads local info for user data.
        /// </summary>
        public void LoadDataFromDatabase() {
            // Each block reads only when a row with that id exists, then copies the deserialized
            // value into the matching section or property. Absent rows leave existing values
            // untouched.
            if (IsDataExist(typeof(ServerApiData.GetDefaultBowlers), "bowlingOrder")) {
                var defaultBowlers = GetDataFromDatabase<ServerApiData.GetDefaultBowlers>("bowlingOrder");
                DefaultSettings.DefaultBowlers = defaultBowlers.DefaultBowlers;
            }

            if (IsDataExist(typeof(ServerApiData.GetDefaultBatsmenOrder), "battingOrder")) {
                var defaultBatsmenOrder = GetDataFromDatabase<ServerApiData.GetDefaultBatsmenOrder>("battingOrder");
                DefaultSettings.DefaultBatsmenOrder = defaultBatsmenOrder.DefaultBatsmenOrder;
            }

            if (IsDataExist(typeof(ServerApiData.GetDefaultStrategy), "strategyId")) {
                var defaultStrategy = GetDataFromDatabase<ServerApiData.GetDefaultStrategy>("strategyId");
                DefaultSettings.DefaultStrategy = defaultStrategy.DefaultTacticsId;
            }

            if (IsDataExist(typeof(ServerApiData.FieldingStrategy), "strategies")) {
                var strategies = GetDataFromDatabase<ServerApiData.FieldingStrategy>("strategies");
                FieldingStrategies = strategies.FieldingStrategies;
                // Stays empty if the selected id is not among the stored strategies.
                var strategyName = string.Empty;
                foreach (var item in strategies.FieldingStrategies) {
                    if (item.StrategyId == strategies.SelectedFielderStrategyId) {
                        strategyName = item.Name;
                        break;
                    }
                }
                SelectedFielderStrategy = new SelectedFielderStrategyInfo {
                    StrategyId = strategies.SelectedFielderStrategyId,
                    Name = strategyName
                };
            }
            if (IsDataExist(typeof(ServerApiData.GetLoadingHints), "hints")) {
                var hintsData = GetDataFromDatabase<ServerApiData.GetLoadingHints>("hints");
                Authentication.Hints = hintsData.Hints;
            }
        }

        #endregion

        #region Sprite operations

        public Sprite CreateSpriteFromTexture(Texture2D texture) {
            // Centre pivot over the full texture; see cPixelsPerUnit for the resulting size.
            var pivot = new Vector2(0.5f, 0.5f);
            var rect = new Rect(0, 0, texture.width, texture.height);
            var sprite = Sprite.Create(texture, rect, pivot, cPixelsPerUnit);

            return sprite;
        }

        public IEnumerator DownloadSpriteFromServer(string spriteUrl) {
            // Fills only the disk cache; the caller reloads the file to get a texture.
            var request = _serverApi.GetSprite(spriteUrl);
            yield return request.Execute();
            
            // Saved only when the request succeeded and returned a texture.
            if (request.IsCompetedSuccessfully && string.IsNullOrEmpty(request.WwwData.error) && request.WwwData.texture != null) {
                SaveToLocalCache(spriteUrl, request.WwwData.texture);
            }
        }

        /// <summary>
        /// Checks the sprite map, then builds a sprite from a cached texture, then from the disk
        /// file. Returns null without contacting the server.
        /// </summary>
        public Sprite LoadSpriteFromMemory(string url) {
            if (_spriteStorage.ContainsKey(url)) {
                return _spriteStorage[url];
            }

            if (_textureStorage.ContainsKey(url)) {
                return AddTextureToSpriteCache(_textureStorage[url], url);
            }

            var downloadedTexture = LoadFromLocalCache(url);
            if (downloadedTexture != null) {
                return AddTextureToSpriteCache(downloadedTexture, url);
            }

            return null;
        }

        /// <summary>
        /// Checks memory first, then the disk file, which is also added to _textureStorage on first
        /// load; nothing is downloaded.
        /// </summary>
        public Texture2D LoadTextureFromMemory(string url) {
            if (_textureStorage.ContainsKey(url)) {
                return _textureStorage[url];
            }

            return LoadFromLocalCache(url);
        }

        public void UnloadSpriteFromMemory(string url) {
            if (_textureStorage.ContainsKey(url)) {
                // Destroys both the texture and the sprite objects and removes their keys; Unity
                // carries out Destroy after the current update.
                Destroy(_textureStorage[url]);
                _textureStorage[url] = null;
                _textureStorage.Remove(url);
            }

            if (_spriteStorage.ContainsKey(url)) {
                Destroy(_spriteStorage[url]);
                _spriteStorage[url] = null;
                _spriteStorage.Remove(url);
            }
        }

        #endregion

        #region Local methods

        protected internal void InsertDataIntoTable(Type type, String data, string id) {
            // Creates the type's table on first insert, so callers need not check for it.
            if (!DatabaseController.IsTableExist(type)) {
                DatabaseController.CreateTable(type);
            }
            DatabaseController.InsertData(type, id, data);
        }

        #endregion

        private IEnumerator ProccessDownloadingSprites(string[] urls, Action<Dictionary<string, Sprite>> onSpriteDownloaded = null, bool overwrite = false) {
            // Processes URLs one at a time, waiting for each download before starting the next. A
            // URL listed twice gets one dictionary entry, and the callback runs once after all
            // URLs are done.
            var container = new Dictionary<string, Sprite>();
            foreach (var spriteUrl in urls) {
                Texture2D downloadedTexture = LoadFromLocalCache(spriteUrl);
                // A download that fails still falls through to the reload below; the texture can
                // then be null and the default sprite is used instead.
                if (downloadedTexture == null || overwrite) {
                    yield return StartCoroutine(DownloadSpriteFromServer(spriteUrl));
                }

                downloadedTexture = LoadFromLocalCache(spriteUrl);
                if (!container.ContainsKey(spriteUrl)) {
                    Sprite sprite = downloadedTexture != null ? AddTextureToSpriteCache(downloadedTexture, spriteUrl) : Resources.Load<Sprite>(cDefaultSpritePath);
                    container.Add(spriteUrl, sprite);
                }
            }

            if (onSpriteDownloaded != null) {
                onSpriteDownloaded(container);
            }
        }

        private Sprite AddTextureToSpriteCache(Texture2D texture, string url) {
            // A new sprite is built on every call, so if the URL is already in the map, the
            // returned sprite is not the stored one.
            var sprite = CreateSpriteFromTexture(texture);
            if (!string.IsNullOrEmpty(url) && !_spriteStorage.ContainsKey(url)) {
                _spriteStorage.Add(url, sprite);
            }
            return sprite;
        }

        private Texture2D LoadFromLocalCache(string url) {
            // A missing file returns null; a file that exists but loads as null throws.
            string fileName = UrlToName(url);
            if (_cache.ContainsFile(fileName)) {
                var data = _cache.Load(fileName);
                if (data == null) {
                    throw new Exception(string.Format(cCachedFileExceptionFormat, fileName));
                }

                // The format applies only to the 1x1 placeholder; LoadImage then resizes it to the
                // image's size.
                var format = Application.platform == RuntimePlatform.Android ? TextureFormat.DXT5 : TextureFormat.PVRTC_RGBA4;
                var texture = new Texture2D(1, 1, format, false);
                texture.LoadImage(data);
                // Only the first texture for a URL is kept in memory; later loads return a new
                // texture without storing it.
                if (!string.IsNullOrEmpty(url) && !_textureStorage.ContainsKey(url)) {
                    _textureStorage.Add(url, texture);
                }

                data = null;
                return texture;
            }
            return null;
        }

        private string UrlToName(string url) {
            // Drops the query string and keeps the text after the last slash, so
            // img/logo.png?size=2 gives logo.png. URLs that differ only before the last slash
            // share one cache file.
            url = url.Split('?')[0];
            int nameStart = url.LastIndexOf("/", StringComparison.Ordinal);
            string fileName = url.Substring(nameStart + 1, url.Length - (nameStart + 1));
            return fileName;
        }

        private void SaveToLocalCache(string url, Texture2D texture) {
            string fileName = UrlToName(url);
            // Always written as PNG, whatever the source format.
            var data = texture.EncodeToPNG();
            _cache.Save(fileName, data);
        }

        private IEnumerator ProcessUpdateUserGameData(Action onDataUpdated = null) {
            // Each run uses a fresh queue and fresh operation objects, and AddRequest skips any
            // operation already in _successRequests.
            _requestForUpdate = new Dictionary<string, IUserDataOperation>();
            var updateUserInfoOperation = new UpdateUserInfoOperation(this);
            var getSkillsOperation = new GetAvailableSkillsOperation(this);
            var updateUserPlayersOperation = new UpdateUserPlayersOperation(this);
            var updateUserBalanceOperation = new UpdateUserBalanceOperation(this);
            var updateProfileInfoOperation = new UpdateProfileInfoOperation(this);
            var loadFormConstructorOperation = new LoadFormConstructorInfoOperation(this);
            var updateSoftCurrencyOperation = new GetSoftCurrencyItemsOperation(this);
            var updateHardCurrencyOperation = new GetHardCurrencyItemsOperation(this);
            var updateBoostersOperation = new GetBoosterItemsOperation(this);

            AddRequest(typeof(UpdateUserInfoOperation).ToString(), updateUserInfoOperation);
            AddRequest(typeof(GetAvailableSkillsOperation).ToString(), getSkillsOperation);
            AddRequest(typeof(UpdateUserPlayersOperation).ToString(), updateUserPlayersOperation);
            AddRequest(typeof(UpdateUserBalanceOperation).ToString(), updateUserBalanceOperation);
            AddRequest(typeof(UpdateProfileInfoOperation).ToString(), updateProfileInfoOperation);
            AddRequest(typeof(LoadFormConstructorInfoOperation).ToString(), loadFormConstructorOperation);
            AddRequest(typeof(GetSoftCurrencyItemsOperation).ToString(), updateSoftCurrencyOperation);
            AddRequest(typeof(GetHardCurrencyItemsOperation).ToString(), updateHardCurrencyOperation);
            AddRequest(typeof(GetBoosterItemsOperation).ToString(), updateBoostersOperation);

            // Progress starts at the number of operations that already succeeded in an earlier
            // run. For example, 4 earlier successes plus 5 queued now gives 4 of 9, so completion
            // is reached after the 5 queued operations succeed.
            InitTrackingInfo(_successRequests.Count, _successRequests.Count + _requestForUpdate.Count);

            _updatedRequestCount = 0;
            // All queued operations start at once and run in parallel.
            foreach (var dataOperationName in _requestForUpdate.Keys) {
                StartCoroutine(_requestForUpdate[dataOperationName].SendRequest());
            }

            // Polls every frame. If every operation succeeded in an earlier run, the queue is
            // empty, the loop is skipped and onDataUpdated runs during the UpdateAllData call. No
            // progress increment happens in that case, so the finish callback is not called.
            while (_updatedRequestCount < _requestForUpdate.Keys.Count) {
                for (int i = 0; i < _requestForUpdate.Keys.Count; i++) {
                    var dataOperationName = _requestForUpdate.ElementAt(i).Key;
                    CheckRequest(dataOperationName, _requestForUpdate[dataOperationName]);
                }
                yield return 0;
            }

            ProcessCallback(onDataUpdated);
        }

        private void AddRequest(string requestName, IUserDataOperation dataOperation) {
            if (!_successRequests.ContainsKey(requestName)) {
                _requestForUpdate.Add(requestName, dataOperation);
            }
        }

        private void CheckRequest(string requestName, IUserDataOperation dataOperation) {
            // A completed operation stays completed, so the _successRequests check keeps one
            // success from being counted twice.
            if (dataOperation.IsCompleted && dataOperation.IsSuccessfull &&
                !_successRequests.ContainsKey(requestName)) {
                _successRequests.Add(requestName, dataOperation);
                ProcessProgressBarIncrement();
                _updatedRequestCount++;
            }

            // Failed operations are restarted with no limit. The restart clears IsCompleted before
            // StartCoroutine returns, so the next poll does not restart the same operation again.
            if (dataOperation.IsCompleted && !dataOperation.IsSuccessfull) {
                Debug.LogError("Failed to complete request. Resend request");
                StartCoroutine(dataOperation.SendRequest());
            }
        }

        #region Progress bar tracking

        /// <summary>
        /// Sets the starting and total counts; CurrentProgress is reset only here.
        /// </summary>
        private void InitTrackingInfo(int startProgress = 0, int totalEventCount = 1) {
            _currentProgressInfo.CurrentProgress = startProgress;
            _currentProgressInfo.TotalProgress = totalEventCount;
        }

        private void ResetProgressBar() {
            _progressTracker = null;
            _onProgressFinished = null;
            _currentProgressInfo.MethodName = string.Empty;
            // CurrentProgress is left as it is until the next InitTrackingInfo.
            _currentProgressInfo.TotalProgress = 1;
        }

        private void ProcessProgressBarIncrement() {
            if (ProgressIsTracking && _currentProgressInfo != null) {
                _currentProgressInfo.CurrentProgress++;
                // Example: starting at 4 of 9, earlier increments report 5, 6, 7 and 8, and the
                // fifth increment reaches 9 of 9 and calls the finish callback instead of the
                // progress callback.
                if (_currentProgressInfo.CurrentProgress == _currentProgressInfo.TotalProgress) {
                    _onProgressFinished();
                    ResetProgressBar();
                }
                else {
                    _progressTracker.Invoke(_currentProgressInfo);
                }
            }
        }
        #endregion

        private string GetFixedUrl(string url) {
            return url;
        }

        private void DownloadSprite(string spriteUrl, Action<string, Sprite> onSpriteDownloaded = null, Action<RequestErrorData> onRequestFailed = null) {
            StartCoroutine(ProcessDownloadSprite(spriteUrl, onSpriteDownloaded, onRequestFailed));
        }

        private IEnumerator ProcessDownloadSprite(string spriteUrl, Action<string, Sprite> onSpriteDownloaded = null, Action<RequestErrorData> onRequestFailed = null) {

            var request = _serverApi.GetSprite(spriteUrl);
            yield return request.Execute();

            // Success needs both a successful request and a texture. The callback gets request.Url
            // and the sprite built from the response, not the spriteUrl argument.
            if (request.IsCompetedSuccessfully && string.IsNullOrEmpty(request.WwwData.error) && request.WwwData.texture != null) {
                if (onSpriteDownloaded != null) {
                    onSpriteDownloaded(request.Url, request.SpriteFromWww);
                }
            } else {
                // Failures go through ProcessRequestError, so status 503 goes to maintenance
                // instead of onRequestFailed.
                ProcessRequestError(request, onRequestFailed);
            }
        }

        /// <summary>
        /// Returns a new T when field is null, otherwise field itself.
        /// </summary>
        private T CheckField<T>(T field) where T : class, new() {
            if (field == null) {
                return new T();
            }
            return field;
        }

        private T GetDataFromDatabase<T>(string id) where T : IServerApiResponse {
            var type = typeof (T);
            var dataText = DatabaseController.GetDataText(type, id);
            // Deserialized with the JSON request serializer created in Initialize; the cast throws
            // if it returns another type.
            var data = _requestSerializer.Deserialize(type, dataText);
            return (T) data;
        }

        private void ProcessDownloadedSprite(Action<string, Sprite> onSpriteDownloaded, string url, Sprite sprite) {
            if(onSpriteDownloaded != null) {
                onSpriteDownloaded(url, sprite);
            }
        }

        #endregion

        #endregion
    }
}
