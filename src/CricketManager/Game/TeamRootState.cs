/*
 * Root state of the team section, which shows one of three UI scenes (info, players, strategy),
 * each tied to a substate type and its arguments. OnPush reads the back state, player id and start
 * flag. The level behaviour then registers substates and a start callback; that callback waits
 * until every UI scene exists, hides the splash, opens the start scene and maps substate types to
 * scene behaviours. Each later switch first lets the current scene's behaviour finish, then
 * deactivates it, sets the new substate and activates the new scene. Leaving animates the UI out,
 * finishes the scene and pushes the back state behind a splash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class TeamRootState : CricketManagerState, ISubSceneSwitcher
    {
        private const string cBaseLevelScene = "TeamRoot";
        private const string cTeamInfoScene = "TeamInfo";
        private const string cTeamPlayersScene = "TeamPlayers";
        private const string cTeamStrategyScene = "TeamStrategy";
        private const float cAnimationTime = 0.5f;
        private const int cDefaultTeamId = -1;

        /// <summary>
        /// Returned to when leaving the section; replaced by any Type argument in OnPush.
        /// </summary>
        private System.Type _backScene = typeof(GameMenuState);
        /// <summary>
        /// Maps a scene name to its substate type plus the arguments passed to SetState when that
        /// scene opens.
        /// </summary>
        private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
        private Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors;
        private string _currentUiScene;
        private IGraphicController _graphicController;
        private ISplashScreen _splashScreen;
        private IPlayerModelRegionManager _playerModelRegionManager;
        private string _startScene = cTeamInfoScene;
        private bool _openTeamInfoAtStart;

        public TeamRootState()
        {
        }

        public void SendParams(params object[] objs)
        {
        }

        /// <summary>
        /// Index 0 opens team info only after stadium info loads for id -1, behind a splash. If the
        /// request fails, a message box shows and the scene stays as it was. Other indices switch
        /// at once through StateUiScenes.
        /// </summary>
        public void SwitchToScene(int sceneIndex)
        {
            if (sceneIndex == 0)
            {
                SplashScreen.ShowSceneSplashScreen(string.Empty, null);

                UserGameDataController.UserFinance.GetStadiumInfo
                    (cDefaultTeamId, (info) => OnStadiumInfoUpdated(sceneIndex), OnRequestFailed);
            }
            else
                SwitchToScene(StateUiScenes[sceneIndex]);
        }

        public void SwitchToPreviousScene()
        {
        }

        public void OnSceneStarted(Action callback = null)
        {
            CheckScene(
                () =>
                {
                    _splashScreen.HideLevelSplashScreen(
                        () =>
                        {
                            SceneInitialized = true;

                            SwitchToScene(_startScene);

                            ShowFadingScreenEffect(true, cAnimationTime);
                            _graphicController.LoadGraphicLevel();

                            // Filled after the first switch, which does not need it: with no
                            // current scene, that switch runs its callback directly.
                            _sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>()
                            {
                                {typeof (TeamInfoState), GetSceneBehaviour<TeamInfoBehaviour>()},
                                {typeof (TeamPlayersState), GetSceneBehaviour<TeamPlayersBehaviour>()},
                                {typeof (TeamStrategyState), GetSceneBehaviour<TeamStrategyBehaviour>()}
                            };

                            GetLevelBehaviour<TeamRootBehaviour>().StartScene();
                        });
                });
        }

        public void SwitchToScene(string sceneName, params object[] args)
        {
            if (_currentUiScene == sceneName)
                return;

            // Performs the actual switch. _currentUiScene changes only here, so a repeated call
            // made before the old scene finishes still sees the old name.
            Action callback = 
                () =>
                {
                    if (!string.IsNullOrEmpty(_currentUiScene))
                    {
                        var scene = SceneManager.GetScene(_currentUiScene);

                        if (scene != null)
                            scene.SetActive(false);
                    }

                    // Throws if sceneName was not registered by AddSubstates.
                    _substateManager.SetState(_subStates[sceneName].Key, _subStates[sceneName].Value);

                    var newScene = SceneManager.GetScene(sceneName);

                    if (newScene != null)
                        newScene.SetActive(true);

                    _currentUiScene = sceneName;
                };

            // While a scene is showing, the switch waits for its behaviour's FinishScene callback;
            // with none, as on the first call, it happens immediately.
            if (!string.IsNullOrEmpty(_currentUiScene))
            {
                var sceneFinisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;

                if (sceneFinisher != null)
                    sceneFinisher.FinishScene(callback);
            }
            else
            {
                callback();
            }
        }

        /// <summary>
        /// Needs a current scene, since it looks up that scene's behaviour. The back button shrinks
        /// and the panel slides right, and then the scene is finished. Only after that do the
        /// splash show and the back state get set, while models unload and ICommonRoot is disposed
        /// right away without waiting for the finish.
        /// </summary>
        public void SwitchToMainMenu(GameObject panel, GameObject backButton)
        {
            var sceneFinisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;

            AnimationController.ScaleObject(backButton, cAnimationTime, false, false, null);
           
            AlternativeAnimation.MoveObjectOutOfScreen
                (panel, cAnimationTime, UiAnimationController.EMoveDirection.RIGHT,
                () =>
                 {
                    if (sceneFinisher != null)
                    {
                        sceneFinisher.FinishScene(() =>
                         {
                            _splashScreen.ShowLevelSplashScreen(() => _stateManager.SetState(_backScene),true);
                         });

                        if (_playerModelRegionManager != null)
                        {
                            _playerModelRegionManager.UnloadModels();
                            ResolveDependency<ICommonRoot>().Dispose();
                        }
                    }
                 });
        }

        /// <summary>
        /// PlayerId is captured at this point, so OnPush must already have run. TeamPlayersState
        /// takes the int among these arguments as its player id.
        /// </summary>
        public void AddSubstates(GameObject teamButton, GameObject strategyButton)
        {
            _subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();

            AddSubState(cTeamInfoScene, typeof (TeamInfoState), this, teamButton, strategyButton);
            AddSubState(cTeamPlayersScene, typeof (TeamPlayersState), this, AnimationController, string.Empty, PlayerId);
            AddSubState(cTeamStrategyScene, typeof (TeamStrategyState), this, AnimationController, string.Empty);
        }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();

            UserGameDataController = ResolveDependency<IUserGameData>();
            _splashScreen = ResolveDependency<ISplashScreen>();
            AlternativeAnimation = ResolveDependency<IUiAnimationAlternative>();
            _graphicController = ResolveDependency<IGraphicController>();
            _playerModelRegionManager = ResolveDependency<IPlayerModelRegionManager>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            if (AnimationController == null)
                AnimationController = GameControllerRoot.InitializeUiAnimationController(gameObject);

            foreach (object arg in args)
            {
                if (arg is Type)
                    _backScene = arg as Type;

                if (arg is int)
                    PlayerId = (int) arg;

                if (arg is bool)
                    _openTeamInfoAtStart = (bool) arg;
            }

            // A true flag starts on the players scene and keeps the pushed id; otherwise the info
            // scene opens and PlayerId is reset to -1. Pushing (7, true) gives TeamPlayers and 7,
            // while pushing just 7 gives TeamInfo and -1.
            _startScene = _openTeamInfoAtStart ? cTeamPlayersScene : cTeamInfoScene;
            PlayerId = _openTeamInfoAtStart ? PlayerId : cDefaultTeamId;

            ParentStateSwitcher = _stateManager;
            // The order matches the tab indices used by SwitchToScene(int): 0 is info, 1 is
            // players and 2 is strategy.
            StateUiScenes = new[] {cTeamInfoScene, cTeamPlayersScene, cTeamStrategyScene};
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
        /// Rechecks every frame until no listed scene is missing. The callback therefore runs one
        /// frame later at the earliest, and not at all while any scene stays absent.
        /// </summary>
        private IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
        {
            bool loaded = false;
            
            while (!loaded)
            {
                loaded = true;

                foreach (string scene in scenes)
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

        private void OnRequestFailed(RequestErrorData requestErrorData)
        {
            _appTools.MessageBox(requestErrorData.ErrorDescription);
            SplashScreen.HideSceneSplashScreen(null);
        }

        /// <summary>
        /// Runs only when the stadium request succeeds; the switch itself may still wait until the
        /// current scene finishes.
        /// </summary>
        private void OnStadiumInfoUpdated(int sceneIndex)
        {
            SwitchToScene(StateUiScenes[sceneIndex]);

            SplashScreen.HideSceneSplashScreen(null);
        }

        public IUiAnimation AnimationController { get; private set; }
        public IUserGameData UserGameDataController { get; private set; }

        public string[] StateUiScenes { get; private set; }

        public override string Name { get { return cBaseLevelScene; } }

        public bool SceneInitialized { get; private set; }

        public IPdaStateSwitcher ParentStateSwitcher { get; private set; }

        public Camera LevelOverlayCamera { get; set; }

        public IUiAnimationAlternative AlternativeAnimation { get; set; }

        public int PlayerId { get; private set; }
    }
}
