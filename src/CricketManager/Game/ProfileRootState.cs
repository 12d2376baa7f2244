/*
 * Root state of the profile screen and the scene switcher for its three sub-scenes: user,
 * achievements and trophies. On push it builds the scene list and a table mapping each scene name
 * to its substate type and push arguments, optionally starting on achievements. OnSceneStarted
 * waits until all sub-scenes are found, hides the splash screen, switches to the start scene and
 * records each substate's scene behaviour. Later switches use those behaviours to let the current
 * scene finish before the next substate is pushed and its scene activated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class ProfileRootState : CricketManagerState, ISubSceneSwitcher
    {
        private const string cBaseLevelScene = "ProfileRoot";
        private const string cProfileUserScene = "ProfileUser";
        private const string cProfileAchievementsScene = "ProfileAchievements";
        private const string cProfileTrophiesScene = "ProfileTrophies";
        
        private const float cAnimationTime = 1.0f;

        private string _startScene = cProfileUserScene;
        private Type _backScene = typeof (GameMenuState);

        /// <summary>
        /// Maps each scene name to its substate type and the arguments that substate is pushed
        /// with.
        /// </summary>
        private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
        /// <summary>
        /// Filled only in OnSceneStarted. Later switches and returning to the menu read it.
        /// </summary>
        private Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors;
 
        /// <summary>
        /// Empty until the first switch completes.
        /// </summary>
        private string _currentUiScene;

        private IGraphicController _graphicController;

        public IUiAnimation UiAnimationController
        {
            get;
            private set;
        }

        public IUserGameData UserGameDataController
        {
            get;
            private set;
        }

        public override string Name
        {
            get { return cBaseLevelScene; }
        }

        public bool SceneInitialized
        {
            get;
            private set;
        }

        public IPdaStateSwitcher ParentStateSwitcher
        {
            get; private set; 
        }

        public Camera LevelOverlayCamera { get; set; }

        private ISplashScreen _splashScreen;

        public bool StartWithAchievements { get; set; }

        public ProfileRootState()
        {
        }

        public void SendParams(params object[] objs)
        {
        }

        public void SwitchToScene(int sceneIndex)
        {
            // The index follows StateUIScenes: 0 is user, 1 is achievements, 2 is trophies.
            SwitchToScene(StateUIScenes[sceneIndex]);
        }

        public void SwitchToPreviousScene()
        {
        }

        public void OnSceneStarted(System.Action callback = null)
        {
            CheckScene(() =>
            {
                _splashScreen.HideLevelSplashScreen(() =>
                {
                    SceneInitialized = true;
                    // The first switch runs before _sceneBehaviors exists. It works because, with
                    // no current scene, the switch completes directly without asking a behaviour
                    // to finish.
                    SwitchToScene(_startScene);
                    ShowFadingScreenEffect(true, 1.0f);
                    _graphicController.LoadGraphicLevel();
                    _sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>()
                    {
                        {typeof(ProfileUserState), GetSceneBehaviour<ProfileUserBehaviour>()},
                        {typeof(ProfileAchievementsState), GetSceneBehaviour<ProfileAchievementsBehaviour>()},
                        {typeof(ProfileTrophiesState), GetSceneBehaviour<ProfileTrophiesBehaviour>()},
                    };
                    GetLevelBehaviour<ProfileRootBehaviour>().StartScene();
                });
            });
        }

        public void SwitchToScene(string sceneName, params object[] args)
        {
            // Switching to the scene that is already showing, for example by clicking the active
            // tab, does nothing.
            if (_currentUiScene == sceneName)
            {
                return;
            }

            // The old scene is deactivated, the new substate is pushed with its stored arguments,
            // and only then is the new scene activated.
            Action switchCallback = () =>
            {
                if (!string.IsNullOrEmpty(_currentUiScene))
                {
                    var sceneToDisable = SceneManager.GetScene(_currentUiScene);
                    if (sceneToDisable != null)
                    {
                        sceneToDisable.SetActive(false);
                    }
                }

                ((IPdaStateSwitcher)_substateManager).SetState(_subStates[sceneName].Key, _subStates[sceneName].Value);

                var targetScene = SceneManager.GetScene(sceneName);
                if (targetScene != null)
                {
                    targetScene.SetActive(true);
                }

                // Updated only after the switch completes. A call made while the old scene is
                // still finishing still sees the old name.
                _currentUiScene = sceneName;
            };

            if (!string.IsNullOrEmpty(_currentUiScene))
            {
                // The switch continues only through the finisher's callback. If the current
                // behaviour is not an ISceneFinisher, the scene does not change.
                var finisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
                if (finisher != null)
                {
                    finisher.FinishScene(switchCallback);
                }
            }
            else
            {
                switchCallback();
            }
        }

        public void SwitchToMainMenu()
        {
            // Requires a scene to have been shown already, since the current scene name is used as
            // a dictionary key.
            var finisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
            if (finisher != null)
            {
                finisher.FinishScene(
                    () => _splashScreen.ShowLevelSplashScreen(() => _stateManager.SetState(_backScene), true)
                );
            }
        }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();

            UserGameDataController = ResolveDependency<IUserGameData>();
            _splashScreen = ResolveDependency<ISplashScreen>();
            _graphicController = ResolveDependency<IGraphicController>();
        }

        protected override void OnPush(params object[] args)
        {
            base.OnPush(args);

            // Created on the first push and reused on later ones.
            if (UiAnimationController == null)
            {
                UiAnimationController = GameControllerRoot.InitializeUiAnimationController(gameObject);
            }

            if (args.Length > 0) 
            {
                // args[0] must be a bool. Without arguments, the start scene keeps its previous
                // value.
                StartWithAchievements = (bool)args[0];
                _startScene = StartWithAchievements ? cProfileAchievementsScene : cProfileUserScene;
            }

            ParentStateSwitcher = _stateManager;

            // This order defines the tab indices that SwitchToScene(int) uses.
            StateUIScenes = new string[] { cProfileUserScene, cProfileAchievementsScene, cProfileTrophiesScene };

            _subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();
            // Each substate receives this state as its switcher, the animation controller and an
            // empty string, matching the positions ProfileAchievementsState reads.
            AddSubState(cProfileUserScene, typeof(ProfileUserState), this, UiAnimationController, string.Empty);
            AddSubState(cProfileAchievementsScene, typeof(ProfileAchievementsState), this, UiAnimationController, string.Empty);
            AddSubState(cProfileTrophiesScene, typeof(ProfileTrophiesState), this, UiAnimationController, string.Empty);
        }
        
        private void AddSubState(string sceneName, Type stateType, params object[] args)
        {
            // Add throws on a repeated name. OnPush creates a fresh dictionary before adding, so
            // pushing the state again does not collide.
            _subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
        }

        private void CheckScene(Action callback)
        {
            StartCoroutine(SceneLoadingWaiter(callback, StateUIScenes));
        }

        private IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
        {
            var loaded = false;

            // Every scene must be found in the same pass. The loop always yields at least one
            // frame before calling back, even if all scenes are already present.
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
    }
}
