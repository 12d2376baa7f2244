/*
 * Runs the friends section as a state with UI sub-scenes: the friends list and settings. Each
 * scene name maps to a substate type and its base arguments. Switching scenes hides the old scene,
 * sets the substate and shows the new scene. When the current scene's behaviour is an
 * ISceneFinisher, this work waits until that scene has finished. Start-up waits until every scene
 * in StateUiScenes exists, hides the splash screen and then opens the friends list.
 * AddSceneSubstate must register the list before that happens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public class FriendsRootState : CricketManagerState, ISubSceneSwitcher
    {
        /// <summary>
        /// This is the target for SwitchToMainMenu. OnPush replaces it with the first push
        /// argument.
        /// </summary>
        private Type _backScene = typeof(GameMenuState);
        private const string cBaseLevelScene = "FriendsRoot";
        private const string cFriendsListScene = "FriendsList";
        private const float cAnimationTime = 1f;
        private const string cStartScene = cFriendsListScene;

        /// <summary>
        /// Maps a scene name to its substate type and the base arguments passed to that substate.
        /// </summary>
        private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;

        /// <summary>
        /// This map is keyed by substate type. It is filled only in ProcessSceneStart, so finisher
        /// lookups need start-up to have run.
        /// </summary>
        private Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors;

        private string _currentUiScene;
        private string _preSettingsScene;
        private IGraphicController _graphicController;
        private ISplashScreen _splashScreen;

        public IUiAnimationAlternative UiAnimationController { get; private set; }
        public IUserGameData UserGameDataController { get; private set; }
        public IResourcesManager ResourcesManager { get; private set; }

        public string[] StateUiScenes { get; private set; }

        public override string Name
        {
            get
            {
                return cBaseLevelScene;
            }
        }

        public bool SceneInitialized { get; private set; }
        public IPdaStateSwitcher ParentStateSwitcher { get; private set; }

        public UnityEngine.Camera LevelOverlayCamera { get; set; }

        public FriendsRootState () : base ()
        {
        }

        public void SendParams(params object[] objs)
        {
        }

        public void SwitchToScene(int sceneIndex)
        {
            // Index 0 is the friends list and index 1 is settings, following the order set in
            // OnPush.
            SwitchToScene(StateUiScenes[sceneIndex]);
        }

        public void SwitchToPreviousScene()
        {
        }

        public void OnSceneStarted(Action callback = null)
        {
            // Waits until all UI scenes exist, then hides the level splash screen and runs
            // ProcessSceneStart once it is hidden.
            CheckScene(() =>
            {
                _splashScreen.HideLevelSplashScreen(ProcessSceneStart);
            });
        }

        /// <summary>
        /// Asking for the scene already shown does nothing. The name must be a key in _subStates.
        /// </summary>
        public void SwitchToScene(string sceneName, params object[] args)
        {
            if (_currentUiScene == sceneName)
            {
                return;
            }

            Action hideSceneAct = () =>
            {
                if (!string.IsNullOrEmpty(_currentUiScene))
                {
                    var scene = SceneManager.GetScene(_currentUiScene);
                    if (scene != null)
                    {
                        scene.SetActive(false);
                    }
                }

                // The substate gets its registered arguments followed by the call's arguments.
                // Settings opened from ProcessSettingsClick therefore gets (this,
                // UiAnimationController, setsData).
                var substateArgs = new List<object>(_subStates[sceneName].Value);
                if (args != null)
                {
                    substateArgs.AddRange(args);
                }
                _substateManager.SetState(_subStates[sceneName].Key, substateArgs.ToArray());

                var newScene = SceneManager.GetScene(sceneName);
                if(newScene != null)
                {
                    newScene.SetActive(true);
                }

                // Recording the new scene only after the switch keeps the equality check above
                // accurate.
                _currentUiScene = sceneName;
            };

            // With a current scene, the switch runs from the finisher's callback; if that
            // scene's behaviour is no ISceneFinisher, it runs at once.
            if (!string.IsNullOrEmpty(_currentUiScene))
            {
                // Finding the finisher needs _sceneBehaviors, which ProcessSceneStart fills.
                var finisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
                if (finisher != null)
                {
                    finisher.FinishScene(hideSceneAct);
                }
                else
                {
                    hideSceneAct.Invoke();
                }
            }
            else
            {
               hideSceneAct.Invoke();
            }
        }

        public override void SwitchToState<T>(params object[] args)
        {
            // With a finisher, the current scene finishes first, then the splash screen is shown
            // without the stadium background, and only then is the state changed. Without one, the
            // state changes at once.
            var finisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
            if (finisher != null)
            {
                finisher.FinishScene(()=>
                {
                    _splashScreen.ShowLevelSplashScreen(()=>
                    {
                        _stateManager.SetState<T>(args);
                    }, false);
                });
            }
            else
            {
                _stateManager.SetState<T>(args);
            }
        }

        public void SwitchToMainMenu()
        {
            var finisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
            // The stadium background is used only when returning to GameMenuState.
            var substituteBackgroundByStadium = _backScene == typeof(GameMenuState);

            // The switch back happens only through the finisher's callback.
            if (finisher != null)
            {
                finisher.FinishScene(()=>
                {
                    _splashScreen.ShowLevelSplashScreen(()=>
                    {
                        _stateManager.SetState(_backScene);
                    }, substituteBackgroundByStadium);
                });
            }
        }

        /// <summary>
        /// When settings are not open, the current scene is remembered and settings opens, with the
        /// back button hidden and the login button shown. When settings are open, the remembered
        /// scene comes back.
        /// </summary>
        public void ProcessSettingsClick(bool settingsOpened)
        {
            if (!settingsOpened)
            {
                _preSettingsScene = _currentUiScene;
                var setsData = new SettingsData { SceneName = _preSettingsScene, ShowBackButton = false, ShowLoginButton = true };
                SwitchToScene(SettingsState.StateScene, setsData);
            }
            else
            {
                SwitchToScene(_preSettingsScene);
            }
        }

        public void AddSceneSubstate (Action<bool> showPlayers)
        {
            // ProcessSceneStart switches straight to this scene, so this registration has to
            // happen before scene start.
            AddSubState(cFriendsListScene, typeof(FriendsListState), this, showPlayers);
        }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            UserGameDataController = ResolveDependency<IUserGameData>();
            _splashScreen = ResolveDependency<ISplashScreen>();
            _graphicController = ResolveDependency<IGraphicController>();
            UiAnimationController = ResolveDependency<IUiAnimationAlternative>();
            ResourcesManager = ResolveDependency<IResourcesManager>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            // A first argument that is not a Type leaves _backScene null.
            if (args.Length > 0)
            {
                _backScene = args[0] as Type;
            }
            ParentStateSwitcher = _stateManager;

            StateUiScenes = new[]
            {
                cFriendsListScene, SettingsState.StateScene,
            };

            // The map is rebuilt on each push, so Dictionary.Add does not meet keys left from an
            // earlier push.
            _subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();
            AddSubState(SettingsState.StateScene, typeof(SettingsState), this, UiAnimationController);
        }

        /// <summary>
        /// SwitchToScene runs before _sceneBehaviors is built. With no current scene, it switches
        /// at once and never looks up a finisher.
        /// </summary>
        private void ProcessSceneStart ()
        {
            SceneInitialized = true;

            SwitchToScene(cFriendsListScene);
            ShowFadingScreenEffect(true, cAnimationTime);
            _graphicController.LoadGraphicLevel();

            _sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>
                    {   {typeof(FriendsListState), GetSceneBehaviour<FriendsListBehaviour>() },
                        {typeof(SettingsState), GetSceneBehaviour<SettingsBehaviour>() }
                    };


            GetLevelBehaviour<FriendsRootBehaviour>().StartScene();

        }

        private void AddSubState(string sceneName, Type stateType, params object[] args)
        {
            _subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
        }

        private void CheckScene(Action callback)
        {
            // Waits for every name in StateUiScenes, which OnPush sets.
            StartCoroutine(SceneLoadingWaiter(callback, StateUiScenes));
        }

        /// <summary>
        /// Polls once per frame until GetScene returns non-null for all names. It yields at least
        /// once before calling back, even if everything is already loaded.
        /// </summary>
        private IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
        {
            var loaded = false;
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
    }
}
