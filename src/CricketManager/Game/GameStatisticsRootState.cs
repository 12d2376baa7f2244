/*
 * Root state of the post-match statistics level. On push it stores the match data and the type to
 * return to, and it registers four sub-states, each keyed by its UI scene name with the arguments
 * it receives. Once every UI scene has loaded and the splash is hidden, it switches to the start
 * scene and maps each sub-state type to its behaviour. Each switch first lets the current
 * behaviour finish, when it is an ISceneFinisher, then deactivates the old UI scene, sets the new
 * sub-state and activates its scene. Leaving for the back scene or for another state also finishes
 * the current scene and shows the splash first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
	public class GameStatisticsRootState : CricketManagerState, ISubSceneSwitcher
	{
		private const string cBaseLevelScene = "GameStatisticsRoot";
		private const string cGameStatisticsScoreScene = "GameStatisticsScore";
		private const string cGameStatisticsStatsScene = "GameStatisticsStats";
		private const string cGameStatisticsHighlightsScene = "GameStatisticsHighlights";
		private const string cGameStatisticsExpScene = "GameStatisticsExp";
		private const float cAnimationTime = 1.0f;

	    /// <summary>
	    /// Scene name mapped to the sub-state type and the base arguments registered in
	    /// AddSubstates.
	    /// </summary>
	    private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
	    /// <summary>
	    /// Sub-state type mapped to its behaviour, used to find the current scene's finisher; it is
	    /// filled in OnSceneStarted.
	    /// </summary>
	    private Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors;
		private string _currentUiScene;
		/// <summary>
		/// Scene to return to when settings close.
		/// </summary>
		private string _preSettingsScene;

		private ISplashScreen _splashScreen;
        private MatchStatisticsData _matchData;
		
		public IUiAnimation UiAnimationController { get; private set; }
		public IUserGameData UserGameDataController { get; private set; }
		public string[] StateUiScenes { get; private set; }
		public override string Name { get { return cBaseLevelScene; } }
	    public bool SceneInitialized { get; private set; }
	    public IPdaStateSwitcher ParentStateSwitcher { get; private set; }
	    public Camera LevelOverlayCamera { get; set; }
	    public bool IsLeftHighlight { get; set; }

        /// <summary>
        /// OnPush switches this to highlights when its optional flag is set.
        /// </summary>
        private string _startScene = cGameStatisticsScoreScene;
        /// <summary>
        /// Overwritten in OnPush by the second push argument.
        /// </summary>
        private Type _backScene = typeof(CareerSceneState);

        public Type BackScene { get { return _backScene; } }
		
        public void SendParams(params object[] objs) { }

	    /// <summary>
	    /// Index into StateUiScenes: 0 score, 1 stats, 2 highlights, 3 experience.
	    /// </summary>
	    public void SwitchToScene(int sceneIndex)
        {
            SwitchToScene(StateUiScenes[sceneIndex]);
        }
		public void SwitchToPreviousScene() { }
	    /// <summary>
	    /// The first switch runs before _sceneBehaviors exists; this works because _currentUiScene
	    /// is still empty then, so no finisher lookup happens.
	    /// </summary>
	    public void OnSceneStarted(Action callback = null)
	    {
	        CheckScene(() =>
	        {
	            _splashScreen.HideLevelSplashScreen(() =>
	            {
	                SceneInitialized = true;
	                SwitchToScene(_startScene);

	                ShowFadingScreenEffect(true, cAnimationTime);

	                _sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>
	                {
	                    {typeof(GameStatisticsScoreState), GetSceneBehaviour<GameStatisticsScoreBehaviour>()},
	                    {typeof(GameStatisticsStatsState), GetSceneBehaviour<GameStatisticsStatsBehaviour>()},
	                    {typeof(GameStatisticsHighlightsState), GetSceneBehaviour<GameStatisticsHighlightsBehaviour>()},
	                    {typeof(GameStatisticsExpState), GetSceneBehaviour<GameStatisticsExpBehaviour>()}
	                };

                    this.GetLevelBehaviour<GameStatisticsRootBehaviour>().StartScene();
	            });
	        });
	    }

        public void SwitchToScene(string sceneName, params object[] args)
        {
            // Selecting the active scene again does nothing.
            if (_currentUiScene == sceneName)
                return;

            var action = new Action(() =>
            {
                if (!string.IsNullOrEmpty(_currentUiScene))
                {
                    // A null result counts as a scene that is not loaded, as in
                    // SceneLoadingWaiter.
                    var currentStateUi = SceneManager.GetScene(_currentUiScene);

                    if (currentStateUi != null)
                        currentStateUi.SetActive(false);
                }

                // Copies the registered arguments so that appending extras leaves the stored array
                // unchanged; two base arguments plus one extra give three.
                var argsList = new List<object>(_subStates[sceneName].Value);
                if (args != null)
                    argsList.AddRange(args);

                _substateManager.SetState(_subStates[sceneName].Key, argsList.ToArray());

                var uiSceneGo = SceneManager.GetScene(sceneName);
		        
                if (uiSceneGo != null)
                    uiSceneGo.SetActive(true);

                _currentUiScene = sceneName;
            });

            if (!string.IsNullOrEmpty(_currentUiScene))
            {
                // The current scene's behaviour must be registered in _sceneBehaviors, which is
                // filled only after the first switch in OnSceneStarted. A behaviour that is not an
                // ISceneFinisher runs the switch at once.
                var sceneFinisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;

                if (sceneFinisher != null)
                    sceneFinisher.FinishScene(action);
                else
                    action();
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Only a finishing behaviour triggers the exit: after it finishes, the splash is shown and
        /// the back scene is set with the argument 2.
        /// </summary>
        public void SwitchToMainMenu()
        {
            var sceneFinisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;

            if (sceneFinisher != null)
            {
                sceneFinisher.FinishScene(() => _splashScreen.ShowLevelSplashScreen(() => _stateManager.SetState(BackScene, new object[] { 2 }), false));
            }
        }

        /// <summary>
        /// When settings are closed, it records the current scene and opens settings, passing that
        /// scene's name; when they are open, it returns to the recorded scene.
        /// </summary>
        public void ProcessSettingsClick(bool settingsOpened)
        {
            if (!settingsOpened)
            {
                _preSettingsScene = _currentUiScene;
                SwitchToScene("cSettingsScene", new SettingsData { SceneName = _preSettingsScene, ShowBackButton = false, ShowLoginButton = true});
            }
            else
            {
                SwitchToScene(_preSettingsScene);
            }
        }

        /// <summary>
        /// Same exit sequence as SwitchToMainMenu, but with the generic state and the caller's
        /// arguments.
        /// </summary>
        public override void SwitchToState<T>(params object[] args)
	    {
	        var sceneFinisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
	        
            if (sceneFinisher != null)
            {
                sceneFinisher.FinishScene(() => _splashScreen.ShowLevelSplashScreen(() => _stateManager.SetState<T>(args), false));
            }
		}

        protected override void OnInitDependencies()
		{
			base.OnInitDependencies();
		    UserGameDataController = ResolveDependency<IUserGameData>() as IUserGameData;
			_splashScreen = ResolveDependency<ISplashScreen>();
		}

        /// <summary>
        /// args[0] must be the match data and args[1] a Type, because the direct casts throw
        /// otherwise; an optional bool in args[2] picks the highlights tab as the start. The
        /// animation controller is created only on the first push.
        /// </summary>
        protected override void OnPush(object[] args)
		{
			base.OnPush(args);

		    if (UiAnimationController == null)
		        UiAnimationController = GameControllerRoot.InitializeUiAnimationController(gameObject);

		    UserGameDataController.Match.CurrentMatchData = null;

            _matchData = (MatchStatisticsData) args[0];
            _backScene = (Type) args[1];

	        if (args.Length > 2 && args[2] is bool)
	        {
                IsLeftHighlight = (bool)args[2];
                _startScene = IsLeftHighlight ? cGameStatisticsHighlightsScene : cGameStatisticsScoreScene;
	        }

            // Runs after _matchData and _backScene are set, because it stores them in each
            // sub-state's arguments.
            AddSubstates();
			ParentStateSwitcher = _stateManager;
			StateUiScenes = new[] { cGameStatisticsScoreScene, cGameStatisticsStatsScene, cGameStatisticsHighlightsScene, cGameStatisticsExpScene };
		}

		#region SubState Functions

        private void AddSubstates()
        {
			_subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();

            AddSubState(cGameStatisticsScoreScene, typeof(GameStatisticsScoreState), this, _matchData, _backScene);
            AddSubState(cGameStatisticsStatsScene, typeof(GameStatisticsStatsState), this, _matchData);
            AddSubState(cGameStatisticsHighlightsScene, typeof(GameStatisticsHighlightsState), this, _matchData, _backScene);
            AddSubState(cGameStatisticsExpScene, typeof(GameStatisticsExpState), this, _matchData);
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
		/// Checks once per frame and always yields at least once; if the last of four scenes
		/// appears on the third check, the callback runs right after that check.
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
						loaded = false;
				}

				yield return null;
			}

			callback();
		}

		#endregion
	}
}
