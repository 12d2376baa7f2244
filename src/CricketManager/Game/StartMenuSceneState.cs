/*
 * Top-level start menu state that owns a table of UI sub-scenes and switches between them. Each
 * push registers the single "StartMenuScreen" sub-scene, mapped to StartMenuScreenState and passed
 * this state as its argument. When the scene behaviour reports it has started, it waits until
 * every UI scene can be found and then hides the splash screen. After that it marks the scene
 * initialized, switches to the start screen and loads the graphic level. Switching deactivates the
 * current scene object, sets the matching substate and activates the new scene object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using UnityEngine;
using Cricket.Messaging;
using PrineFen.Foundation.Unity;
using Object = UnityEngine.Object;

namespace CricketManager.Game
{
    public class StartMenuSceneState : CricketManagerState, ISubSceneSwitcher
    {
        #region Fields

        private const string cBaseLevelScene = "StartMenuScene";
        private const float cAnimationTime = 2f;

        /// <summary>
        /// Maps a UI scene name to the substate type and constructor arguments passed to the
        /// substate manager.
        /// </summary>
        private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
        private string _currentUiScene;
        private IGraphicController _graphicController;
        private ISplashScreen _splashScreen;

        #endregion

        #region Construction

        public StartMenuSceneState()
        {
            
        }

        #endregion

        #region Behaviour Implementation


        public void SendParams(params object[] objs)
        {
        }

        /// <summary>
        /// Resolves the name from StateUiScenes, so the index must be within that array.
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
            // Nothing happens until every scene in StateUiScenes is found. SceneInitialized is set
            // before the switch, and the switch runs before LoadGraphicLevel because FadeScreen
            // invokes its callback synchronously.
            CheckScene(() =>
            {
                _splashScreen.HideLevelSplashScreen(() =>
                    {
                        SceneInitialized = true;
                        StartCoroutine(FadeScreen(true, () =>
                        {
                            SwitchToScene("StartMenuScreen");

                        }));
                        _graphicController.LoadGraphicLevel();
                    }, null
                );


            });

        }

        public void SwitchToScene(string sceneName, params object[] args)
        {
            // Switching to the scene already shown does nothing, so the substate is not
            // re-entered.
            if (_currentUiScene == sceneName)
            {
                return;
            }

            if (!string.IsNullOrEmpty(_currentUiScene))
            {
                GameObject sceneObject = SceneManager.GetScene(_currentUiScene);
                if (sceneObject != null)
                {
                    sceneObject.SetActive(false);
                }
            }

            // An unregistered name throws here from the dictionary lookup. The previous scene
            // object has already been deactivated by then, and _currentUiScene keeps the old name.
            _substateManager.SetState(_subStates[sceneName].Key, _subStates[sceneName].Value);

            GameObject activeScene = SceneManager.GetScene(sceneName);
            if (activeScene != null)
            {
                activeScene.SetActive(true);
            }

            _currentUiScene = sceneName;
        }

        #endregion

        #region Overrides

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
            
            // The animation controller is created on the first push only and reused on later
            // pushes.
            if (UiAnimationController == null)
            {
                UiAnimationController = GameControllerRoot.InitializeUiAnimationController(gameObject);
            }

            ParentStateSwitcher = _stateManager;

            StateUiScenes = new [] {"StartMenuScreen"};

            // The table is recreated on every push, so re-adding the same key does not throw on a
            // repeated push.
            _subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();

            AddSubState("StartMenuScreen", typeof (StartMenuScreenState), this);
        }
        #endregion

        #region Private

        private void AddSubState(string sceneName, Type stateType, params object[] args)
        {
            _subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
        }

        private void CheckScene(Action callback)
        {
            StartCoroutine(SceneLoadingWaiter(callback, StateUiScenes));
        }

        /// <summary>
        /// Polls once per frame until every named scene is found. Because the yield comes before
        /// the loop re-checks, the callback always runs at least one frame later, even when all
        /// scenes are already present or the list is empty.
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

        /// <summary>
        /// useFading is not read. The callback runs immediately, before the coroutine ends.
        /// </summary>
        private IEnumerator FadeScreen(bool useFading, Action callback = null)
        {
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        #endregion

        #region Properies
        public IUiAnimation UiAnimationController { get; private set; }
        public IUserGameData UserGameDataController { get; private set; }
        public string[] StateUiScenes { get;private set; }

        public override string Name
        {
            get { return cBaseLevelScene; }
        }

        public bool SceneInitialized
        {
            get;
            private set;
        }

        #endregion

        public IPdaStateSwitcher ParentStateSwitcher
        {
            get;
            private set;
        }

        public Camera LevelOverlayCamera
        {
            get;
            set;
        }
    }
}
