/*
 * Runs the hospital screen as a state that owns three UI sub-scenes (team, slots and players) and
 * switches among them. OnPush reads optional arguments: a Type sets the state SwitchToMainMenu
 * returns to, and an EHealingType makes the slots scene the start scene. AddSubstates must run
 * before any switch, since every switch looks up the scene name in the map it builds.
 * OnSceneStarted polls until all three scenes exist, then opens the start scene and builds the
 * behaviour map that later switches use to play the outgoing scene's finish animation. Leaving the
 * hospital goes through that same finish animation, followed by the level splash screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class HospitalRootState : CricketManagerState, ISubSceneSwitcher
    {
        private const string cBaseLevelScene = "HospitalRoot";
        private const string cHospitalTeamScene = "HospitalTeam";
        private const float cAnimationTime = 1.0f;

        /// <summary>
        /// Maps each sub-scene name to its sub-state type and to the arguments registered for it in
        /// AddSubstates; SwitchToScene puts these in front of its own call arguments.
        /// </summary>
        private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
        /// <summary>
        /// State entered by SwitchToMainMenu; OnPush replaces it when a Type argument is passed.
        /// </summary>
        private Type _backScene = typeof(GameMenuState);
        /// <summary>
        /// Keyed by sub-state type, so the behaviour of the current scene is found by going through
        /// _subStates first.
        /// </summary>
        private Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors;
        /// <summary>
        /// Name of the active sub-scene. It is set only when a switch's callback runs, so during a
        /// finish animation it still names the outgoing scene.
        /// </summary>
        private string _currentUiScene;
        /// <summary>
        /// Scene that ProcessSettingsClick returns to when settings are closed.
        /// </summary>
        private string _preSettingsScene;
        /// <summary>
        /// Read only when _healingType is None; OnPush sets it to HospitalSlots on an EHealingType
        /// argument and never sets it back.
        /// </summary>
        private string _startScene = cHospitalTeamScene;
        private IGraphicController _graphicController;

        private ISplashScreen _splashScreen;
        /// <summary>
        /// Healing type passed to OnPush. It is separate from the HealingType property, which the
        /// team sub-state sets through SetHealingType.
        /// </summary>
        private EHealingType _healingType;

        public IUiAnimation UiAnimationController { get; private set; }
        public IUserGameData UserGameDataController { get; private set; }
        public string[] StateUiScenes { get; private set; }

        public override string Name
        {
            get { return cBaseLevelScene; }
        }

        public bool SceneInitialized { get; private set; }
        public IPdaStateSwitcher ParentStateSwitcher { get; private set; }
        public Camera LevelOverlayCamera { get; set; }
        public EHealingType HealingType { get; set; }

        #region Scene Control

        public void SendParams(params object[] objs)
        {

        }

        /// <summary>
        /// The index goes into StateUiScenes, so 0 is the team scene, 1 the slots scene and 2 the
        /// players scene; StateUiScenes stays null until OnPush runs.
        /// </summary>
        public void SwitchToScene(int sceneIndex)
        {
            SwitchToScene(StateUiScenes[sceneIndex]);
        }

        public void SwitchToPreviousScene()
        {

        }

        public void OnSceneStarted()
        {
            // CheckScene holds everything back until all UI scenes are loaded; the splash then
            // hides before the first switch is made.
            CheckScene(() =>
            {
                _splashScreen.HideLevelSplashScreen(() =>
                {
                    SceneInitialized = true;

                    // A healing type from OnPush opens the slots scene directly and passes the
                    // type on as its switch argument.
                    if (_healingType == EHealingType.None)
                    {
                        SwitchToScene(_startScene);
                    }
                    else
                    {
                        SwitchToScene("HospitalSlots", _healingType);
                    }

                    ShowFadingScreenEffect(true, cAnimationTime);

                    _graphicController.LoadGraphicLevel();

                    // Built after the first switch; that switch only reads this map when
                    // _currentUiScene is already set.
                    _sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>
                    {
                        {typeof (HospitalTeamState), GetSceneBehaviour<HospitalTeamBehaviour>()},
                        {typeof (HospitalSlotsState), GetSceneBehaviour<HospitalSlotsBehaviour>()},
                        {typeof (HospitalPlayersState), GetSceneBehaviour<HospitalPlayersBehaviour>()}
                    };

                    GetLevelBehaviour<HospitalRootBehaviour>().StartScene(_healingType);
                });
            });
        }

        public void SwitchToScene(string sceneName, params object[] args)
        {
            SwitchToScene(sceneName, false, args);
        }

        public void SwitchToScene(string sceneName, bool overwrite, params object[] args)
        {
            // Switching to the scene already shown does nothing unless overwrite is true, which
            // reruns the sub-state with the new arguments.
            if (_currentUiScene == sceneName && !overwrite)
            {
                return;
            }

            // Hides the outgoing scene, starts the new sub-state with the registered arguments
            // followed by args, then shows its scene. Example: HospitalSlots with args [Fitness]
            // starts HospitalSlotsState with [this, Fitness].
            Action callback = () =>
            {
                if (!string.IsNullOrEmpty(_currentUiScene))
                {
                    var scene = SceneManager.GetScene(_currentUiScene);

                    if (scene != null)
                    {
                        scene.SetActive(false);
                    }
                }

                // Copies the registered array so that adding args leaves the entry in _subStates
                // unchanged; a scene name that was never registered throws here.
                List<object> data = new List<object>(_subStates[sceneName].Value);

                if (args != null)
                {
                    data.AddRange(args);
                }

                _substateManager.SetState(_subStates[sceneName].Key, data.ToArray());

                var currentScene = SceneManager.GetScene(sceneName);

                if (currentScene != null)
                {
                    currentScene.SetActive(true);
                }

                _currentUiScene = sceneName;
            };

            // With a current scene the switch waits for its finish animation; when that behaviour
            // is not an ISceneFinisher the callback runs at once.
            if (!string.IsNullOrEmpty(_currentUiScene))
            {
                var finisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;

                if (finisher != null)
                {
                    finisher.FinishScene(callback);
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

        /// <summary>
        /// Unloads the slot avatars first. Only if the current scene's behaviour is an
        /// ISceneFinisher does it then play the finish animation, show the level splash and enter
        /// _backScene.
        /// </summary>
        public void SwitchToMainMenu()
        {
            var sceneFinisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;

            var s = GetSceneBehaviour<HospitalSlotsBehaviour>();
            if (s != null)
            {
                s.UnloadPlayerAvatars();
            }

            if (sceneFinisher != null)
            {
                sceneFinisher.FinishScene(() =>
                {
                    _splashScreen.ShowLevelSplashScreen(() =>
                    {
                        _stateManager.SetState(_backScene);
                    }, true);
                });
            }
        }

        /// <summary>
        /// settingsOpened tells whether settings are showing now: false records the current scene
        /// and opens settings, true switches back to the recorded scene.
        /// </summary>
        public void ProcessSettingsClick(bool settingsOpened)
        {
            if (!settingsOpened)
            {
                _preSettingsScene = _currentUiScene;

                SwitchToScene(
                    "cSettingsScene",
                    new SettingsData
                    {
                        SceneName = _preSettingsScene,
                        ShowBackButton = false,
                        ShowLoginButton = true
                    });
            }
            else
            {
                SwitchToScene(_preSettingsScene);
            }
        }

        /// <summary>
        /// Leaves the hospital for stateType the same way SwitchToMainMenu does, except that the
        /// splash call gets false instead of true and no avatars are unloaded.
        /// </summary>
        public override void SwitchToState(Type stateType, params object[] args)
        {
            var sceneFinisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;

            if (sceneFinisher != null)
            {
                sceneFinisher.FinishScene(() =>
                {
                    _splashScreen.ShowLevelSplashScreen(() =>
                    {
                        _stateManager.SetState(stateType, args);
                    }, false);
                });
            }
        }

        #endregion

        #region State Control

        /// <summary>
        /// Rebuilds the map from scratch. Only the team sub-state receives the toggle setter, the
        /// tab and the SetHealingType callback after this root.
        /// </summary>
        public void AddSubstates(Action<int> toggleSetter, ToggleTab tab)
        {
            _subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();

            Action<EHealingType> action = SetHealingType;

            AddSubState(cHospitalTeamScene, typeof(HospitalTeamState), this, toggleSetter, tab, action);
            AddSubState("HospitalSlots", typeof(HospitalSlotsState), this);
            AddSubState("HospitalPlayers", typeof(HospitalPlayersState), this);
        }

        #endregion

        /// <summary>
        /// Returns false only when the scene matches _currentUiScene and the type matches the
        /// HealingType property. Example: asking for HospitalSlots with Morale while HospitalSlots
        /// shows Fitness returns true.
        /// </summary>
        public bool CanSwitchToScene(string scene, EHealingType type)
        {
            return !(_currentUiScene == scene && HealingType == type);
        }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();

            UserGameDataController = ResolveDependency<IUserGameData>();
            _splashScreen = ResolveDependency<ISplashScreen>();
            _graphicController = ResolveDependency<IGraphicController>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            // Created on the first push and kept for later pushes.
            if (UiAnimationController == null)
            {
                UiAnimationController = GameControllerRoot.InitializeUiAnimationController(gameObject);
            }

            // Args:
            // Type of the object which will be shown on Go Back button press
            // Can be skipped, default value is GameMenuState
            _healingType = EHealingType.None;
            foreach (var arg in args)
            {
                if (arg is Type)
                {
                    _backScene = (Type)arg;
                }

                if (arg is EHealingType)
                {
                    _startScene = "HospitalSlots";
                    _healingType = (EHealingType)arg;
                }
            }

            ParentStateSwitcher = _stateManager;

            // This order sets the indices used by SwitchToScene(int) and the list of scenes
            // CheckScene waits for.
            StateUiScenes = new[] { cHospitalTeamScene, "HospitalSlots", "HospitalPlayers" };
        }

        private void SetHealingType(EHealingType type)
        {
            HealingType = type;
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
        /// Polls once per frame: a pass counts as loaded only if SceneManager returns a scene for
        /// every name, and it keeps waiting for as long as any one is missing. The yield comes
        /// after the check, so the callback runs at least one frame later even when every scene
        /// already exists.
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
    }
}
