/*
 * Runs an app state made of several scene-backed substates and orders their loading, activation
 * and transitions. On push, the substate tables are rebuilt and subclasses register substates in
 * OnAddSubstates. A coroutine then polls until every registered scene exists. Once those scenes
 * and the level root are both loaded, the level splash is hidden, the level root scene is started
 * and the start substate is entered. A substate switch lets the current scene behaviour finish,
 * hides the old scene, passes merged arguments to the substate manager and shows the new scene. A
 * state switch finishes the substate scene, then the level root, then shows the splash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrineFen.Foundation;
using UnityEngine;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public abstract class CricketManagerState : UnityAppState, IStateSwitcher
    {
        /// <summary>
        /// These suffixes are stripped from type names by GetSceneName: State for this state's
        /// Name, and Behaviour for a substate's default scene name.
        /// </summary>
        const string cStatePostfix = "State";
        const string cBehaviourPostfix = "Behaviour";

        /// <summary>
        /// StateStarter waits until both flags are true. SceneWaiter sets the first and
        /// OnLevelRootLoaded sets the second, and either may come first.
        /// </summary>
        bool _scenesLoaded;
        bool _levelLoaded;
        GameObject _levelRoot;
        IAudioSourcePool _audioSourcePool;

        protected CricketManagerState()
            : base()
        {
        }

        #region Public Methods

        public T GetRootLevelBehaviour<T>() where T : class
        {
            return GetLevelBehaviour<T>();
        }

		/// <summary>
		/// Picks the substate by its position in the Substates key enumeration. An index at or past
		/// the count returns false without switching.
		/// </summary>
		public virtual bool SwitchToSubstate(int index, params object[] args)
		{
			if(Substates.Count > index)
			{
				return SwitchToSubstate(Substates.Keys.ElementAt(index), args);
			}
			
			return false;
		}

		public virtual void SwitchToState(Type nextState, params object[] args)
		{
			throw new NotImplementedException();
		}

        protected virtual void OnAddSubstates()
        {
        }
        /// <summary>
        /// Derives the scene name from the behaviour type and then registers through the overload
        /// below. For example, MenuSceneBehaviour gives MenuScene.
        /// </summary>
        public virtual void AddSubstate<TSubstate, TSubstateBehaviour>(params object[] args)
        {
            string sceneName = GetSceneName(typeof(TSubstateBehaviour), cBehaviourPostfix);
            AddSubstate<TSubstate, TSubstateBehaviour>(sceneName, args);
        }

        public virtual void AddSubstate<TSubstate, TSubstateBehaviour>(string sceneName, params object[] args)
        {
            Type substateType = typeof(TSubstate);
            Type sceneType = typeof(TSubstateBehaviour);

            // If a substate type is registered twice, it keeps its first scene name and arguments
            // and the later call is ignored.
            if (Substates.ContainsKey(substateType))
            {
                return;
            }
            // This state goes first, so every substate receives its parent as argument 0. The
            // registration arguments follow it, and SetSubstate appends the per-switch arguments.
            List<object> allArgs = new List<object>();
            allArgs.Add(this);
            if (args != null && args.Length > 0)
            {
                allArgs.AddRange(args);
            }

            Substates.Add(substateType, new KeyValuePair<string, object[]>(sceneName, allArgs.ToArray()));

            // The behaviour slot starts as null and is filled by SceneWaiter once the scene is
            // found.
            SceneBehaviors.Add(substateType, new KeyValuePair<Type, CricketSceneBehaviour>(sceneType, null));
        }

        /// <summary>
        /// Returns true when a switch has started, not when it has finished. If a substate is
        /// current, the change happens only after that scene's FinishScene invokes its callback.
        /// </summary>
        public virtual bool SwitchToSubstate(Type nextSubstate, params object[] args)
        {
            if (!CanSwitchToSubstate(nextSubstate))
            {
                return false;
            }

            // The first switch has no scene to finish, so it is applied at once.
            if (CurrentSubstate == null)
            {
                SetSubstate(nextSubstate, args);
            }
            else
            {
                FinishScene(SceneBehaviors[CurrentSubstate].Value, () => SetSubstate(nextSubstate, args));
            }

            return true;
        }

        public override UnityAppStateFlags GetFlags()
        {
            return UnityAppStateFlags.DontPauseProcessing;
        }

        public void ShowFadingScreenEffect(bool useFading, float animationTime, Action action = null)
        {
            StartCoroutine(ShowFadingEffect(useFading, animationTime, action));
        }

        /// <summary>
        /// Three steps run in order, each inside the previous step's callback: finish the current
        /// substate scene, finish the level root scene, then show the level splash. The next state
        /// is set only after the splash reports back.
        /// </summary>
        public virtual void SwitchToState<T>(params object[] args) where T : CricketManagerState
        {
            ISceneFinisher levelFinisher = SceneManager.LevelRootGo.GetComponent<UnitySceneBehaviour>() as ISceneFinisher;
            FinishScene(SceneBehaviors[CurrentSubstate].Value, () =>
            {
                FinishScene(levelFinisher,
                    () =>
                    {
                        SplashScreen.ShowLevelSplashScreen(() => _stateManager.SetState<T>(args), false);
                    });
            });
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// The tables are recreated on every push, which drops substates from an earlier push
        /// before OnAddSubstates registers the current set. The scene poll starts after
        /// registration, so it sees every entry.
        /// </summary>
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            Substates = new Dictionary<Type, KeyValuePair<string, object[]>>();
            SceneBehaviors = new Dictionary<Type, KeyValuePair<Type, CricketSceneBehaviour>>();
            OnAddSubstates();

            StartCoroutine(SceneWaiter());
        }

        protected override void OnPop()
        {
            base.OnPop();

            // Releases caches held by dependencies that were resolved in OnInitDependencies.
            _audioSourcePool.ClearPoolAudioClips();
            DataController.ClearCachedImages();
            CleanSpecializationSprites();
			ResourceManager.Dispose();
        }

        protected void CleanSpecializationSprites()
        {
            var skillItems = transform.GetComponentsInChildren<SceneSkillItem>(true);
            for (int i = 0; i < skillItems.Length; i++)
            {
                skillItems[i] = null;
            }

            var specItems = transform.GetComponentsInChildren<SceneSpecializationItem>(true);
            for (int i = 0; i < specItems.Length; i++)
            {
                specItems[i] = null;
            }

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Called once SceneWaiter has found every scene. An override that never calls StartState
        /// leaves the level unstarted and no substate entered.
        /// </summary>
        protected virtual void OnReadyToStartState()
        {
            StartState();
        }

        /// <summary>
        /// The default null makes the first SwitchToSubstate return false, so no substate is
        /// entered until a subclass supplies one.
        /// </summary>
        protected virtual Type GetStartSubstate()
        {
            return null;
        }
        protected void StartState()
        {
            StartCoroutine(StateStarter());
        }

        protected virtual void OnRootLevelStarted()
        {
        }

        /// <summary>
        /// Stores the root for StateStarter, which reads its UnitySceneBehaviour.
        /// </summary>
        protected override void OnLevelRootLoaded(GameObject levelRoot)
        {
            base.OnLevelRootLoaded(levelRoot);

            _levelRoot = levelRoot;
            _levelLoaded = true;
        }
        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();

            UiAnimator = ResolveDependency<IUiAnimationAlternative>();
            DataController = ResolveDependency<IUserGameData>();
            SplashScreen = ResolveDependency<ISplashScreen>();
            SoundController = ResolveDependency<ISoundsController>();
            GraphicController = ResolveDependency<IGraphicController>();
            WebSocketConnection = ResolveDependency<Cricket.Messaging.IWebSocketRequests>();
            ResourceManager = ResolveDependency<IResourcesManager>();
            _audioSourcePool = ResolveDependency<IAudioSourcePool>();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Polls once per frame until both load flags are set. If the level root has no
        /// UnitySceneBehaviour that implements ISceneStarter, nothing further happens and no
        /// substate is entered.
        /// </summary>
        IEnumerator StateStarter()
        {
            while (!_scenesLoaded || !_levelLoaded)
            {
                yield return null;
            }

            ISceneStarter levelStarter = _levelRoot.GetComponent<UnitySceneBehaviour>() as ISceneStarter;
            if (levelStarter != null)
            {
                SplashScreen.HideLevelSplashScreen(null,
                    () => levelStarter.StartScene(() =>
                    {
                        OnRootLevelStarted();
                        // Runs only after the splash is hidden and the level root scene has
                        // reported that it started.
                        SwitchToSubstate(GetStartSubstate());
                    }));
            }
        }

        static IEnumerator ShowFadingEffect(bool useFading, float animationTime, Action action = null)
        {
            if (action != null)
            {
                action();
            }

            yield break;
        }

        /// <summary>
        /// Rejects null and the substate that is already current, so switching to the current
        /// substate does nothing and returns false.
        /// </summary>
        protected virtual bool CanSwitchToSubstate(Type nextSubstate)
        {
            return nextSubstate != null && nextSubstate != CurrentSubstate;
        }

        /// <summary>
        /// With no finisher the callback runs at once. Callers may therefore pass a scene whose
        /// behaviour was never found.
        /// </summary>
        void FinishScene(ISceneFinisher sceneFinisher, Action callback)
        {
            if (sceneFinisher != null)
            {
                sceneFinisher.FinishScene(callback);
            }
            else if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// The old scene is deactivated before the substate manager switches, and the new scene is
        /// activated afterwards. The arguments passed on are the stored registration ones, with the
        /// parent state first, followed by this call's args.
        /// </summary>
        void SetSubstate(Type substate, object[] args)
        {
            if (CurrentSubstate != null)
            {
                GameObject oldScene = SceneManager.GetScene(Substates[CurrentSubstate].Key);
                if (oldScene != null)
                {
                    oldScene.SetActive(false);
                }
            }

            List<object> allArgs = new List<object>(Substates[substate].Value);
            if (args != null)
            {
                allArgs.AddRange(args);
            }
            _substateManager.SetState(substate, allArgs.ToArray());

            GameObject newScene = SceneManager.GetScene(Substates[substate].Key);
            if (newScene != null)
            {
                newScene.SetActive(true);
            }

            // CurrentSubstate is updated last, so during SetState it still names the previous
            // substate.
            CurrentSubstate = substate;
        }

        /// <summary>
        /// Cuts at the last case-insensitive match of postfix. A match at position 0, or no match,
        /// keeps the whole name. For example, LobbyState gives Lobby, while State stays State.
        /// </summary>
        string GetSceneName(Type type, string postfix)
        {

            string typeName = type.Name;
            int lastIndex = typeName.LastIndexOf(postfix, StringComparison.OrdinalIgnoreCase);
            string sceneName = lastIndex > 0 ? typeName.Substring(0, lastIndex) : typeName;
            return sceneName;
        }

        /// <summary>
        /// Each frame restarts the scan, and any registered scene not yet found sets loaded to
        /// false and ends that pass. For each found scene, its CricketSceneBehaviour is looked up
        /// and stored. If the scene has none, the lookup is retried on later passes for as long as
        /// polling continues. With no substates, the first pass succeeds.
        /// </summary>
        IEnumerator SceneWaiter()
        {
            bool loaded = false;
            while (!loaded)
            {
                loaded = true;
                foreach (var substateInfo in Substates)
                {
                    GameObject scene = SceneManager.GetScene(substateInfo.Value.Key);
                    if (scene == null)
                    {
                        loaded = false;
                        break;
                    }

                    if (SceneBehaviors[substateInfo.Key].Value == null)
                    {
                        var oldPair = SceneBehaviors[substateInfo.Key];
                        var newBehaviour = scene.GetComponent<CricketSceneBehaviour>();
                        SceneBehaviors[substateInfo.Key] = new KeyValuePair<Type, CricketSceneBehaviour>(oldPair.Key, newBehaviour);
                    }
                }

                // This yield also runs after a successful pass, so readiness is reported at least
                // one frame after OnPush.
                yield return null;
            }

            _scenesLoaded = true;
            OnReadyToStartState();
        }
        #endregion

        #region Properties

        public override string Name
        {
            get
            {
                // The name comes from the concrete type. For example, MainMenuState gives
                // MainMenu.
                return GetSceneName(GetType(), cStatePostfix);
            }
        }

        public Vector2 ReferenceScreenSize
        {
            get { return new Vector2(2048f, 1536f); }
        }

        protected Dictionary<Type, KeyValuePair<Type, CricketSceneBehaviour>> SceneBehaviors { get; private set; }
        protected Dictionary<Type, KeyValuePair<string, object[]>> Substates { get; private set; }
        public Type CurrentSubstate { get; private set; }
        public IUiAnimation UiAnimator { get; private set; }
        public IUserGameData DataController { get; private set; }
        public ISplashScreen SplashScreen { get; private set; }
        public virtual string[] StateUIScenes { get; protected set; }
        public IGraphicController GraphicController { get; private set; }
        public ISoundsController SoundController { get; private set; }
        public Cricket.Messaging.IWebSocketRequests WebSocketConnection { get; private set; }
        public IResourcesManager ResourceManager { get; private set; }
        #endregion
    }
}
