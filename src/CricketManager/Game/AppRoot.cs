/*
 * Starts the game and wires its services into the dependency container. Start sets the static
 * handles, frame rate and screen timeout, begins push-token registration and opens analytics
 * sessions. InitializeAppServices builds the core services, then starts a chain of callbacks:
 * internet check, websocket activation, client version check, bundle list fetch, then a comparison
 * of that list with a version file saved on the device. If the bundles changed, AssetsLoaderState
 * runs before login; otherwise login starts at once. Services that need loaded bundles are built
 * in InitDependencies only after the resources manager has initialized. Websocket broadcasts drive
 * a maintenance flow that shares _maintenance, _splashScreen and the user data's
 * MaintenanceEnabled flag.
 */
namespace CricketManager.Game
{
    using System;
    using System.Collections;
    using System.IO;
    using Cricket.Messaging;
    using SimpleJSON;
    using UnityEngine;

    using PrineFen.Foundation;
    using PrineFen.Foundation.Unity;
    using WebSocketSharp;
    using NativeAlert;

    /// <summary>
    /// Scene launcher.
    /// </summary>
    public sealed class AppRoot : UnityAppRoot
    {
        #region Constants

        /// <summary>
        /// PlayerPrefs key under which GenerateDeviceId stores the device id and from which
        /// GetDeviceId reads it back.
        /// </summary>
        private const string _deviceIdKeyName = "App.DeviceId.CricketManager";
        
        private const string cAppName = "CrickerManager";
        private const string cLocalFileStartUrl = "file://";
        private const string cUnsupportedVersionTitle = "New version available";
        private const string cUpdateAppButtonTitle = "Update";
        private const string cExitButtonTitle = "Exit";
        private const string cLinkToAppStore = "https://itunes.apple.com/us/app/cricket-manager/idAPP_STORE_ID?l=uk&ls=1&mt=8";
        private const string cLinkToPlayMarket = "https://play.google.com/store/apps/details?id=com.example.cricketmanager";
        private const string cNativeAlertListenerTransformName = "NativeAlertListener";
        /// <summary>
        /// Name of the local bundle list file. It sits under the persistent data path, or the
        /// Android path from Constants, and CompareBundlesVersion checks it against the server
        /// list.
        /// </summary>
        private const string cCurrentAssetsBundlesVersion = "CurrentAssetsBundlesVersion.json";
        /// <summary>
        /// Applied to Application.targetFrameRate in Start.
        /// </summary>
        private const int cFrameRate = 60;

        #endregion

        #region Fields

        /// <summary>
        /// Assigned in the inspector; Start calls StartSession on it.
        /// </summary>
        [SerializeField]
        private GoogleAnalyticsV4 _googleAnalytics = null;

        /// <summary>
        /// Made in InitMajorDependencies. OnApplicationFocus reconnects it, and
        /// OnMaintenanceStarted drops its game and private subscriptions.
        /// </summary>
        private IWebSocketRequests _websocket;
       
        /// <summary>
        /// Looked up in InitLoginScene and null before then. OnMaintenanceStarted checks it for
        /// null; OnMaintenanceWarning and OnMaintenanceFinished call it directly.
        /// </summary>
        private MaintenanceWarningWindow _maintenance;

        /// <summary>
        /// User data controller. Its MaintenanceEnabled flag stops OnMaintenanceStarted from
        /// running its body twice.
        /// </summary>
        private IUserGameData _dataController;

        /// <summary>
        /// Made in InitDependencies and used to parse "update_mark_counters" payloads.
        /// </summary>
        private IServerRequestSerializer _requestSerializer;
        
        /// <summary>
        /// Null until InitDependencies runs, which happens only after the asset bundles are
        /// initialized.
        /// </summary>
        private ISplashScreen _splashScreen;

        /// <summary>
        /// Set inside RegisterPopupController and set again from that method's return value.
        /// </summary>
        private IPopup _popupController;

        private IAppTools _appTools;

        /// <summary>
        /// Kept from InitializeAppServices so InitLoginScene can later build the bundle-dependent
        /// services on the same root.
        /// </summary>
        private GameObject _serviceRoot;

        private ISoundsController _soundsController;

        private IApplicationSettings _applicationSettings;

        private IResourcesManager _resourcesManager;

        /// <summary>
        /// Passed to GCM.Register in GetDeviceToken.
        /// </summary>
        private readonly string[] _applicationNumbers = new string[1]
        {
            "GCM_SENDER_ID"
        };

        private IAudioSourcePool _audioSourcePool;

        /// <summary>
        /// True when bundles were already on disk at start. In that case LoadAssetBundleManager
        /// builds the dependent services, and InitLoginScene skips InitDependencies so they are not
        /// built a second time.
        /// </summary>
        private bool _isAssetsManagerInitialized;

        /// <summary>
        /// Bundle list read from the local version file by LoadJSONFile.
        /// </summary>
        private ServerApiData.GetAssetBundleInfo _bundleInfo;
        /// <summary>
        /// Latest bundle list from the server. CompareBundlesVersion sets the Check flags on its
        /// entries.
        /// </summary>
        private ServerApiData.GetAssetBundleInfo _tempResponseBundleInfo;

        /// <summary>
        /// Result of CompareBundlesVersion. True sends startup through AssetsLoaderState before
        /// login.
        /// </summary>
        private bool _isBundlesChange;
        #endregion

        #region Properties

