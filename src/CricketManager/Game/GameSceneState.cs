/*
 * Runs the in-game scene for a match, a highlight replay or a tutorial: it switches between UI
 * sub-scenes and, for matches, drives the loop that runs once per over. OnPush reads the game type
 * from args[0] and registers sub-states by scene name. SetListOfPlayers fetches fielding
 * strategies if they are missing and then starts InitializeGameMode, which builds a GameModeRoot
 * and calls OnSceneStarted when that finishes. OnSceneStarted waits for the UI scenes to load,
 * maps sub-state types to their scene behaviours and loads the stadium prefabs. For a match it
 * then sets _initialFlowStarted, and Update starts MatchFlowCoroutine from that flag; each pass of
 * that coroutine shows a calculating popup, waits for server sync data, shows the over summary,
 * waits out the settings timer and checks for the end of the match.
 */
using Cricket;
using Cricket.Messaging;
using static CricketManager.Game.Helper;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using static CricketManager.Game.ServerApiData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
    public class GameSceneState : CricketManagerState, ISubSceneSwitcher
    {
        #region Consts

        /// <summary>
        /// Seconds left on the settings timer at which the per-over wait loop stops; below it the
        /// countdown flag is set, so with 2.5 s left a countdown is shown.
        /// </summary>
        private const int cCountDownTime = 3;
        /// <summary>
        /// Seconds the calculating popup stays open in InitOverData before it closes and the match
        /// state becomes InGame.
        /// </summary>
        private const float cCalculationScreenTimer = 2f;

        private const string cStadiumMeshesAssetPath = "meshes/prefabs/buildings/stadiuminside";
        /// <summary>
        /// Filled with a 1-based index, so a stadium of level 3 loads Stadium_lvl_1, Stadium_lvl_2
        /// and Stadium_lvl_3, stacked on one pivot.
        /// </summary>
        private const string cStadiumPrefabNameFormat = "Stadium_lvl_{0}";

        #endregion

        #region Fields

        /// <summary>
        /// Maps a UI scene name to the sub-state type and the leading constructor args used when
        /// switching to it; filled by AddSubState, whose Dictionary.Add throws if a name is
        /// registered twice.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<Type, object[]>> _subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();

        /// <summary>
        /// Name of the UI scene that is currently active; null until the first switch, and
        /// SwitchToScene skips finishing a scene while it is empty.
        /// </summary>
        private string _currentUiScene;
        private CameraControl _cameraControl;
        private IGamePlay _gamePlay;
        private ICommonRoot _commonRoot;
        private LastOverItem _overData;
        private MatchStatisticsData _matchStats;
        private Type _backScene;
        private Coroutine _matchFlowCoroutine;
        /// <summary>
        /// Set once the stadium is built in Match mode; Update starts the match flow from it.
        /// </summary>
        private bool _initialFlowStarted;
        private IPlayerModelRegionManager _modelRegionManager;
        private GameModeRoot _gameModeRoot;
        private InningsResultData _inningsResultData;
        /// <summary>
        /// Index into _gamePlay.ThrowStates advanced by SetNextState; reset to 0 each time a
        /// previous over is replayed.
        /// </summary>
        private int _currentStateIndex;
        /// <summary>
        /// Counts passes of the match loop; it is zero on the first pass, so no previous over is
        /// replayed then.
        /// </summary>
        private int _currentOver;
        /// <summary>
        /// Maps a sub-state type to its scene behaviour; it is rebuilt in OnSceneStarted and used
        /// to find an ISceneFinisher on the current scene.
        /// </summary>
        private Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>();

        public ISoundsController SoundsController
        {
            get;
            private set;
        }

        public IPopup PopupController
        {
            get;
            private set;
        }

        /// <summary>
        /// Set to the current UTC time by TimerStarter, which InitializeMatch hands to
        /// OverSummaryState as its callback.
        /// </summary>
        public DateTime StartTimerDate
        {
            get;
            private set;
        }

        public EGameType GameType
        {
            get;
            private set;
        }

        public IWebSocketRequests WebsocketConnection
        {
            get;
            private set;
        }

        public IUiAnimation UiAnimationController
        {
            get;
            private set;
        }

        public IUserSettings UserSettings
        {
            get;
            private set;
        }

        /// <summary>
        /// UI scene names for the current game type, set at the end of OnPush; SceneLoadingWaiter
        /// waits for all of them, and SwitchToScene(int) indexes into this array.
        /// </summary>
        public string[] StateUiScenes
        {
            get;
            private set;
        }

        public override string Name
        {
            get
            {
                return "GameScene";
            }
        }

        public IPdaStateSwitcher ParentStateSwitcher
        {
            get;
            private set;
        }

        public IUserGameData UserGameDataController
        {
            get;
            private set;
        }

        public IResourcesManager ResourcesManager
        {
            get;
            private set;
        }

        public Camera LevelOverlayCamera
        {
            get;
            private set;
        }

        #endregion

        #region Methods

        #region ISubSceneSwitcher implementation

        public void SendParams(params object[] objs)
        {

        }

        public void SetCamera(Camera sceneCamera)
        {
            LevelOverlayCamera = sceneCamera;
        }

        /// <summary>
        /// No bounds check: an index outside StateUiScenes throws.
        /// </summary>
        public void SwitchToScene(int sceneIndex)
        {
            SwitchToScene(StateUiScenes[sceneIndex]);
        }

        #endregion

        /// <summary>
        /// Once every UI scene has loaded, this fades the screen, puts gameplay into
        /// final-celebration idle at once, builds the behaviour map and starts loading the stadium.
        /// </summary>
        public void OnSceneStarted()
        {
            CheckScene(() =>
            {
                ShowFadingScreenEffect(true, 0.1f);
                _gamePlay.InitializeGameState();
                var args = new object[] { null, EStateTransitionType.Immidiate };
                _gamePlay.SetSubState(EPlayGameSubStates.EFinalCelebrationIdle, args);
                // Must be filled before any switch away from a current scene, since SwitchToScene
                // and FinishCurrentScene look up behaviours here by type and throw on a missing
                // key.
                _sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>()
                {
                    { typeof(ReplayUIState), GetSceneBehaviour<ReplayUIBehaviour>() },
                    { typeof(OverSummaryState), GetSceneBehaviour<OverSummaryBehaviour>() },
                    { typeof(OverStrategyState), GetSceneBehaviour<OverStrategyBehaviour>() },
                    { typeof(SettingsState), GetSceneBehaviour<SettingsBehaviour>() },
                    { typeof(TutorialScreenGameState), GetSceneBehaviour<TutorialScreenGameBehaviour>() }
                };

                StartCoroutine(InitializeStadiumBuilding());
            });
        }

        /// <summary>
        /// A switch to the active scene is ignored, except for ReplayUI and OverSummary, which can
        /// be entered again, so the match loop reopens the over summary on every over. The
        /// registered args come first and the caller's args are appended: OverSummary, registered
        /// with {this, callback}, gets {this, callback, x} from SwitchToScene("OverSummary", x).
        /// </summary>
        public void SwitchToScene(string sceneName, params object[] args)
        {
            if (_currentUiScene == sceneName && sceneName != "ReplayUI" && sceneName != "OverSummary")
            {
                return;
            }

            // Hides the old scene, sets the new sub-state and shows the new scene. _currentUiScene
            // changes only when this runs, so a finisher that delays the callback keeps the old
            // name current until then.
            Action callback = () =>
            {
                if (!string.IsNullOrEmpty(_currentUiScene))
                {
                    GameObject oldUi = SceneManager.GetScene(_currentUiScene);
                    if (oldUi != null)
                    {
                        oldUi.SetActive(false);
                    }
                }

                // The indexer throws for a name with no registered sub-state; for example,
                // OverSummary is registered only for matches.
                var finalArgs = new List<object>(_subStates[sceneName].Value);

                if (args != null)
                {
                    finalArgs.AddRange(args);
                }

                _substateManager.SetState(_subStates[sceneName].Key, finalArgs.ToArray());

                GameObject newUi = SceneManager.GetScene(sceneName);
                if (newUi != null)
                {
                    newUi.SetActive(true);
                }

                _currentUiScene = sceneName;
            };

            // The current scene is finished before the switch, and the switch happens in its
            // callback. If the current behaviour is not an ISceneFinisher, the callback runs at once.
            if (!string.IsNullOrEmpty(_currentUiScene))
            {
                // The current scene's sub-state type selects its behaviour, which decides whether
                // the finish step is asynchronous.
                var destroyable = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
                if (destroyable != null)
                {
                    destroyable.FinishScene(callback);
                }
                else
                {
                    callback();
                }
            }
            else
            {
                callback();
            }
        }

        public void SwitchToPreviousScene()
        {
            
        }

        /// <summary>
        /// Passed to OverSummaryState as a callback, so that state decides when StartTimerDate is
        /// stamped.
        /// </summary>
        public void TimerStarter()
        {
            StartTimerDate = DateTime.UtcNow;
        }

        public void Update()
        {
            // Number keys 0 to 9 force the gameplay sub-state with the same numeric value, with an
            // immediate transition.
            for (int i = 0; i < 10; i++)
            {
                if (Input.GetKeyDown(KeyCode.Alpha0 + i))
                {
                    _gamePlay.SetSubState((EPlayGameSubStates)i, new object[] { null, EStateTransitionType.Immidiate });
                }
            }

            if (_cameraControl != null)
            {
                _cameraControl.Update();
            }

            // Because the coroutine handle is stored, the match flow starts only once, on the
            // first frame after the stadium is ready.
            if (_initialFlowStarted && _matchFlowCoroutine == null)
            {
                _matchFlowCoroutine = StartCoroutine(MatchFlowCoroutine());
            }
        }

        /// <summary>
        /// The state change runs in the splash callback, so the menu is set only after the splash
        /// is shown.
        /// </summary>
        public void LoadGameMenuState()
        {
            Action action = () =>
            {
                _stateManager.SetState<GameMenuState>();
            };
            SplashScreen.ShowLevelSplashScreen(action, false);
        }

        /// <summary>
        /// Stores the innings data for InitializeGameMode. If strategies are missing, they are
        /// requested first and the game mode starts from OnStrategiesUpdated; on failure
        /// OnRequestFailed shows the error and the game mode is not started.
        /// </summary>
        public void SetListOfPlayers(InningsResultData inningsResultData)
        {
            _inningsResultData = inningsResultData;

            if (UserGameDataController.FieldingStrategies == null || UserGameDataController.SelectedFielderStrategy == null)
            {
                UserGameDataController.Game.UpdateFieldingStrategies(OnStrategiesUpdated, OnRequestFailed);
            }
            else
            {
                StartCoroutine(InitializeGameMode());
            }
        }

        /// <summary>
        /// Creates the CameraControl that Update ticks each frame and the in-game camera, and
        /// stores both in the innings data so the game mode can reach them.
        /// </summary>
        public void SetTransitions(Camera gameCamera, Transform lookPointHolder, 
                                   InningsResultData inningsResultData)
        {
            _cameraControl = new CameraControl(gameCamera);
            inningsResultData.CameraControl = _cameraControl;

            var inGameCamera = CameraMovementFabric.CreateInGameCamera(gameCamera,
                                                                       inningsResultData.NearWicketCamera, 
                                                                       lookPointHolder,
                                                                       _commonRoot);
            inningsResultData.InGameCamera = inGameCamera;
        }

        /// <summary>
        /// If stadium info is missing, it is requested, this run ends and the coroutine restarts in
        /// the callback. Otherwise one prefab per level is loaded and placed on the pivot; level 0
        /// loads nothing, and an asset that fails to load is skipped.
        /// </summary>
        public IEnumerator InitializeStadiumBuilding()
        {
            Transform pivot = GetLevelBehaviour<GameSceneBehaviour>().StadiumLevelsPivotPoint;

            // The restart relies on the request having filled StadiumInfo; the callback ignores
            // its info argument.
            if (UserGameDataController.StadiumInfo == null)
            {
                UserGameDataController.Stadium.GetStadiumBuildingInfo(false, (GetStadiumInfo info) =>
                {
                    StartCoroutine(InitializeStadiumBuilding());
                });

                yield break;
            }

            SplashScreen.ShowLevelSplashScreen(null);
            int stadiumLevel = UserGameDataController.StadiumInfo.Level;

            for (int i = 0; i < stadiumLevel; i++)
            {
                var loadOperation = ResourcesManager.LoadOperation<GameObject>();
                int stadiumIndex = i + 1;
                string assetName = string.Format(cStadiumPrefabNameFormat, stadiumIndex);
                yield return loadOperation.GetAsset(cStadiumMeshesAssetPath, assetName);

                if (loadOperation.LoadedAsset != null)
                {
                    // The local transform is reset so every level's mesh sits exactly on the
                    // pivot.
                    GameObject stadiumObject = Instantiate(loadOperation.LoadedAsset);
                    stadiumObject.transform.parent = pivot;
                    stadiumObject.transform.localPosition = Vector3.zero;
                    stadiumObject.transform.localScale = Vector3.one;
                    stadiumObject.transform.localEulerAngles = Vector3.zero;
                }
            }

            SplashScreen.HideLevelSplashScreen();

            // A match only raises the flag that Update acts on, while Highlight and Tutorial open
            // their single UI scene directly; other game types do nothing here.
            switch (GameType)
            {
                case EGameType.Match:
                    {
                        _initialFlowStarted = true;
                    }
                    break;
                case EGameType.Highlight:
                    {
                        SwitchToScene("ReplayUI");
                        break;
                    }
                case EGameType.Tutorial:
                    {
                        SwitchToScene("TutorialScreenGame");
                        break;
                    }
            }

        }

        /// <summary>
        /// With a splash screen, the parent switch is deferred to the splash callback; without one,
        /// it happens at once with the same args.
        /// </summary>
        public void SwitchState<T>(bool showSplashScreen, params object[] args) where T : CricketManagerState
        {
            if (showSplashScreen)
            {
                Action action = () =>
                {
                    ParentStateSwitcher.SetState<T>(args);
                };
                SplashScreen.ShowLevelSplashScreen(action, false);
            }
            else
            {
                ParentStateSwitcher.SetState<T>(args);
            }
        }

        /// <summary>
        /// Disposes the game mode and the replay UI behaviour; the field is cleared, so a later
        /// InitializeGameMode builds a fresh root.
        /// </summary>
        public void DisposeGameModeRoot()
        {
            _gameModeRoot.Dispose();
            _gameModeRoot = null;
            GetSceneBehaviour<ReplayUIBehaviour>().Dispose();
        }

        /// <summary>
        /// args[0] must be an EGameType. For Highlight, args[1] to args[3] are the LastOverItem,
        /// MatchStatisticsData and back-scene Type; for Tutorial, args[1] and args[2] go to the
        /// tutorial state. Settings is registered for every type.
        /// </summary>
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            if (UiAnimationController == null)
            {
                UiAnimationController = GameControllerRoot.InitializeUiAnimationController(gameObject);
            }

            GameType = (EGameType)args[0];

            // Scenes whose loading is awaited before the scene starts; they are listed whether or
            // not a sub-state is registered for them, so a tutorial also waits for OverSummary.
            var states = new List<string>()
            {
                "ReplayUI",
                "Settings",
                "OverSummary",
                "OverStrategy",
            };

            switch (GameType)
            {
                case EGameType.Match:
                    {
                        InitializeMatch();
                        break;
                    }
                case EGameType.Highlight:
                    {
                        InitializeHighlight(args);
                        break;
                    }
                case EGameType.Tutorial:
                    {
                        states.Add("TutorialScreenGame");
                        InitializeTutorial(args);
                        break;
                    }
            }

            UserGameDataController.Match.IsMatchStarted = false;
            ParentStateSwitcher = _stateManager;
            AddSubState("Settings", typeof(SettingsState), new object[] { this });
            StateUiScenes = states.ToArray();
        }

        /// <summary>
        /// Resolves the services used later; ParentStateSwitcher is set here and set again in
        /// OnPush.
        /// </summary>
        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            ParentStateSwitcher = _stateManager;
            UserSettings = ResolveDependency<IUserSettings>();
            UserGameDataController = ResolveDependency<IUserGameData>();
            SoundsController = ResolveDependency<ISoundsController>();
            _gamePlay = ResolveDependency<IGamePlay>();
            _commonRoot = ResolveDependency<ICommonRoot>();
            WebsocketConnection = ResolveDependency<IWebSocketRequests>();
            PopupController = ResolveDependency<IPopup>();
            _modelRegionManager = ResolveDependency<IPlayerModelRegionManager>();
            ResourcesManager = ResolveDependency<IResourcesManager>();
        }

        /// <summary>
        /// Hides the scene splash and shows the server's error description; the game mode is not
        /// initialized on this path.
        /// </summary>
        private void OnRequestFailed(RequestErrorData requestErrorData)
        {
            SplashScreen.HideSceneSplashScreen();
            string errorMessage = requestErrorData.ErrorDescription;
            _appTools.MessageBox(errorMessage);
        }

        private void OnStrategiesUpdated(FieldingStrategy fieldingStrategy)
        {
            StartCoroutine(InitializeGameMode());
        }

        /// <summary>
        /// Shows the splash, runs GameModeRoot initialization as a nested coroutine and calls
        /// OnSceneStarted only after it completes.
        /// </summary>
        private IEnumerator InitializeGameMode()
        {
            SplashScreen.ShowLevelSplashScreen(null);
            var resourcesManager = ResolveDependency<IResourcesManager>();
            _gameModeRoot = new GameModeRoot();
            IEnumerator initializationEnumerator = _gameModeRoot.InitializeGameMode(_inningsResultData,
                                                                                    _gamePlay,
                                                                                    _commonRoot,
                                                                                    UserGameDataController,
                                                                                    _modelRegionManager,
                                                                                    resourcesManager);
            yield return StartCoroutine(initializationEnumerator);
            OnSceneStarted();
        }

        /// <summary>
        /// Stores the replay inputs and registers ReplayUI with them, after this state and the game
        /// type.
        /// </summary>
        private void InitializeHighlight(object[] args)
        {
            _overData = (LastOverItem)args[1];
            _matchStats = (MatchStatisticsData)args[2];
            _backScene = (Type)args[3];
            AddSubState("ReplayUI", typeof(ReplayUIState),
                        new object[] { this, GameType, _overData, _matchStats, _backScene });
        }

        private void InitializeTutorial(object[] args)
        {
            AddSubState("TutorialScreenGame", typeof(TutorialScreenGameState), 
                        new object[] { this, args[1], args[2] });
        }

        /// <summary>
        /// Registers the three match scenes; OverSummary receives TimerStarter as its callback.
        /// </summary>
        private void InitializeMatch()
        {
            AddSubState("ReplayUI", typeof(ReplayUIState), new object[] { this, GameType });

            Action callback = TimerStarter;
            AddSubState("OverSummary", typeof(OverSummaryState), new object[] { this, callback});
            AddSubState("OverStrategy", typeof(OverStrategyState), new object[] { this });
        }

        private void AddSubState(string sceneName, Type stateType, params object[] args)
        {
            _subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
        }

        private void CheckScene(Action callback)
        {
            StartCoroutine(SceneLoadingWaiter(callback, StateUiScenes));
        }

        /// <summary>
        /// Checks every frame until SceneManager finds every named scene, then runs the callback.
        /// It yields at least one frame even when all scenes are already loaded, has no timeout,
        /// and with an empty list it runs the callback after one frame.
        /// </summary>
        private IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
        {
            bool loaded = false;

            while (!loaded)
            {
                loaded = true;

                foreach (var scene in scenes)
                {
                    if (SceneManager.GetScene(scene) == null)
                    {
                        loaded = false;
                    }
                }

                yield return null;
            }

            callback();
        }

        /// <summary>
        /// Unless the user left, it expires the current sync info, moves to the next one and copies
        /// its over data, timer end, innings, over and finished flag into the match, clears the
        /// four ready flags and marks the settings timer as started. The popup is then closed after
        /// a fixed delay.
        /// </summary>
        private IEnumerator InitOverData(InitializedMatchData match, IPopupWindow popup)
        {
            bool isUserLeftMatch = match.IsUserLeftMatch;

            if (!isUserLeftMatch)
            {
                match.CurrentSyncInfo.IsExpired = true;
                match.CurrentSyncInfo = match.GetNextSyncInfo();
                match.CurrentOverData = match.CurrentSyncInfo.OverData;
                match.SettingsTimerEnd = match.CurrentSyncInfo.TimerInfo.ClientEndTime;
                match.CurrentInning = match.CurrentOverData.CommonInfo.InningsPlayed;
                match.CurrentOver = match.CurrentOverData.CommonInfo.Over;
                match.IsMatchFinished = match.CurrentOverData.CommonInfo.IsMatchFinished;
                match.IsGuestReadyToMatch = false;
                match.IsGuestReadyToNextOver = false;
                match.IsHostReadyToMatch = false;
                match.IsHostReadyToNextOver = false;
                match.IsSettingsTimerStarted = true;
                match.PrintSyncList();
            }

            // The delay and the InGame state apply even when the user left.
            yield return new WaitForSeconds(cCalculationScreenTimer);
            popup.ClosePopup();
            match.State = EMatchState.InGame;
            yield break;
        }

        /// <summary>
        /// Builds a throw result from one delivery of the over. An out-of-range index is clamped to
        /// the last hit direction, so with 6 directions index 7 becomes 5; Runs and OverResults are
        /// read at the same clamped index, and with no hit directions the index becomes -1 and the
        /// read throws.
        /// </summary>
        public ThrowBallResult SetThrowResultFromOverData(OverData overData, int throwIndex)
        {
            ThrowBallResult result = new ThrowBallResult();
            result.BattingResult = new BattingResult();

            if (overData.HitDirections.Length <= throwIndex || throwIndex < 0)
            {
                Debug.LogError("Hit count is less than over results count!");
                throwIndex = overData.HitDirections.Length - 1;
            }

            result.BattingResult.Direction = overData.HitDirections[throwIndex];
            result.BattingResult.StrikerPlayerId = overData.StrikerId;
            result.BattingResult.NonStrikerPlayerId = overData.NonStrikerId;
            result.BattingResult.Result = EBatsmanHitResult.Hit;
            result.BattingResult.Runs = overData.Runs[throwIndex];

            result.BowlingThrowResult = new BowlingResult();
            // Only the no-ball and wide moments produce extras. Any other moment
            // leaves the default value.
            switch (overData.OverResults[throwIndex].KeyMoment.MomentType)
            {
                case ESpecialMoments.NoBall:
                    {
                        result.BowlingThrowResult.ExtraBall = EExtraBallType.NoBall;
                        break;
                    }
                case ESpecialMoments.WideBall:
                    {
                        result.BowlingThrowResult.ExtraBall = EExtraBallType.WideBall;
                        break;
                    }
            }

            result.FieldingResult = new FieldingResult();
            // Caught, RunOut and Stumped each set a fielding result; other moments keep the
            // default.
            switch (overData.OverResults[throwIndex].KeyMoment.MomentType)
            {
                case ESpecialMoments.Caught:
                    {
                        result.FieldingResult.Result = EFieldingResult.CatchMiss;
                        break;
                    }
                case ESpecialMoments.RunOut:
                    {
                        result.FieldingResult.Result = EFieldingResult.RunOut;
                        break;
                    }
                case ESpecialMoments.Stumped:
                    {
                        result.FieldingResult.Result = EFieldingResult.StumpOut;
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Passed as the completion callback of each throw sub-state, so states chain by
        /// themselves. With 4 throw states the index goes 1, 2 and 3, then 4 ends the chain in
        /// final-celebration idle.
        /// </summary>
        private void SetNextState()
        {
            _currentStateIndex++;
            Debug.LogWarning(_currentStateIndex + " of " + (_gamePlay.ThrowStates.Count - 1));
            if (_currentStateIndex < _gamePlay.ThrowStates.Count)
            {
                _gamePlay.SetSubState(_currentStateIndex,
                                      new object[] { new Action(SetNextState), EStateTransitionType.Mediumtime });
            }
            else
            {
                _gamePlay.SetSubState(EPlayGameSubStates.EFinalCelebrationIdle,
                                      new object[] { null, EStateTransitionType.Mediumtime });
            }
        }

        /// <summary>
        /// Loops once per over and leaves only through ProcessMatchExit when the match is finished
        /// or a user has left.
        /// </summary>
        private IEnumerator MatchFlowCoroutine()
        {
            InitializedMatchData match = DataController.Match.CurrentMatchData;
            var canSwitchToScene = false;
            bool canShowWaitScreen;
            var popupShown = false;
            var showCountDown = false;
            while (true)
            {
                match.State = EMatchState.SettingsTimer;
                canSwitchToScene = false;
                canShowWaitScreen = false;
                Action onPopupShown = () =>
                {
                    popupShown = true;
                };

                // If the game was paused, time is resumed and the settings screen is closed
                // through its back button before the popup is shown.
                if (Time.timeScale == 0)
                {
                    Time.timeScale = 1;
                    SettingsBehaviour behaviour = GetSceneBehaviour<SettingsBehaviour>();
                    if (behaviour != null)
                    {
                        behaviour.OnBackButtonClicked();
                    }
                }

                // Any button on the calculating popup lets the loop move on to the over summary.
                Action<ENotificationButtonType> boxCallback = (type) =>
                {
                    canSwitchToScene = true;
                };
                    
                // The popup gets the countdown flag left by the previous pass, which is false on
                // the first over.
                IPopupWindow popup = PopupController.ShowMessageBox(ENotificationType.CalculatingMatchPopup,
                                                                    boxCallback,
                                                                    string.Empty, 
                                                                    string.Empty,
                                                                    new object[]{ onPopupShown, showCountDown });
                // From the second over on, the last delivery of the previous over is replayed:
                // running coroutines are stopped, gameplay is reset to idle, throw states are set
                // for that delivery's key moment and the chain starts from EThrowIdle.
                if (_currentOver > 0)
                {
                    _currentStateIndex = 0;
                    this.ResolveDependency<ICommonRoot>().EndAllCoroutines();
                    _gamePlay.SetSubState(EPlayGameSubStates.EFinalCelebrationIdle, new object[] { null, EStateTransitionType.Immidiate });

                    OverData prevOverData = match.CurrentOverData;
                    // Only the last delivery of the over is replayed.
                    int lastStateIndex = prevOverData.OverResults.Length - 1;
                    _gamePlay.SetThrowStates(prevOverData.OverResults[lastStateIndex].KeyMoment.MomentType, true);

                    UserGameDataController.ThrowBallResult = SetThrowResultFromOverData(prevOverData, lastStateIndex);
                            _gamePlay.SetSubState(EPlayGameSubStates.EThrowIdle,
                                                new object[] { new Action(SetNextState), EStateTransitionType.Immidiate });
                }

                showCountDown = false;
                match.State = EMatchState.WaitingForOverData;
                Debug.LogWarning("\n\n\n\n\n\n-----------------" + match.State + "\n\n\n\n\n\n\n\n");
                // Waits until the next sync info has arrived and the popup reports that it is
                // shown, or until the user leaves.
                yield return new WaitWhile(() => !(match.GetNextSyncInfo() != null && popupShown) && !match.IsUserLeftMatch);
                yield return InitOverData(match, popup);
                popupShown = false;

                if (!match.IsUserLeftMatch)
                {
                    // Waits for a popup button, then one more second, before opening the over
                    // summary.
                    yield return new WaitUntil(() => canSwitchToScene);
                    yield return new WaitForSeconds(1);
                    SwitchToScene("OverSummary");
                    AppRoot.LogScreen("Change_strategy");
                    match.NextOver = match.CurrentSyncInfo.TimerOver;
                    match.State = EMatchState.SelectingStrategy;
                }

                _currentOver++;
                Debug.LogWarning("\n\n\n\n\n\n-----------------" + match.State + "\n\n\n\n\n\n\n\n");
                TimeSpan timer;
                // Recomputes the remaining settings time each frame. The loop ends when the user
                // leaves, both sides are ready, or the timer has started and 3 s or less remain;
                // with 10 s left and nobody ready, it runs until 3 s remain.
                do
                {
                    timer = match.SettingsTimerEnd - DateTime.UtcNow;
                    yield return null;
                }
                while (!match.IsUserLeftMatch &&
                       !match.IsReadyForNextOver &&
                       (!match.IsSettingsTimerStarted || timer.TotalSeconds > cCountDownTime));
                if (!match.IsUserLeftMatch)
                {
                    match.IsSettingsTimerStarted = false;
                    // If both sides are ready at 8 s, there is no countdown and the loop waits for
                    // the scene's finish callback; if the loop stops at 2.9 s, the countdown is
                    // flagged and the wait ends at once.
                    bool isCountDownEnable = (timer.TotalSeconds < cCountDownTime);

                    if (isCountDownEnable)
                    {
                        showCountDown = true;
                        FinishCurrentScene();
                        canShowWaitScreen = true;
                    }
                    else
                    {
                        Action callback = () => canShowWaitScreen = true;
                        FinishCurrentScene(callback);
                    }

                    match.State = EMatchState.WaitingTimer;
                    Debug.LogWarning("\n\n\n\n\n\n-----------------" + match.State + "\n\n\n\n\n\n\n\n");
                    yield return new WaitUntil(() => canShowWaitScreen);
                }

                // Any of these flags ends the loop after exit handling; otherwise the next over
                // starts.
                if (match.IsBothUsersLeft ||
                    match.IsMatchFinished ||
                    match.IsUserLeftMatch)
                {
                    Debug.LogWarning("\n\n\n\n\n\n-----------------Match is finished, processing finish\n\n\n\n\n\n\n\n");
                    yield return ProcessMatchExit(match);
                    yield break;
                }
            }
        }

        /// <summary>
        /// Same finish step as in SwitchToScene; it needs a current UI scene, because the lookup by
        /// a null name throws. A behaviour that is not a finisher has the callback passed to
        /// Helper.Callback.Invoke.
        /// </summary>
        private void FinishCurrentScene(Action callback = null)
        {
            var currentSceneType = _subStates[_currentUiScene].Key;
            var destroyable = _sceneBehaviors[currentSceneType] as ISceneFinisher;
            if (destroyable != null)
            {
                destroyable.FinishScene(callback);
            }
            else
            {
                Helper.Callback.Invoke(callback);
            }
        }

        /// <summary>
        /// Blocks the share popup, shows the splash and disposes the game mode. If the match really
        /// ended (finished, both left, or the user left against a bot or after the opponent left),
        /// it waits for the finished flag and requests statistics for the last match; otherwise it
        /// goes straight to the game menu.
        /// </summary>
        private IEnumerator ProcessMatchExit(InitializedMatchData match)
        {
            ResolveDependency<ISharePopup>().CanShowPopup = false;
            SplashScreen.ShowLevelSplashScreen(null);
             
            DisposeGameModeRoot();

            if (match.IsUserLeftMatch && (match.IsPlayingWithBot || match.IsOpponentLeft) 
                || match.IsBothUsersLeft || match.IsMatchFinished)
            {
                // Checks the flag every frame with no timeout.
                yield return new WaitUntil(() => match.IsMatchFinished);
                UserGameDataController.Statistics.GetMatchStatistics(UserGameDataController.Match.LastMatchId,
                                                                     OnMatchStatisticUpdated,
                                                                     OnMatchStatisticUpdateError);
            }
            else
            {
                ParentStateSwitcher.SetState<GameMenuState>();
            }
        }

        /// <summary>
        /// Clears the parent state stack, then opens statistics without a splash, with
        /// GameMenuState as the state to return to.
        /// </summary>
        private void OnMatchStatisticUpdated(MatchStatisticsData statisticsData)
        {
            ParentStateSwitcher.PopAll();
            SwitchState<GameStatisticsRootState>(false, statisticsData, typeof(GameMenuState));
        }

        /// <summary>
        /// When statistics can't be fetched, it falls back to the game menu behind a splash.
        /// </summary>
        private void OnMatchStatisticUpdateError(RequestErrorData errorData)
        {
            SwitchState<GameMenuState>(true);
        }

        #endregion
    }
}
