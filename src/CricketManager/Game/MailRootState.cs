using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// Mail level state: switches between the team, news and contacts tabs, clears the letters of
    /// the open tab and returns to the state it was opened from.
    /// </summary>
    public class MailRootState : CricketManagerState, ISubSceneSwitcher
    {
        #region Fields

        private const string cBaseLevelScene = "MailRoot";
        private const string cMailTeamScene = "MailTeam";
        private const string cMailNewsScene = "MailNews";
        private const string cMailContactsScene = "MailContacts";
        private const float cAnimationTime = 1f;

        /// <summary>
        /// Maps a scene name to its sub-state type and the arguments given to that sub-state when
        /// it is pushed.
        /// </summary>
        private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
        private Dictionary<Type, UnitySceneBehaviour> _sceneBehaviors;
        private string _currentUiScene;

        /// <summary>
        /// State set by the back button. A Type among the push arguments replaces it, for example
        /// TrainingSceneState when the mail is opened from the training camp.
        /// </summary>
        private Type _backScene = typeof(GameMenuState);

        private readonly string _startScene = cMailTeamScene;

        #endregion

        #region Events

        /// <summary>
        /// Raised after a clear request with the cleared category and, on failure, the error; the
        /// error is null when the letters were cleared.
        /// </summary>
        public event Action<ELetterCategory, RequestErrorData> OnMailMessagesClearEvent;

        #endregion

        #region Properties

        public IUiAnimation UiAnimationController { get; private set; }

        public IUserGameData UserGameDataController { get; private set; }

        public override string Name
        {
            get { return cBaseLevelScene; }
        }

        public bool SceneInitialized { get; private set; }

        public IPdaStateSwitcher ParentStateSwitcher { get; private set; }

        public Camera LevelOverlayCamera { get; set; }

        public IAppTools AppTools
        {
            get { return _appTools; }
        }

        public Type BackScene
        {
            get { return _backScene; }
        }

        #endregion

        #region Scene Control

        public void SendParams(params object[] objs)
        {
        }

        /// <summary>
        /// The index follows StateUIScenes: 0 team, 1 news, 2 contacts.
        /// </summary>
        public void SwitchToScene(int sceneIndex)
        {
            SwitchToScene(StateUIScenes[sceneIndex]);
        }

        /// <summary>
        /// Waits until every UI scene exists, hides the level splash, opens the start tab and then
        /// runs the callback.
        /// </summary>
        public void OnSceneStarted(Action callback = null)
        {
            CheckScene(() =>
            {
                SplashScreen.HideLevelSplashScreen(() =>
                {
                    InitializeScene();
                    if (callback != null)
                    {
                        callback();
                    }
                });
            });
        }

        /// <summary>
        /// Switching to the scene already shown is ignored. The stored sub-state arguments come
        /// first and the call's args after them.
        /// </summary>
        public void SwitchToScene(string sceneName, params object[] args)
        {
            if (_currentUiScene == sceneName)
            {
                return;
            }

            Action switchSceneAction = () =>
            {
                if (!string.IsNullOrEmpty(_currentUiScene))
                {
                    // The old scene is hidden before the new sub-state is set and its scene shown.
                    GameObject currentScene = SceneManager.GetScene(_currentUiScene);
                    if (currentScene != null)
                    {
                        currentScene.SetActive(false);
                    }
                }

                var substateArgs = new List<object>(_subStates[sceneName].Value);
                if (args != null)
                {
                    substateArgs.AddRange(args);
                }
                _substateManager.SetState(_subStates[sceneName].Key, substateArgs.ToArray());

                GameObject newScene = SceneManager.GetScene(sceneName);
                if (newScene != null)
                {
                    newScene.SetActive(true);
                }

                _currentUiScene = sceneName;
            };

            // The news and contacts tabs show the letters of their category from the mail cache,
            // so a category not loaded yet gets its first page before its tab opens.
            ELetterCategory category = sceneName == cMailNewsScene ? ELetterCategory.News : ELetterCategory.Offers;
            if (sceneName != cMailTeamScene && UserGameDataController.Mail.MailSectionInfos[category].Messages == null)
            {
                Action openScene = switchSceneAction;
                switchSceneAction = () => UserGameDataController.Mail.GetMailMessages(new[] { category }, 1, 10, true, data => openScene());
            }

            // When a scene is already open, its finisher runs the switch after its closing
            // animation. If that behaviour is not an ISceneFinisher, the switch runs at once.
            if (!string.IsNullOrEmpty(_currentUiScene))
            {
                ISceneFinisher sceneFinisher = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
                if (sceneFinisher != null)
                {
                    sceneFinisher.FinishScene(switchSceneAction);
                }
                else
                {
                    switchSceneAction();
                }
            }
            else
            {
                switchSceneAction();
            }
        }

        /// <summary>
        /// Letters open other screens (training, hospital, team, stadium, match statistics): the
        /// open tab plays its finish animation, then the level splash is shown and the state set.
        /// The base version needs a substate of its own table, which this state does not use.
        /// </summary>
        public override void SwitchToState<T>(params object[] args)
        {
            ISceneFinisher sceneFinisher = GetCurrentSceneFinisher();
            if (sceneFinisher != null)
            {
                sceneFinisher.FinishScene(() =>
                {
                    SplashScreen.ShowLevelSplashScreen(() => _stateManager.SetState<T>(args), false);
                });
            }
            else
            {
                SplashScreen.ShowLevelSplashScreen(() => _stateManager.SetState<T>(args), false);
            }
        }

        /// <summary>
        /// Goes back to the state the mail was opened from; the splash shows the stadium background
        /// only when that is the game menu.
        /// </summary>
        public void SwitchToMainMenu()
        {
            bool showStadiumBackground = _backScene == typeof(GameMenuState);
            Action setBackState = () =>
            {
                SplashScreen.ShowLevelSplashScreen(() => _stateManager.SetState(_backScene), showStadiumBackground);
            };

            ISceneFinisher sceneFinisher = GetCurrentSceneFinisher();
            if (sceneFinisher != null)
            {
                sceneFinisher.FinishScene(setBackState);
            }
            else
            {
                setBackState();
            }
        }

        /// <summary>
        /// Registers the three tabs. Each sub-state gets this state, then a MailCallbackData whose
        /// callbacks reach the level behaviour.
        /// </summary>
        public void AddSubstates(Action<bool> showNoMessageWindow,
                                 Func<ELetterContentType, MailSectionImage> getMailSectionImage,
                                 Action<bool, bool> showClearAllMailButton)
        {
            var callbackData = new MailCallbackData
            {
                ShowNoMessageWindow = showNoMessageWindow,
                GetMailSectionImage = getMailSectionImage,
                ShowClearAllMailButton = showClearAllMailButton,
                MailRootState = this
            };

            _subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();
            AddSubState(cMailTeamScene, typeof(MailTeamState), this, callbackData);
            AddSubState(cMailNewsScene, typeof(MailNewsState), this, callbackData);
            AddSubState(cMailContactsScene, typeof(MailContactsState), this, callbackData);
        }

        #endregion

        #region Mail Control

        /// <summary>
        /// Clears the letters of the open tab on the server; OnMailMessagesClearEvent reports the
        /// result to the tab views.
        /// </summary>
        public void ClearMailMessages()
        {
            ELetterCategory category = GetCurrentLetterCategory();

            SplashScreen.ShowSceneSplashScreen();
            UserGameDataController.Mail.ClearMessages(category,
                data => OnMailMessagesCleared(category, null),
                error => OnMailMessagesCleared(category, error));
        }

        public void UpdateMarkCounters(ServerApiData.UpdateMarkCounters markCounters)
        {
            // A counter event can arrive while the level is still loading; the behaviours ask for
            // the counters themselves once they start.
            MailRootBehaviour rootBehaviour = GetLevelBehaviour<MailRootBehaviour>();
            if (rootBehaviour != null)
            {
                rootBehaviour.UpdateMarkCounters(markCounters);
            }

            // The team tab also marks its team, finance and stadium filters.
            MailTeamBehaviour teamBehaviour = GetSceneBehaviour<MailTeamBehaviour>();
            if (teamBehaviour != null)
            {
                teamBehaviour.UpdateMarkCounters(markCounters);
            }
        }

        #endregion

        #region State Control

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            UserGameDataController = ResolveDependency<IUserGameData>();
        }

        /// <summary>
        /// Arguments are scanned by type: a Type replaces the back state. Others, such as the tab
        /// index GameStatisticsRootState passes to every back state, are ignored.
        /// </summary>
        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            if (UiAnimationController == null)
            {
                UiAnimationController = GameControllerRoot.InitializeUiAnimationController(gameObject);
            }

            if (args != null)
            {
                foreach (var arg in args)
                {
                    if (arg is Type)
                    {
                        _backScene = (Type)arg;
                    }
                }
            }

            ParentStateSwitcher = _stateManager;
            // Order must follow the scene index constants in MailRootBehaviour.
            StateUIScenes = new[]
            {
                cMailTeamScene,
                cMailNewsScene,
                cMailContactsScene,
            };
        }

        #endregion

        #region Other

        private void InitializeScene()
        {
            SceneInitialized = true;

            // The first switch happens before _sceneBehaviors is built; it does not need it,
            // because _currentUiScene is still empty.
            SwitchToScene(_startScene);
            ShowFadingScreenEffect(true, cAnimationTime);
            GraphicController.LoadGraphicLevel();
            _sceneBehaviors = new Dictionary<Type, UnitySceneBehaviour>
            {
                { typeof(MailTeamState), GetSceneBehaviour<MailTeamBehaviour>() },
                { typeof(MailNewsState), GetSceneBehaviour<MailNewsBehaviour>() },
                { typeof(MailContactsState), GetSceneBehaviour<MailContactsBehaviour>() },
            };
        }

        private ISceneFinisher GetCurrentSceneFinisher()
        {
            if (string.IsNullOrEmpty(_currentUiScene) || _sceneBehaviors == null)
            {
                return null;
            }

            return _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
        }

        /// <summary>
        /// The team tab holds three categories and reports the one its filter shows; news and
        /// contacts hold one each (the contacts tab lists the offers category).
        /// </summary>
        private ELetterCategory GetCurrentLetterCategory()
        {
            switch (_currentUiScene)
            {
                case cMailNewsScene:
                    return ELetterCategory.News;
                case cMailContactsScene:
                    return ELetterCategory.Offers;
                default:
                    return GetSceneBehaviour<MailTeamBehaviour>().GetCurrentLetterCategory();
            }
        }

        private void OnMailMessagesCleared(ELetterCategory category, RequestErrorData errorData)
        {
            SplashScreen.HideSceneSplashScreen();

            if (errorData != null)
            {
                string message = string.IsNullOrEmpty(errorData.ErrorDescription) ? errorData.ErrorMessage : errorData.ErrorDescription;
                AppTools.MessageBox(message);
            }
            else
            {
                // Cleared letters were unread ones too, so the tab marks are asked for again.
                UserGameDataController.User.UpdateMarkCounters(UpdateMarkCounters);
            }

            var handler = OnMailMessagesClearEvent;
            if (handler != null)
            {
                handler(category, errorData);
            }
        }

        private void AddSubState(string sceneName, Type stateType, params object[] args)
        {
            _subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
        }

        private void CheckScene(Action callback)
        {
            StartCoroutine(SceneLoadingWaiter(callback, StateUIScenes));
        }

        private IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
        {
            bool loaded = false;
            while (!loaded)
            {
                loaded = true;
                foreach (string scene in scenes)
                {
                    // Polls every frame until no scene lookup returns null.
                    if (SceneManager.GetScene(scene) == null)
                    {
                        loaded = false;
                    }
                }
                yield return null;
            }
            callback();
        }

        #endregion
    }
}
