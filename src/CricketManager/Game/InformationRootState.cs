/*
 * Runs the information screen as a parent state that hosts five sub-scenes (user, team, stadium,
 * achievements, trophies), switches between them and returns to an earlier state. OnPush reads the
 * user id, team id and back-state type from its arguments. OnSceneStarted requests stadium info
 * and then user info. OnDataUpdated waits until every sub-scene is loaded, hides the splash,
 * registers sub-states, opens the user scene and registers scene behaviours. A scene switch waits
 * for the outgoing behaviour to finish before it hides the old scene, sets the new sub-state and
 * shows the new scene. Leaving goes through the splash screen to SwitchToState, which clears rival
 * profile data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineFen.Foundation.Unity;
using PrineFen.Foundation;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class InformationRootState : CricketManagerState, ISubSceneSwitcher

    {
        /// <summary>
        /// Arguments handed to CareerSceneState on return, selecting the single-player career menu
        /// screen.
        /// </summary>
        private readonly object[] _careerArgs = { (int)MenuScreen.CareerSinglePlayer };        

        private const string cBaseLevelScene = "InformationRoot";
        private const string cInformationUserScene = "InformationUser";
        private const string cInformationAchievementsScene = "InformationAchievements";
        private const string cInformationTrophiesScene = "InformationTrophies";
        private const string cInformationStadiumScene = "InformationStadium";
        private const string cInformationTeamScene = "InformationTeam";
        private const float cAnimationTime = 1f;
        /// <summary>
        /// First sub-scene opened once the data and all scenes are ready.
        /// </summary>
        private const string cStartScene = cInformationUserScene;

        /// <summary>
        /// Maps a scene name to its sub-state type and the argument array that sub-state is set
        /// with; filled by RegisterSubStates.
        /// </summary>
        private Dictionary<string, KeyValuePair< Type, object[]>> _subStates;
        /// <summary>
        /// Maps a sub-state type to its scene behaviour, used to find the ISceneFinisher that must
        /// run before a scene is left.
        /// </summary>
        private Dictionary <Type, UnitySceneBehaviour> _sceneBehaviors;

        /// <summary>
        /// Null until the first switch, which is how SwitchToScene knows there is no outgoing scene
        /// to finish.
        /// </summary>
        private string _currentUiScene;

        private IGraphicController _graphicController;
        private ISplashScreen _splashScreen;

        private UserInfo _userInfo;

        private Type _backScene;

        private int _userId;
        private int _teamId;

        public IUiAnimationAlternative UiAnimationController { get; private set; }

        public IUserGameData UserGameDataController { get; private set; }

        /// <summary>
        /// Order defines SwitchToScene(int): 0 user, 1 team, 2 stadium, 3 achievements, 4 trophies;
        /// CheckScene also waits for exactly these names.
        /// </summary>
        public string[] StateUiScenes { get; private set; }

        public override string Name { get { return cBaseLevelScene; } }
        public bool SceneInitialized { get; private set; }
        public IPdaStateSwitcher ParentStateSwitcher { get; private set; }
        public Camera LevelOverlayCamera { get; set; }

        public void SendParams(params object[] objs)
        {
        }

        public void SwitchToScene(int sceneIndex)
        {
            // For example, index 2 resolves to InformationStadium.
            SwitchToScene(StateUiScenes[sceneIndex]);
        }

        public void SwitchToPreviousScene()
        {
        }

        public void OnSceneStarted(Action callback = null)
        {
            // User info is requested only after the stadium info callback arrives, and its result
            // continues startup in OnDataUpdated.
            UserGameDataController.UserFinance.GetStadiumInfo(_userId, data =>
            {
                UserGameDataController.User.UpdateUserInfo(_userId, OnDataUpdated, null);
            });
        }

        public void SwitchToScene(string sceneName, params object[] args)
        {
            // Selecting the already active scene does nothing.
            if (_currentUiScene == sceneName)
                return;

            // The switch itself, deferred so the outgoing scene can finish first: hide the old
            // scene, set the sub-state with its registered arguments, show the new scene, then
            // record its name.
            Action action = () =>
            {
                if (!string.IsNullOrEmpty(_currentUiScene))
                {
                    var currentScene = SceneManager.GetScene(_currentUiScene);
                    if (currentScene != null)
                        currentScene.SetActive(false);
                }

                // A name missing from _subStates throws KeyNotFoundException, e.g. the stadium
                // scene when no root behaviour was found at registration.
                _substateManager.SetState(_subStates[sceneName].Key, _subStates[sceneName].Value);

                var scene = SceneManager.GetScene(sceneName);
                if (scene != null)
                    scene.SetActive(true);

                // Set only after the switch runs, so calls made while the old scene is finishing
                // still compare against the old name.
                _currentUiScene = sceneName;
            };

            if (!string.IsNullOrEmpty(_currentUiScene))
            {
                // The outgoing behaviour is found through its sub-state type; the switch runs only
                // when FinishScene calls the action back.
                var currentBehaviour = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
                if (currentBehaviour != null)
                    currentBehaviour.FinishScene(action);
            }
            else
            {
                // No scene is active yet, so the switch runs at once; this is why the first switch
                // works before RegisterSceneBehaviours has run.
                action.Invoke();
            }
        }

        public void SwitchToMainMenu()
        {
            // Needs an active scene; after it finishes, the splash screen is shown and its
            // callback leaves through SwitchToState.
            var currentBehaviour = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
            if (currentBehaviour != null)
                currentBehaviour.FinishScene(() => _splashScreen.ShowLevelSplashScreen(SwitchToState, false));
        }
        
        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            UserGameDataController = ResolveDependency<IUserGameData>();
            _splashScreen = ResolveDependency<ISplashScreen>();
            _graphicController = ResolveDependency<IGraphicController>();
            UiAnimationController = ResolveDependency<IUiAnimationAlternative>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            // Expected order is [0] user id, [1] team id, [2] back-state Type; when any arguments
            // are given all three are cast, so a shorter array or wrong types throw, while an
            // empty array keeps the previous values.
            if (args.Length > 0)
            {
                _userId = (int)args[0];
                _teamId = (int)args[1];
                _backScene = (Type)args[2];
            }
            // This state's own state manager is exposed to the sub-states as their parent
            // switcher.
            ParentStateSwitcher = _stateManager;
            StateUiScenes = new string[] { cInformationUserScene, cInformationTeamScene, cInformationStadiumScene, cInformationAchievementsScene, cInformationTrophiesScene };
        }

        private void SwitchToState()
        {
            // Career gets its fixed arguments, any other back type is set without arguments, and
            // with no back type the game menu opens on the single-player career screen.
            if (_backScene == typeof(CareerSceneState))
            {
                _stateManager.SetState<CareerSceneState>(_careerArgs);
            }
            else if (_backScene != null)
            {
                _stateManager.SetState(_backScene);
            }
            else
            {
                _stateManager.SetState<GameMenuState>((int)MenuScreen.CareerSinglePlayer);
            }
            // Rival profile data is cleared on leaving so the next visit starts without it.
            UserGameDataController.RivalUserProfileTrophies = null;
            UserGameDataController.RivalUserProfileAchievements = null;
            UserGameDataController.ProfileRivalUser = null;
        }

        private void RegisterSubStates()
        {
            _subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();

            // Every sub-state receives this root and the animation controller first, then its own
            // values; the user scene takes _userInfo, so this must run after OnDataUpdated has
            // stored it.
            AddSubState(cInformationUserScene, typeof(InformationUserState), this, UiAnimationController, _userInfo);
            AddSubState(cInformationAchievementsScene, typeof(InformationAchievementsState), this, UiAnimationController, string.Empty, _teamId);
            AddSubState(cInformationTrophiesScene, typeof(InformationTrophiesState), this, UiAnimationController, string.Empty, _teamId);
            AddSubState(cInformationTeamScene, typeof(InformationTeamState), this, UiAnimationController, _teamId);

            // The stadium scene is registered only when the root behaviour exists, because its
            // sub-state needs the background image object from it.
            InformationRootBehaviour rootBehaviour = GetLevelBehaviour<InformationRootBehaviour>();
            if (rootBehaviour != null)
            {
                GameObject backgroundImage = rootBehaviour.BackgroundImage;
                AddSubState(cInformationStadiumScene, typeof(InformationStadiumState), this, UiAnimationController, string.Empty, backgroundImage);
            }
        }

        private void RegisterSceneBehaviours()
        {
            _sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>();
            _sceneBehaviors.Add(typeof(InformationUserState), GetSceneBehaviour<InformationUserBehaviour>());
            _sceneBehaviors.Add(typeof(InformationTeamState), GetSceneBehaviour<InformationTeamBehaviour>());
            _sceneBehaviors.Add(typeof(InformationStadiumState), GetSceneBehaviour<InformationStadiumBehaviour>());
            _sceneBehaviors.Add(typeof(InformationAchievementsState), GetSceneBehaviour<InformationAchievementsBehaviour>());
            _sceneBehaviors.Add(typeof(InformationTrophiesState), GetSceneBehaviour<InformationTrophiesBehaviour>());
        }

        private void AddSubState(string sceneName, Type stateType, params object[] args)
        {
            // Dictionary.Add throws on a repeated scene name; RegisterSubStates starts from a
            // fresh dictionary each time.
            _subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
        }

        private void CheckScene(Action callback)
        {
            StartCoroutine(SceneLoadingWaiter(callback, StateUiScenes));
        }

        /// <summary>
        /// Checks once per frame and keeps waiting while any named scene still resolves to null,
        /// then calls the callback once.
        /// </summary>
        private IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
        {
			bool loaded = false;
			while (!loaded)
			{
				// Assumed loaded until a scene is found missing; the yield at the end of each pass
				// means the callback runs one frame after the first pass that finds all scenes.
				loaded = true;

				foreach (string sceneName in scenes)
					if (this.SceneManager.GetScene(sceneName) == null)
						loaded = false;

				yield return null;
			}
			callback();
        }

		private void OnDataUpdated(ServerApiData.GetUserInfo userInfo)
        {
			// Stored before RegisterSubStates reads it for the user sub-state.
			_userInfo = userInfo.UserInfoData;
			
            CheckScene(() => 
            {
				_splashScreen.HideLevelSplashScreen(() =>
				{
					// Sub-states must exist before the first switch looks them up; behaviours are
					// registered afterwards and are needed only for later switches.
					RegisterSubStates();
					SceneInitialized = true;
					SwitchToScene(cStartScene);

                    ShowFadingScreenEffect(true, cAnimationTime);
                    _graphicController.LoadGraphicLevel();
                    RegisterSceneBehaviours();
					GetLevelBehaviour<InformationRootBehaviour>().StartScene();
				}, null);
			});
        }
    }
}