        /// <summary>
        /// Gets a name of the app.
        /// </summary>
        public override string AppName
        {
            get { return cAppName; }
        }

        /// <summary>
        /// GetDeviceToken sets this to empty, and the GCM callback later sets it to the
        /// registration id. It stays empty on non-mobile platforms and until that callback fires.
        /// </summary>
        public static string DeviceToken { get; private set; }

        /// <summary>
        /// Set in Start to this instance, so static code can start coroutines or reach a
        /// MonoBehaviour.
        /// </summary>
        public static MonoBehaviour Behaviour { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Goes through the analytics singleton, not through the serialized _googleAnalytics field.
        /// </summary>
        public static void LogScreen(string screenName)
        {
            GoogleAnalyticsV4.instance.LogScreen(screenName);
        }

        /// <summary>
        /// Unloads resources on the first CareerSceneBehaviour found in the scene. Does nothing if
        /// none is loaded.
        /// </summary>
        public static void UnloadTrophies()
        {
            CareerSceneBehaviour browser = FindObjectOfType<CareerSceneBehaviour>();
            if (browser != null)
            {
                browser.UnloadResources();
            }
        }

        /// <summary>
        /// GetDeviceIdentifier returns SystemInfo.deviceUniqueIdentifier, so the PlayerPrefs
        /// branches run only when that value is null or empty. A stored non-empty id is then
        /// reused. A missing or empty stored id leads to GenerateDeviceId, which reads
        /// deviceUniqueIdentifier again and stores it.
        /// </summary>
        public static string GetDeviceId()
        {
            var deviceId = GetDeviceIdentifier(_deviceIdKeyName);
            if (string.IsNullOrEmpty(deviceId))
            {
                if (PlayerPrefs.HasKey(_deviceIdKeyName))
                {
                    deviceId = PlayerPrefs.GetString(_deviceIdKeyName);
                    if (string.IsNullOrEmpty(deviceId))
                    {
                        deviceId = GenerateDeviceId();
                    }
                    else
                    {
                        SetKeychainValue(_deviceIdKeyName, deviceId);
                    }
                }
                else
                {
                    deviceId = GenerateDeviceId();
                }
            }
            return deviceId;
        }


        /// <summary>
        /// Instance and Behaviour are set first, so static access works once Start has run.
        /// </summary>
        public void Start()
        {
            Instance = this;
            Behaviour = this;
            if (Application.isEditor)
            {
                // Keeps the game updating in the editor while the editor window is not focused.
                Application.runInBackground = true;
            }

            Application.targetFrameRate = cFrameRate;
            // Stops the device screen from dimming or locking while the game runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Runs as a coroutine, so DeviceToken may still be empty when other code reads it.
            StartCoroutine(GetDeviceToken());
            _googleAnalytics.StartSession();
            GameAnalyticsSDK.GameAnalytics.StartSession();
        }

        /// <summary>
        /// Core services must exist before the connection check, because its callbacks use the
        /// websocket, popup and data controllers. When bundles are already on disk, the bundle load
        /// starts here alongside the connection chain instead of after the version check.
        /// </summary>
        protected override void InitializeAppServices(GameObject serviceRoot)
        {
            base.InitializeAppServices(serviceRoot);

            _serviceRoot = serviceRoot;
            InitMajorDependencies(_serviceRoot);           
            // Starts the asynchronous chain: connection check, then websocket, then client
            // version, then bundle info.
            ProcessConnectionCheck();
            if (IsAssetsDownloaded() == true)
            {
                _isAssetsManagerInitialized = true;
                StartCoroutine(LoadAssetBundleManager(serviceRoot));
            }
        }

        /// <summary>
        /// Order matters because later services take earlier ones. The database goes to the server
        /// API and the user data, and both of those go to the request dependency controller.
        /// IAppTools and IUserSettings are resolved from the container, so they must already be
        /// registered when this runs.
        /// </summary>
        private void InitMajorDependencies(GameObject serviceRoot)
        {
            // Only creates the resources manager; its Initialize call happens later in
            // InitializeAssetBundles.
            _resourcesManager = RegisterAssetBundleManager(serviceRoot);

            IMainThreadOperationController mainThreadController = RegisterMainThreadController(serviceRoot);
            _dependencyContainer.Register(mainThreadController);

            _popupController = RegisterPopupController(serviceRoot, _stateManager);
            _dependencyContainer.Register(_popupController);

            // RegisterWebSocketConnection already puts the websocket into the container.
            _websocket = RegisterWebSocketConnection(serviceRoot);
            IWebSocketRequests webSocketController = _websocket;

            IDatabase database = RegisterDatabase(serviceRoot, true);

            IServerApi serverApiController = RegisterServerApi(serviceRoot, webSocketController, database, true);
            _dependencyContainer.Register(serverApiController);

            _appTools = _dependencyContainer.Resolve<IAppTools>();
            _dataController = RegisterUserGameData(serviceRoot, serverApiController, database, _appTools, _popupController);
            _dependencyContainer.Register(_dataController);

            IUiAnimation uiAnimation = RegisterUiAnimation(serviceRoot);
            _dependencyContainer.Register(uiAnimation);

            _audioSourcePool = RegisterAudioSourcePool(serviceRoot);
            _dependencyContainer.Register(_audioSourcePool);

            IUserSettings userSettings = _dependencyContainer.Resolve<IUserSettings>();
            _applicationSettings = RegisterApplicationSettings(serviceRoot, userSettings);
            _dependencyContainer.Register(_applicationSettings);

            IRequestDependencyController requestDependencyController =
                RegisterRequestDependencyController(serviceRoot, serverApiController, _dataController);
            _dependencyContainer.Register(requestDependencyController);
        }

        /// <summary>
        /// Creates a GameObject holding the component under the service root and initializes it
        /// with the server API and user data before returning it.
        /// </summary>
        private IRequestDependencyController RegisterRequestDependencyController(GameObject root, IServerApi serverApi, IUserGameData gameData)
        {
            var go = new GameObject("Request Dependency Controller", typeof(RequestDependencyController));
            go.transform.SetParent(root.transform);
            var controller = go.GetComponent<RequestDependencyController>();
            controller.Initialize(serverApi, gameData);
            return controller;
        }

        /// <summary>
        /// Success callback of GetAssetBundleInfo. It loads the local version file, writing a
        /// placeholder file first if there is none, and compares it with the server list. It then
        /// removes the update-alert handlers and hides the no-internet canvas. Changed bundles run
        /// AssetsLoaderState with StartApplication; otherwise login starts directly.
        /// </summary>
        private void OnAssetBundleInfoUpdated(ServerApiData.GetAssetBundleInfo getAssetBundleInfo)
        {
            int androidBundleCount = 0;
            for(int i =0;i< getAssetBundleInfo.AssetBundles.Length;i++)
            {
                if (Equals(getAssetBundleInfo.AssetBundles[i].AssetBundleTargetPlatform, "android"))
                {
                    androidBundleCount += 1;
                }
            }
            _tempResponseBundleInfo = getAssetBundleInfo;
            // Same base path that InitializeAssetBundles and IsAssetsDownloaded use.
            string dir = Application.persistentDataPath;
            if(Application.platform == RuntimePlatform.Android)
            {
                dir = Constants.GetAndroidPath();
            }
            dir += "/"+cCurrentAssetsBundlesVersion;
            if (File.Exists(dir))
            {
                LoadJSONFile(dir);
            }
            else
            {
                // A new placeholder file holds one bundle with id 0 and version 0. It therefore
                // matches only a server list with exactly that single entry; any other list counts
                // as changed.
                CreateNewJSONFile(dir);
                LoadJSONFile(dir);
            }
            _isBundlesChange = CompareBundlesVersion();

            Debug.Log("Unsubscribe from events");
            // Undoes the subscriptions added in OnClientVersionUpdated. Removing a handler that
            // was never added has no effect on a C# event.
            NativeAlertListener.onFinish -= OnAlertFinish;
            NativeAlertListener.onCancel -= OnAlertCancel;
            // Without includeInactive, only active canvases are returned. The loop stops at the
            // first one named "NoInternetCanvas".
            Canvas[] canvases = transform.GetComponentsInChildren<Canvas>();
            foreach (Canvas canvasItem in canvases)
            {
                if (canvasItem.name == "NoInternetCanvas")
                {
                    canvasItem.gameObject.SetActive(false);
                    break;
                }
            }
            
            
            if (_isBundlesChange == true)
            {
                // When bundles were on disk at start, LoadAssetBundleManager showed the scene
                // splash, so it is hidden before the loader state takes over.
                if (IsAssetsDownloaded() == true)
                {
                    _splashScreen.HideSceneSplashScreen();
                }
                Action action = StartApplication;
                // The loader state gets the server list plus StartApplication as its action.
                _stateManager.PushState<AssetsLoaderState>(action, getAssetBundleInfo);
            }
            else
            {
                StartApplication();
            }
        }

        /// <summary>
        /// Writes a one-entry placeholder bundle list. It returns early without writing if the file
        /// already exists.
        /// </summary>
        private void CreateNewJSONFile(string dir)
        {
            string result = string.Empty;
            if (File.Exists(dir) == true)
            {
                return;
            }

            ServerApiData.GetAssetBundleInfo gettedAssetBundleInfo = new ServerApiData.GetAssetBundleInfo();
            gettedAssetBundleInfo.AssetBundles = new AssetBundleInfo[1];
            for (int i = 0; i < gettedAssetBundleInfo.AssetBundles.Length; i++)
            {
                gettedAssetBundleInfo.AssetBundles[i] = new AssetBundleInfo();
                gettedAssetBundleInfo.AssetBundles[i].Version = 0;
                gettedAssetBundleInfo.AssetBundles[i].Id = i;
                gettedAssetBundleInfo.AssetBundles[i].Name = string.Empty;
                gettedAssetBundleInfo.AssetBundles[i].Url = string.Empty;
            }
            // The second argument makes JsonUtility pretty-print the output.
            result = JsonUtility.ToJson(gettedAssetBundleInfo, true);
            File.WriteAllText(dir, result);
        }

        /// <summary>
        /// Reads the whole file and parses it into _bundleInfo. A read error is only logged, so
        /// _bundleInfo keeps its earlier value. If parsing throws, _bundleInfo stays the empty
        /// object created just before.
        /// </summary>
        private void LoadJSONFile(string dir)
        {
            string jsonFile = string.Empty;
            if (File.Exists(dir) == true)
            {
                try
                {
                    using (StreamReader streamReader = new StreamReader(dir))
                    {
                        jsonFile = streamReader.ReadToEnd();
                        _bundleInfo = new ServerApiData.GetAssetBundleInfo();
                        _bundleInfo = CreateFromJSON(jsonFile);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("<color=#470736> The file could not be read:\n = {</color>" + e.Message);
                }
            }
            else
            {
                Debug.Log("<color=#470736>File Not Exists\n = {</color>");
            }
        }

        /// <summary>
        /// JsonUtility fills only the fields Unity can serialize on GetAssetBundleInfo.
        /// </summary>
        private static ServerApiData.GetAssetBundleInfo CreateFromJSON(string jsonString)
        {
            return JsonUtility.FromJson<ServerApiData.GetAssetBundleInfo>(jsonString);
        }

        /// <summary>
        /// Returns true if anything differs: no local list, a different bundle count, or a server
        /// entry with no local entry of the same id and version. For example, local {id 1 v2, id 2
        /// v3} and server {id 1 v2, id 2 v4} marks id 1, leaves id 2 unmarked, and returns true.
        /// _tempResponseBundleInfo must be set first, which OnAssetBundleInfoUpdated does just
        /// before calling this.
        /// </summary>
        public bool CompareBundlesVersion()
        {
            if (_bundleInfo == null || _bundleInfo.AssetBundles == null || _bundleInfo.AssetBundles.Length != _tempResponseBundleInfo.AssetBundles.Length)
            {
                return true;
            }
            for (int i = 0; i < _bundleInfo.AssetBundles.Length; i++)
            {
                for(int j =0; j < _tempResponseBundleInfo.AssetBundles.Length; j++)
                {
                    if (_bundleInfo.AssetBundles[i].Id == _tempResponseBundleInfo.AssetBundles[j].Id)
                    {
                        if(_bundleInfo.AssetBundles[i].Version == _tempResponseBundleInfo.AssetBundles[j].Version)
                        {
                          _tempResponseBundleInfo.AssetBundles[j].Check = true;
                          break;
                        }
                    }
                }
            }

            
            for (int i = 0; i < _tempResponseBundleInfo.AssetBundles.Length; i++)
            {
                if (_tempResponseBundleInfo.AssetBundles[i].Check == false)
                {
                    return true;
                }
            }
            return false;
        }        

        /// <summary>
        /// Shows the error description, or the error message if the description is empty, in an Ok
        /// box that leads to a retry.
        /// </summary>
        private void OnBundleUpdateError(RequestErrorData requestErrorData)
        {
            string message =
                        string.IsNullOrEmpty(requestErrorData.ErrorDescription)
                            ? requestErrorData.ErrorMessage
                            : requestErrorData.ErrorDescription;
            _appTools.MessageBox(message, string.Empty, MessageTypeId.Ok, OnBundleErrorWindowClicked);
        }

        private void OnBundleErrorWindowClicked(PopupButtonId popupButtonId)
        {
            switch (popupButtonId)
            {
                case PopupButtonId.Ok:
                    // Only Ok sends the bundle info request again; other buttons leave startup
                    // stopped.
                    _dataController.Authentication.GetAssetBundleInfo(OnAssetBundleInfoUpdated, OnBundleUpdateError);
                    break;
            }
        }

        /// <summary>
        /// Runs as a coroutine because bundle initialization has to be awaited before login.
        /// </summary>
        private void StartApplication()
        {
            StartCoroutine(InitLoginScene());
        }

        /// <summary>
        /// Bundles must be initialised before InitDependencies, because the sounds, share popup and
        /// splash screen services take the resources manager. The bundle list is read again, as a
        /// download may have changed it; the services are made only if LoadAssetBundleManager has
        /// not made them at start.
        /// </summary>
        private IEnumerator InitLoginScene()
        {
            yield return StartCoroutine(InitializeAssetBundles());
            if (!_isAssetsManagerInitialized)
            {
                InitDependencies(_serviceRoot);
            }

            _maintenance = this.GetComponentInChildren<MaintenanceWarningWindow>(true);

            _stateManager.PushState<LoginSceneState>(true);
        }

        /// <summary>
        /// Points the resources manager at the device folder and waits for Initialize("Bundles").
        /// InitLoginScene and LoadAssetBundleManager both call this, so when bundles were on disk
        /// at start it runs twice.
        /// </summary>
        private IEnumerator InitializeAssetBundles()
        {
            string filePath = Application.persistentDataPath + "/";
            if (Application.platform == RuntimePlatform.Android)
            {
              filePath = Constants.GetAndroidPath() + "/";
            }
             Debug.Log("filePath : " + filePath);
            _resourcesManager.SetSourceAssetBundleURL(filePath);
            yield return StartCoroutine(_resourcesManager.Initialize("Bundles"));
        }
                
        /// <summary>
        /// Reconnects when the app regains focus. Skipped until InitMajorDependencies has set
        /// _websocket.
        /// </summary>
        private void OnApplicationFocus(Boolean focusStatus)
        {
            if (focusStatus == true && _websocket != null && _websocket != null)
            {
                _websocket.Connect();
            }
        }

        /// <summary>
        /// Needs an initialized resources manager, plus the settings and audio pool from
        /// InitMajorDependencies. The sounds controller goes into static fields, so every extended
        /// scroll rect, slider, button and toggle shares it.
        /// </summary>
        private void InitDependencies(GameObject serviceRoot)
        {
            IGamePlay gamePlay = RegisterGamePlay(serviceRoot);
            _dependencyContainer.Register(gamePlay);

            ICommonRoot commonRoot = RegisterCommonRoot(serviceRoot);
            _dependencyContainer.Register(commonRoot);

            // The audio manager must already be registered in the container.
            IUnityAudioManager audioManager = _dependencyContainer.Resolve<IUnityAudioManager>();
            _soundsController = RegisterSoundsController(serviceRoot, audioManager, _applicationSettings, _audioSourcePool, _resourcesManager);
            _dependencyContainer.Register(_soundsController);

            ExtendedScrollRect.SoundController = _soundsController;
            ExtendedSlider.SoundController = _soundsController;
            ExtendedButton.SoundController = _soundsController;
            ExtendedToggle.SoundController = _soundsController;

            // Parses private websocket payloads such as mark counter updates.
            _requestSerializer = ServerApiRoot.CreateJsonRequestSerializer();

            IUiAnimationAlternative uiAnimationAlternative = RegisterUiAnimationAlternative(serviceRoot, _soundsController);
            _dependencyContainer.Register(uiAnimationAlternative);

            IGraphicController graphicController = RegisterGraphicController(serviceRoot, _applicationSettings);
            _dependencyContainer.Register(graphicController);

            ISpecialMomentImagesController specialMomentImagesController = RegisterSpecialMomentController(serviceRoot);
            _dependencyContainer.Register(specialMomentImagesController);

            ISharePopup sharePopup = RegisterSharePopupsController(serviceRoot, uiAnimationAlternative, _dataController, _soundsController, _resourcesManager);
            _dependencyContainer.Register(sharePopup);

            _splashScreen = RegisterSplashScreen(serviceRoot, _resourcesManager);
            _dependencyContainer.Register(_splashScreen);

            IPlayerModelRegionManager playerModelRegionManager = RegisterPlayerModelRegionManager(serviceRoot);
            _dependencyContainer.Register(playerModelRegionManager);
        }

        /// <summary>
        /// The maintenance callback is handed to the websocket. The "as" cast gives null if the
        /// created object does not implement IWebSocketRequests. The websocket is registered in the
        /// container before it is returned.
        /// </summary>
        private IWebSocketRequests RegisterWebSocketConnection(GameObject serviceRoot)
        {
            IWebSocketRequests webSocketController = WebsocketController.Create(serviceRoot, true, OnMaintenanceStarted) as IWebSocketRequests;
            _dependencyContainer.Register(webSocketController);
            return webSocketController;
        }

        private IGamePlay RegisterGamePlay(GameObject serviceRoot)
        {
            IGamePlay gamePlay = GamePlayController.Initialize(serviceRoot);
            return gamePlay;
        }

        private ICommonRoot RegisterCommonRoot(GameObject serviceRoot)
        {
            ICommonRoot root = GamePlayController.InitializeCommonRoot(serviceRoot);
            return root;
        }

        /// <summary>
        /// onProduction is passed straight through to the server API setup.
        /// </summary>
        private IServerApi RegisterServerApi(GameObject serviceRoot, IWebSocket webSocketController, IDatabase database, bool onProduction)
        {
            IServerApi apiController = ServerApiRoot.InitializeServerApi(serviceRoot, webSocketController, database, onProduction);
            return apiController;
        }

        private IUserGameData RegisterUserGameData(GameObject serviceRoot, IServerApi serverApiController, IDatabase database, IAppTools appTools, IPopup popupController)
        {
            // The lambda captures popupController, so maintenance triggered by the data controller
            // uses the popup controller given here.
            IUserGameData dataController = GameControllerRoot.InitializeUserGameDataController(
                serviceRoot, serverApiController, database, appTools, () => OnMaintenanceStarted(popupController)); 
            return dataController;
        }

        /// <summary>
        /// Registers the database and opens it before returning, so the services built after it get
        /// an open database.
        /// </summary>
        private IDatabase RegisterDatabase(GameObject serviceRoot, bool onProductionServer)
        {
            IDatabase database = DatabaseController.CreateDatabaseController(serviceRoot, _dataController, onProductionServer);
            _dependencyContainer.Register(database);
            database.OpenDataBase();
            return database;
        }

        private IResourcesManager RegisterAssetBundleManager(GameObject serviceRoot)
        {
            IResourcesManager resourcesManager = AssetBundleManager.CreateAssetBundleManager(serviceRoot);
            _dependencyContainer.Register(resourcesManager);
            return resourcesManager;
        }

        /// <summary>
        /// Takes the first SpriteHolder under this object, even if inactive, and builds the splash
        /// from its canvas and parts. It then deactivates the canvas; showing it is left to the
        /// splash screen.
        /// </summary>
        private ISplashScreen RegisterSplashScreen(GameObject serviceRoot, IResourcesManager resourcesManager)
        {
            SpriteHolder holder = GetComponentInChildren<SpriteHolder>(true);
            Canvas canvas = holder.GetComponent<Canvas>();
            ISplashScreen splashScreen = GameControllerRoot.InitializeSplashScreen(serviceRoot, canvas, holder.FadingPanel, holder.LoadingImage, 
                holder.Background, holder.BgTextures, holder.SplashText, holder.HintBackground, holder.HintText, resourcesManager);
            canvas.gameObject.SetActive(false);
            return splashScreen;
        }

        /// <summary>
        /// Links each notification type to the behaviour type used for its popup. A type not listed
        /// here has no popup registered by this method.
        /// </summary>
        private IPopup RegisterPopupController(GameObject serviceRoot, IAppStateManager stateManager)
        {
            _popupController = PopupController.Initialize(serviceRoot, stateManager);
            _popupController.RegisterPopupLevel(ENotificationType.NewInvite, typeof(NewInviteBehaviour));
            _popupController.RegisterPopupLevel(ENotificationType.OpponentLeft, typeof(OpponentLeftBehaviour));
            _popupController.RegisterPopupLevel(ENotificationType.ExitPopup, typeof(ExitPopupBehaviour));
            _popupController.RegisterPopupLevel(ENotificationType.NotificationPopup, typeof(NotificationPopupBehaviour));
            _popupController.RegisterPopupLevel(ENotificationType.ConnectionLostPopup, typeof(ConnectionLostPopupBehaviour));
            _popupController.RegisterPopupLevel(ENotificationType.TutorialPopup, typeof(TutorialPopupBehaviour));
            _popupController.RegisterPopupLevel(ENotificationType.CountDownPopup, typeof(CountDownPopupBehaviour));
            _popupController.RegisterPopupLevel(ENotificationType.CalculatingMatchPopup, typeof(CalculatingMatchPopupBehaviour));
            _popupController.RegisterPopupLevel(ENotificationType.NewAchievementPopup, typeof(NewAchievementBehaviour));
            return _popupController;
        }

        private IUiAnimationAlternative RegisterUiAnimationAlternative(GameObject serviceRoot, ISoundsController soundsController)
        {
            IUiAnimationAlternative uiAnimationAlternative = GameControllerRoot.InitializeUiAnimationControllerAlternative(serviceRoot, soundsController);
            return uiAnimationAlternative;
        }

        private IUiAnimation RegisterUiAnimation(GameObject serviceRoot)
        {
            IUiAnimation uiAnimation = GameControllerRoot.InitializeUiAnimationController(serviceRoot);
            return uiAnimation;
        }

        private IApplicationSettings RegisterApplicationSettings(GameObject root, IUserSettings userSettings)
        {
            IApplicationSettings applicationSettings = GameControllerRoot.InitializeApplicationSettings(root, userSettings);
            return applicationSettings;
        }

        private IAudioSourcePool RegisterAudioSourcePool(GameObject serviceRoot)
        {
            IAudioSourcePool audioSourcePool = GameControllerRoot.InitializeAudioSourcePool(serviceRoot);
            return audioSourcePool;
        }

        private ISoundsController RegisterSoundsController(GameObject root, IUnityAudioManager audioManager, IApplicationSettings applicationSettings, IAudioSourcePool audioSourcePool, IResourcesManager resourcesManager)
        {
            ISoundsController soundsController = GameControllerRoot.InitializeSoundsController(root, audioManager, applicationSettings, audioSourcePool, resourcesManager);
            return soundsController;
        }

        private IGraphicController RegisterGraphicController(GameObject root, IApplicationSettings applicationSettings)
        {
            IGraphicController spritesController = GameControllerRoot.InitializeGraphicController(root, applicationSettings);
            return spritesController;
        }

        private ISharePopup RegisterSharePopupsController(GameObject root, IUiAnimationAlternative uiAnimation, IUserGameData gameData, ISoundsController soundsController, IResourcesManager resourcesManager)
        {
            ISharePopup sharePopup = GameControllerRoot.InitializeSharePopup(root, uiAnimation, gameData, soundsController, resourcesManager);
            return sharePopup;
        }

        private ISpecialMomentImagesController RegisterSpecialMomentController(GameObject root)
        {
            ISpecialMomentImagesController specialMomentImagesController = GameControllerRoot.InitializeSpecialMomentImagesController(root);
            return specialMomentImagesController;
        }

        private IMainThreadOperationController RegisterMainThreadController(GameObject root)
        {
            IMainThreadOperationController mainThreadOperationController = GameControllerRoot.InitializeIMainThreadOperationController(root);
            return mainThreadOperationController;
        }

        private IPlayerModelRegionManager RegisterPlayerModelRegionManager(GameObject root)
        {
            IPlayerModelRegionManager playerModelRegionManager = GameControllerRoot.InitializePlayerModelRegionManager(root);
            return playerModelRegionManager;
        }

        private void OnApplicationQuit()
        {
        }

        /// <summary>
        /// The token is cleared first. Non-mobile platforms stop there. On mobile, the callback is
        /// set before Register so it is in place when the id arrives. The coroutine returns without
        /// waiting for the id.
        /// </summary>
        private IEnumerator GetDeviceToken()
        {
            DeviceToken = string.Empty;

            if (Application.isMobilePlatform == false)
            {
                yield break;
            }
            GCM.Initialize();
            GCM.SetRegisteredCallback((registrationId) =>
            {
                UnityEngine.Debug.Log("Device registered " + registrationId);
                DeviceToken = registrationId;
            });
            GCM.Register(_applicationNumbers);
            Debug.LogWarning("START GET TOKEN");
        }

        /// <summary>
        /// Subscribes to three maintenance broadcasts and three private events, then refreshes the
        /// controller. It is called from OnWebsocketActivated, so it runs again each time that
        /// callback fires.
        /// </summary>
        private void RegisterMaintenanceStateEvents(IUserGameData dataController, IPopup popupController, ISplashScreen splashScreenController)
        {
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.BroadCast], "maintenance_warning", (node) =>
            {
                OnMaintenanceWarning(node, dataController);
            });

            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.BroadCast], "maintenance_started", (node) =>
            {
                OnMaintenanceStarted(popupController);
            });

            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.BroadCast], "maintenance_finished", (node) =>
            {
                // The splash is made after the bundles are loaded, later than this subscription.
                OnMaintenanceFinished(dataController, _splashScreen);
            });

            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Private], "update_mark_counters", OnMarkCountersUpdateEventRecieved);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Private], "stadium_building_upgraded", OnBuildingUpgradedNotification);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Private], "training_finished", OnTrainingFinishedNotification);

            _websocket.RefreshController();
        }

        /// <summary>
        /// Requests the training slots again and sets SlotsUpdated when they arrive, whatever state
        /// is active.
        /// </summary>
        private void OnTrainingFinishedNotification(JSONNode jsonNode)
        {
            string contextName = _stateManager.ActiveState.Name;
            if (string.Equals(contextName, "TrainingRoot") == true)
            {
                _dataController.Training.GetTrainingSlots( slots => { _dataController.Training.SlotsUpdated = true; }, null, true);
            }
            else
            {
                _dataController.Training.GetTrainingSlots(slots => { _dataController.Training.SlotsUpdated = true; }, null, true);
            }
        }

        /// <summary>
        /// Reads buildingInfo.name from the payload. "Hospital" clears the cached fitness and
        /// morale slot lists. "Training Camp" requests the training slots again. Any other name is
        /// ignored.
        /// </summary>
        private void OnBuildingUpgradedNotification(JSONNode jsonNode)
        {
            JSONNode buildingInfoNode = JsonDeserializationHelper.GetChildNode(jsonNode, "buildingInfo");
            string buildingInfoName = JsonDeserializationHelper.GetsReferenceType<string>(buildingInfoNode, "name");
            switch (buildingInfoName)
            {
                case "Hospital":
                    _dataController.Hospital.FitnessSlotItems = null;
                    _dataController.Hospital.MoraleSlotItems = null;
                    break;
                case "Training Camp":
                    _dataController.Training.GetTrainingSlots(slots => { _dataController.Training.SlotsUpdated = true; }, null, true);
                    break;
            }
        }

        /// <summary>
        /// Parses the payload, stores the counters on the user data, then passes them to the mail,
        /// game menu or finance screen if that one is active. The casts assume the state with that
        /// name is of the matching type.
        /// </summary>
        private void OnMarkCountersUpdateEventRecieved(JSONNode jsonNode)
        {
            string serverResponseString = jsonNode.ToString();
            ServerApiData.UpdateMarkCounters updateMarkCounters = (ServerApiData.UpdateMarkCounters)_requestSerializer.Deserialize(typeof(ServerApiData.UpdateMarkCounters), serverResponseString);
            _dataController.User.MarkCountersInfo = updateMarkCounters.MarkCountersInfo;

            string contextName = _stateManager.ActiveState.Name;
            if (string.Equals(contextName, "MailRoot") == true)
            {
                ((MailRootState)_stateManager.ActiveState).UpdateMarkCounters(updateMarkCounters);
            }
            // The game menu's root state is GameMenuState; its counters are on its GameMenuUI substate.
            GameMenuUIState gameMenuUI = FindObjectOfType<GameMenuUIState>();
            if (string.Equals(contextName, "GameMenu") == true && gameMenuUI != null)
            {
                gameMenuUI.UpdateMarkCounters(updateMarkCounters);
            }
            if (string.Equals(contextName, "FinanceRoot") == true)
            {
                ((FinanceRootState)_stateManager.ActiveState).UpdateMarkCounters(updateMarkCounters);
            }
        }

        /// <summary>
        /// Always stores the maintenance data, but shows the warning only while no match is
        /// running.
        /// </summary>
        private void OnMaintenanceWarning(JSONNode data, IUserGameData dataController)
        {
            dataController.Maintenance = JsonDeserializationHelper.GetsReferenceType<MaintenanceData>(data);
            if (dataController.Match.IsMatchStarted == false)
            {
                _maintenance.ShowWarning(true);
            }
        }

        /// <summary>
        /// OnClientVersionUpdateError calls this with null, which falls back to _popupController.
        /// Because of the MaintenanceEnabled guard, repeat calls do nothing until
        /// OnMaintenanceFinished clears the flag. Only the game and private channels are dropped,
        /// so broadcasts such as "maintenance_finished" still arrive. The popup's callback does
        /// nothing.
        /// </summary>
        public void OnMaintenanceStarted(IPopup popupController)
        {
            if(_maintenance != null)
            {
                _maintenance.ShowWarning(false);
            }

            if (popupController == null)
            {
                popupController = _popupController;
            }

            if (_dataController.MaintenanceEnabled)
            {
                return;
            }
            _dataController.MaintenanceEnabled = true;
            _websocket.Unsubscribe(_websocket[EWebSocketEventType.Game]);
            _websocket.Unsubscribe(_websocket[EWebSocketEventType.Private]);
            popupController.ShowMessageBox(ENotificationType.MaintenancePopup,
                type => {
                },
                string.Empty,
                string.Empty,
                new object[] { EMaintenanceScreenType.MaintenanceMode});
        }

        /// <summary>
        /// Clears the maintenance flag and data, then shows the level splash, whose callback pushes
        /// LoginSceneState to log in again.
        /// </summary>
        private void OnMaintenanceFinished(IUserGameData dataController, ISplashScreen splashScreen)
        {
            dataController.MaintenanceEnabled = false;
            dataController.Maintenance = null;
            splashScreen.ShowLevelSplashScreen(() => _stateManager.PushState<LoginSceneState>(), false);
            _maintenance.ShowWarning(false);
        }

        /// <summary>
        /// Bundles count as downloaded when the file Bundles/Bundles exists under the same base
        /// path InitializeAssetBundles uses.
        /// </summary>
        private bool IsAssetsDownloaded()
        {
            string filePath = Application.persistentDataPath;
            if (Application.platform == RuntimePlatform.Android)
            {
               filePath = Constants.GetAndroidPath();
            }
            filePath += "/Bundles/Bundles";
            if (File.Exists(filePath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only when a stored BundleVersion exists and equals serverVersion.
        /// </summary>
        private bool IsValidBundleVersion(int serverVersion)
        {
            if (!PlayerPrefs.HasKey("BundleVersion")) return false;
            int bundleVersion = PlayerPrefs.GetInt("BundleVersion");

            return serverVersion == bundleVersion;
        }

        /// <summary>
        /// A supported client goes on to fetch the bundle list. An unsupported one gets a listener
        /// object, the alert handlers and a native alert. Both alert results end the app.
        /// </summary>
        private void OnClientVersionUpdated(ServerApiData.GetClientVersion clientVersion)
        {
            if (clientVersion.Version.IsClientVersionSupported)
            {
                _dataController.Authentication.GetAssetBundleInfo(OnAssetBundleInfoUpdated, OnBundleUpdateError);
            }
            else
            {
                GameObject go = new GameObject(cNativeAlertListenerTransformName);
                go.AddComponent<NativeAlertListener>();
                NativeAlertListener.onFinish += OnAlertFinish;
                NativeAlertListener.onCancel += OnAlertCancel;
                ShowUpdateWindow(clientVersion.Version.VersionSupportMessage);
            }
        }

        private void ShowUpdateWindow(string message)
        {
            // Shown through the Android native alert with Update and Exit buttons.
            NativeAlert.AndroidNativeAlert.ShowAlert(cUnsupportedVersionTitle, message, cUpdateAppButtonTitle, cExitButtonTitle);
        }

        /// <summary>
        /// Update opens the store page and then quits through OnAlertCancel. Any other button just
        /// quits.
        /// </summary>
        private void OnAlertFinish(string clickedBtn)
        {

            if (clickedBtn == cUpdateAppButtonTitle)
            {
                Application.OpenURL(cLinkToPlayMarket);
            }
            OnAlertCancel();
        }

        /// <summary>
        /// On Android the process is killed directly; on other platforms Application.Quit is used.
        /// </summary>
        private void OnAlertCancel()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            else
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// Runs the check as a coroutine on this object and reports the result to
        /// OnConnectionChecked.
        /// </summary>
        private void ProcessConnectionCheck()
        {
            StartCoroutine(ConnectionChecker.CheckInternetConnection(this, OnConnectionChecked));
        }

        /// <summary>
        /// A failed client version request is handled the same way as maintenance starting.
        /// </summary>
        private void OnClientVersionUpdateError(RequestErrorData requestErrorData)
        {
            OnMaintenanceStarted(null);
        }

        /// <summary>
        /// Offline shows the connection-lost popup. Its callback runs the check again for any
        /// button, so startup keeps retrying until a connection is found.
        /// </summary>
        private void OnConnectionChecked(bool isAvailable)
        {
            if (isAvailable)
            {
                _websocket.Activate(OnWebsocketActivated);
            }
            else
            {
                _popupController.ShowMessageBox(ENotificationType.ConnectionLostPopup, 
                    type =>
                    {
                        ProcessConnectionCheck();
                    },
                    string.Empty,
                    string.Empty,
                    new object[] {true});
            }

        }

        /// <summary>
        /// Sends the version request and then subscribes to the websocket events in the same call.
        /// </summary>
        private void OnWebsocketActivated()
        {
            _dataController.Authentication.GetClientVersion(OnClientVersionUpdated, OnClientVersionUpdateError);
            RegisterMaintenanceStateEvents(_dataController, _popupController, _splashScreen);
        }

        /// <summary>
        /// Used when bundles were on disk at start: initializes the bundles, builds the dependent
        /// services, then shows the scene splash.
        /// </summary>
        private IEnumerator LoadAssetBundleManager(GameObject serviceRoot)
        {
            yield return StartCoroutine(InitializeAssetBundles());
            InitDependencies(serviceRoot);
            _splashScreen.ShowSceneSplashScreen();
        }

        private static void SetKeychainValue(string key, string value)
        {
        }

        /// <summary>
        /// Saves deviceUniqueIdentifier to PlayerPrefs right away so GetDeviceId can find it later.
        /// </summary>
        private static string GenerateDeviceId()
        {
            var deviceId = SystemInfo.deviceUniqueIdentifier;
            PlayerPrefs.SetString(_deviceIdKeyName, deviceId);
            PlayerPrefs.Save();
            SetKeychainValue(_deviceIdKeyName, deviceId);
            return deviceId;
        }

        /// <summary>
        /// Ignores the key and returns deviceUniqueIdentifier.
        /// </summary>
        private static string GetDeviceIdentifier(string key)
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        /// <summary>
        /// Set in Start.
        /// </summary>
        public static AppRoot Instance { get; private set; }
        #endregion
    }
}
