using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using UnityEngine;

#pragma warning disable 0649

namespace CricketManager.Game
{
    /// <summary>
    /// TrainingRootState manages TrainingRootBehaviour.
    /// </summary>
    public class TrainingRootState : CricketManagerState, ISubSceneSwitcher
    {
        #region Constants

        /// <summary>
        /// Name of root scene.
        /// </summary>
        private const string cBaseLevelScene = "TrainingRoot";

        private const float cAnimationTime = 2.0f;
        private const string cStartScene = "TrainingSlots";

        #endregion

        #region Variables

        /// <summary>
        /// The dictionary matching the children scene with the child state and arguments it takes.
        /// </summary>
        private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;

        /// <summary>
        /// Currently loaded ui scene.
        /// </summary>
        private string _currentUiScene;

        /// <summary>
        /// Graphic controler.
        /// </summary>
        private IGraphicController _graphicController;

        /// <summary>
        /// Splash screen controler.
        /// </summary>
        private ISplashScreen _splashScreen;

        /// <summary>
        /// Is the current state tutorial?
        /// </summary>
        private bool _isOnTutorial;


        #endregion

        #region Public Methods

        /// <summary>
        /// Method used by triggers to send params from left panel to right screen. Usefull for example where screens
        /// in child level need some way to update screens that aren't loaded.
        /// </summary>
        /// <param name="objs">Params to be sent to state child.</param>
        public void SendParams(params object[] objs)
        {
        }        

        /// <summary>
        /// Switch to scene with the spacified scene index.
        /// </summary>
        /// <param name="sceneIndex">The index of the scene to switch in the StateUiScenes array.</param>
        public void SwitchToScene(int sceneIndex)
        {
            // The index must be within StateUiScenes: 0 is the slot list, 1 is the player picker.
            SwitchToScene(StateUiScenes[sceneIndex]);
        }

        /// <summary>
        /// Method is only defined to satisfy ISubSceneSwitcher implementation requirements.
        /// </summary>
        public void SwitchToPreviousScene()
        {
        }

        /// <summary>
        /// Checks if Ui scenes are loaded and removes splash screen. Called by behaviour bound to this state.
        /// </summary>
        public void OnSceneStarted()
        {
            // The start scene is switched in only after every UI scene exists and the splash has
            // finished hiding; the fade's callback does the switch.
            CheckScene(() =>
            {
                _splashScreen.HideLevelSplashScreen(() =>
                {
                    // This is set before the fade starts, so callers see the scene as ready while
                    // the fade is still running.
                    SceneInitialized = true;
                    ShowFadingScreenEffect(true, cAnimationTime, () => SwitchToScene(cStartScene));
                    _graphicController.LoadGraphicLevel();
                }, null);
            });
        }

        /// <summary>
        /// Switch to UI scene.
        /// </summary>
        /// <param name="sceneName">Scene name, as in the substates dictionary.</param>
        /// <param name="args">Parameters to be passed to this scene state.</param>
        public void SwitchToScene(string sceneName, params object[] args)
        {
            // don't switch to the same scene again
            if (_currentUiScene == sceneName)
            {
                return;
            }

            if (!String.IsNullOrEmpty(_currentUiScene))
            {
                // Only the previous screen is turned off; the other UI scenes stay loaded but
                // inactive.
                var oldScene = SceneManager.GetScene(_currentUiScene);
                if (oldScene != null)
                {
                    oldScene.SetActive(false);
                }
            }

            // Registered arguments come first and caller arguments are appended, so a substate
            // reads its own extras after the fixed ones. TrainingPlayersState reads the slot index
            // at position zero because the registered list for it is empty.
            var arguments = new List<object>(_subStates[sceneName].Value);
            if (args != null)
            {
                arguments.AddRange(args);
            }

            ((IPdaStateSwitcher)_substateManager).SetState(_subStates[sceneName].Key, arguments.ToArray());

            var newScene = SceneManager.GetScene(sceneName);
            if (newScene != null)
            {
                newScene.SetActive(true);
            }
            // The current scene is recorded only after activation, so the same-scene check above
            // compares against the screen actually shown.
            _currentUiScene = sceneName;
        }

