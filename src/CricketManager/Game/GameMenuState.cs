/*
 * Runs the game menu as a state with two UI sub-scenes: the menu UI and settings. Each scene name
 * maps to a substate type and its base arguments. OnPush reads the tutorial flags, resolves
 * helpers and registers the substates. OnSceneStarted waits for the scenes, hides the splash
 * screen, fades in and then opens the menu UI with the tutorial flags. Scene switches here are
 * synchronous and need no finisher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public class GameMenuState : CricketManagerState, ISubSceneSwitcher
    {
    	private const float cFadingAnimationTime = 2.0f;

	    private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
		
		private string _currentUiScene;
        private IGraphicController _graphicController;
        private ISplashScreen _splashScreen;
        private bool _isOnTutorial;

        private bool _isFinishingTutorial;

	    public IUiAnimation UiAnimationController { get; private set; }
        public IUserGameData UserGameDataController { get; private set; }

        public override string Name
        {
            get
            {
                return "GameMenu";
            }
        }

        public bool SceneInitialized { get; private set; }
        public IPdaStateSwitcher ParentStateSwitcher { get; private set; }
        public ICommonRoot CommonRoot { get; private set; }

        public UnityEngine.Camera LevelOverlayCamera { get; set; }

        /// <summary>
        /// The names double as scene names through ToString(), for example "GameMenuUI".
        /// </summary>
        public enum ESubSceneNames
        {
            Finance,
            GameMenuUI,
            Mail,
            Settings,
            Team,
        }

        public GameMenuState() : base ()
        {

        }

        public void SendParams(params object[] objs)
        {
        }

        public void SwitchToScene(int sceneIndex)
        {
	    	// Index 0 is the menu UI and index 1 is settings, following OnPush.
	    	SwitchToScene(StateUIScenes[sceneIndex]);
        }

		public void SwitchToPreviousScene()
		{
			
		}

        /// <summary>
        /// The push notification check below runs at once, without waiting for the scenes to load.
        /// </summary>
        public void OnSceneStarted()
        {
            CheckScene(() =>
            {
                _splashScreen.HideLevelSplashScreen(() =>
                {
                    SceneInitialized = true;
                   
                    // The menu UI opens only after the fade ends. It gets the two tutorial flags
                    // after its registered argument.
                    ShowFadingScreenEffect(true, cFadingAnimationTime, () =>
                    {
                        SwitchToScene(ESubSceneNames.GameMenuUI.ToString(), _isOnTutorial, _isFinishingTutorial);
                    });

                    // This call and the disposal run right after the fade starts, without waiting
                    // for it to end.
                    _graphicController.LoadGraphicLevel();

                    ResourceManager.Dispose();
                });
            });

            // Registration is tried only when it has not been done and a device token exists.
            if (!UserGameDataController.Authentication.IsPushNotificationRegistered &&
                 !string.IsNullOrEmpty(AppRoot.DeviceToken))
            {
                UserGameDataController.Authentication.RegisterPushNotification(AppRoot.GetDeviceId(),
                    AppRoot.DeviceToken);
            }
        }

        /// <summary>
        /// Asking for the scene already shown does nothing. Otherwise the old scene is hidden, the
        /// substate is set with its registered arguments plus the call's arguments, and the new
        /// scene is shown.
        /// </summary>
        public void SwitchToScene(string sceneName, params object[] args)
        {
            if (_currentUiScene == sceneName)
            {
                return;
            }

            if(!string.IsNullOrEmpty(_currentUiScene))
            {
                var scene = SceneManager.GetScene(_currentUiScene);
                if (scene != null)
                {
                    scene.SetActive(false);
                }
            }

            var substateArgs = new List<object>(_subStates[sceneName].Value);
            if(args != null)
            {
                substateArgs.AddRange(args);
            }
            _substateManager.SetState(_subStates[sceneName].Key, substateArgs.ToArray());

            var newScene = SceneManager.GetScene(sceneName);
            if(newScene != null)
            {
                newScene.SetActive(true);
            }
            _currentUiScene = sceneName;
        }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            UserGameDataController = ResolveDependency<IUserGameData>();
            _splashScreen = ResolveDependency<ISplashScreen>();
            _graphicController = ResolveDependency<IGraphicController>();
            CommonRoot = ResolveDependency<ICommonRoot>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            if (args.Length > 0)
            {
                // The tutorial flag is taken only when the first argument is a bool.
                if(args[0] is bool)
                {
                    _isOnTutorial = (bool) args[0];
                }

                if (args.Length > 1)
                {
                    // The second argument is cast without a check, so it has to be a bool when
                    // present.
                    _isFinishingTutorial = (bool) args[1];
                }
            }

            // The animation controller is created on the first push and reused on later ones.
            if (UiAnimationController == null)
            {
                UiAnimationController = GameControllerRoot.InitializeUiAnimationController(gameObject);
            }

            ResolveDependency<IRequestDependencyController>().ProcessSectionDependencies<GameMenuState>();

            ResolveDependency<ISharePopup>().CanShowPopup = true;

            // Entering the menu clears any current match data.
            UserGameDataController.Match.CurrentMatchData = null;

            ParentStateSwitcher = _stateManager;
            StateUIScenes = new[] { ESubSceneNames.GameMenuUI.ToString(),
                SettingsState.StateScene };

            // The map is rebuilt on each push, so Dictionary.Add does not meet keys left from an
            // earlier push. Settings gets a SettingsData that shows the back button and points
            // back to the menu UI.
            _subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();
            AddSubState(SettingsState.StateScene, typeof(SettingsState), this, UiAnimationController, new SettingsData
            {
                SceneName = ESubSceneNames.GameMenuUI.ToString(),
                ShowBackButton = true,
                ShowLoginButton = true
            });

            AddSubState(ESubSceneNames.GameMenuUI.ToString(), typeof(GameMenuUIState), this);
        }

		private void AddSubState(string sceneName, Type stateType, params object[] args)
		{
			_subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
		}
		
        private void CheckScene(Action callback)
        {
            StartCoroutine(SceneLoadingWaiter(callback, StateUIScenes));
        }

        /// <summary>
        /// Polls once per frame until GetScene returns non-null for every name. It yields at least
        /// once before calling back.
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