        /// <summary>
        /// Updates the training slots.
        /// </summary>
        public void UpdateTrainingSlots()
        {
            // If the slots screen is active it refreshes itself; otherwise the slots are refetched
            // and a flag is set for the screen to pick up later.
            var behaviour = GetSceneBehaviour<TrainingSlotsBehaviour>();
            if (behaviour != null && behaviour.isActiveAndEnabled)
            {
                behaviour.UpdateTrainingSlots();
            }
            else
            {
                UserGameDataController.Training.GetTrainingSlots(slots =>
                {
                    UserGameDataController.Training.SlotsUpdated = true;
                }, null, true);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Method is called when controller is created and its dependencies are ready.
        /// </summary>
        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();

            UserGameDataController = ResolveDependency<IUserGameData>();
            _splashScreen = ResolveDependency<ISplashScreen>();
            _graphicController = ResolveDependency<IGraphicController>();
        }

        /// <summary>
        /// An override of State method, called when behaviour is loaded.
        /// </summary>
        /// <param name="args">Args to be passed to the state.</param>
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // The tutorial flag is read once per push and handed to the slots state as an
            // argument, so a tutorial finished during this visit is not seen by that state.
            _isOnTutorial = !UserGameDataController.User.TutorialStates[ETutorialState.TrainingScene].IsTutorialPlayed;

            // The order matters: SwitchToScene(int) indexes this array, and 0 is the start scene.
            StateUiScenes = new[]
            {
                cStartScene,
                "TrainingPlayers"
            };

            _subStates = new Dictionary<string, KeyValuePair<System.Type, object[]>>();
            // The root state is passed to each substate as its first argument.
            AddSubState(cStartScene, typeof(TrainingSlotsState), this, _isOnTutorial);
            AddSubState("TrainingPlayers", typeof(TrainingPlayersState), this);
        }

        /// <summary>
        /// Sets a new substate for this state.
        /// </summary>
        /// <param name="sceneName">Name of related scene of this substate.</param>
        /// <param name="stateType">Type of state.</param>
        /// <param name="args">Arguments of the state.</param>
        private void AddSubState(string sceneName, Type stateType, params object[] args)
        {
            _subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
        }

        /// <summary>
        /// Executes a callback after all scenes are loaded.
        /// </summary>
        /// <param name="callback">Action to be executed.</param>
        private void CheckScene(Action callback)
        {
            StartCoroutine(SceneLoadingWaiter(callback, StateUiScenes));
        }

        /// <summary>
        /// Waits while scenes are loaded, executes callback afterwards.
        /// </summary>
        /// <param name="callback">Delegate to be executed.</param>
        /// <param name="scenes">Scenes to check for.</param>
        private IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
        {
            var loaded = false;
            while (!loaded)
            {
                loaded = true;
                // Every scene is checked on each pass. The wait ends only when all are found, and
                // it never ends if one never loads.
                foreach (var name in scenes)
                {
                    if (SceneManager.GetScene(name) == null)
                    {
                        loaded = false;
                    }
                }

                // The wait yields one frame even when all scenes are already present, so the
                // callback never runs in the same frame as OnSceneStarted.
                yield return null;
            }
            callback();
        }

        #endregion

        #region Properties

        public IUserGameData UserGameDataController { get; private set; }

        /// <summary>
        /// Ui scenes managed by this context.
        /// </summary>
        public string[] StateUiScenes { get; private set; }

        /// <summary>
        /// This state name.
        /// </summary>
        public override string Name 
        { 
            get
            {
                return cBaseLevelScene;
            }
        }

        /// <summary>
        /// Determines if scene is initialized - while scene is loading this
        /// should return false, otherwise true.
        /// </summary>
        public bool SceneInitialized { get; private set; }

        /// <summary>
        /// Interface for this state's parent state switcher.
        /// </summary>
        public IPdaStateSwitcher ParentStateSwitcher
        {
            get
            {
                return _stateManager;
            }
        }

        /// <summary>
        /// Camera used to overlay scene.
        /// </summary>
        public Camera LevelOverlayCamera { get; set; }

        #endregion
    }
}
