/*
 * Runs the transfers level: it registers each sub-scene with its substate type and arguments,
 * waits until every sub-scene object exists, then asks the server about auction availability and
 * picks the first sub-scene from the answer. SwitchToScene lets the current scene's behaviour
 * finish its exit animation, then deactivates it, pushes the new substate and activates the new
 * scene. SwitchState finishes the current scene, shows the splash screen and only then sets the
 * new top-level state. Tutorial flags from user data decide whether the player buys the starting
 * team or sees the cards tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class TransfersRootState : CricketManagerState, ISubSceneSwitcher
    {
        private const string cBaseLevelScene = "TransfersRoot";

        private const float cAnimationTime = 1f;
        private const int cTeamPlayersLimit = 15;

        /// <summary>
        /// Maps each scene name to its substate type and the fixed arguments given to it on every
        /// switch; filled by SetSubstates.
        /// </summary>
        private Dictionary<string, KeyValuePair<System.Type, object[]>> _subStates;
        /// <summary>
        /// Filled in OnTransferWindowInfoUpdated and used to find the behaviour that must finish
        /// before a switch.
        /// </summary>
        private Dictionary<System.Type, UnitySceneBehaviour> _sceneBehaviors;
        private string _currentUiScene;
        private string _preSettingsScene;
        private IGraphicController _graphicController;
        private ISplashScreen _splashScreen;
        private bool _isOnTutorial;
        private bool _isViewShown;
        private TransfersRootBehaviour _view;

        private string _startScene = "TransfersBuySelector";

        public void SendParams(params object[] objs)
        {
        }

        public void SwitchToScene(int sceneIndex)
        {
            // The index follows StateUiScenes order, so tab 0 is "TransfersBuySelector" and tab 1
            // "TransfersSell".
            SwitchToScene(StateUiScenes[sceneIndex]);
        }

        public void SwitchToPreviousScene()
        {
        }

        public void OnSceneStarted(System.Action callback = null)
        {
            // The splash is hidden only after every scene named in StateUiScenes exists, and the
            // availability response handler is registered after that.
            CheckScene(() =>
                {
                    _splashScreen.HideLevelSplashScreen(null, () =>
                        {
                            _isViewShown = true;
                            SceneInitialized = true;
                            ResolveDependency<IRequestDependencyController>()
                                .SetResponseCallback<TransfersRootState, ServerApiData.CheckTransfersAvailability>(
                                        OnTransferWindowInfoUpdated,
                                        data =>
                                        {
                                            // The second callback runs the same handler with empty
                                            // data; the handler reads availability from user data,
                                            // not from its argument, so the screen still opens.
                                            OnTransferWindowInfoUpdated(new ServerApiData.CheckTransfersAvailability());
                                        });
                        });
                });
        }

        public void SwitchToScene(string sceneName, params object[] args)
        {
            // Switching to the scene already shown does nothing, so repeated tab clicks don't
            // restart it.
            if (_currentUiScene == sceneName)
            {
                return;
            }

            // Entering "Settings" hides the frame; any other scene shows it again if it was
            // hidden.
            ChangeViewIfEnteringSettings(sceneName != "Settings");

            System.Action switchScene = () =>
                {
                    if (!string.IsNullOrEmpty(_currentUiScene))
                    {
                        GameObject currentScene = SceneManager.GetScene(_currentUiScene);

                        if (currentScene != null)
                        {
                            currentScene.SetActive(false);
                        }
                    }

                    // An empty name only clears the current scene after hiding it.
                    if (string.IsNullOrEmpty(sceneName))
                    {
                        _currentUiScene = sceneName;
                        return;
                    }

                    // Registered arguments come first and call arguments after; for settings that
                    // gives this state, the animation controller and then the SettingsData.
                    List<object> param = new List<object>(_subStates[sceneName].Value);

                    if (args != null)
                    {
                        param.AddRange(args);
                    }

                    _substateManager.SetState(_subStates[sceneName].Key, param.ToArray());
                    GameObject scene = SceneManager.GetScene(sceneName);

                    if (scene != null)
                    {
                        scene.SetActive(true);
                    }

                    _currentUiScene = sceneName;
                };

            // With a scene shown, switchScene runs as its behaviour's finish callback, after the
            // exit animation; with none, it runs at once.
            if (!string.IsNullOrEmpty(_currentUiScene))
            {
                ISceneFinisher currentScene = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
                currentScene?.FinishScene(switchScene);
            }
            else
            {
                switchScene();
            }
        }

        public void SwitchState(Type stateType, params object[] args)
        {
            // Only the main menu gets the stadium splash.
            bool showStadium = stateType == typeof(GameMenuState);
            // If the current scene's behaviour is known it finishes first, then the splash is
            // shown, and the new state is set only when the splash calls back.
            if (!string.IsNullOrEmpty(_currentUiScene) && _sceneBehaviors.ContainsKey(_subStates[_currentUiScene].Key))
            {
                ISceneFinisher currentScene = _sceneBehaviors[_subStates[_currentUiScene].Key] as ISceneFinisher;
                currentScene?.FinishScene(()=>
                    {
                        _splashScreen.ShowLevelSplashScreen(() =>
                            {
                                _stateManager.SetState(stateType, args);
                            }, showStadium);
                    });
             
            }
            else
            {
                _splashScreen.ShowLevelSplashScreen(() =>
                    {
                        _stateManager.SetState(stateType, args);
                    }, showStadium);
            }
        }

        public void SwitchToMainMenu()
        {
            SwitchState(typeof(GameMenuState));
        }

        public void ProcessSettingsClick(bool settingsOpened)
        {
            if (!settingsOpened)
            {
                // The scene before settings is kept so the second click returns there and
                // ChangeViewIfEnteringSettings can select the matching tab.
                _preSettingsScene = _currentUiScene;
                SettingsData parameters = new SettingsData
                {
                    SceneName = _preSettingsScene,
                    ShowBackButton = false,
                    ShowLoginButton = true
                };
                SwitchToScene("Settings", parameters);
            }
            else
            {
                SwitchToScene(_preSettingsScene);
            }
        }

        public void SetSubstates(System.Action<int> spriteSetter, System.Action<bool> sceneEnder, GameObject sellButton)
        {
            _subStates = new Dictionary<string, KeyValuePair<System.Type, object[]>>();
            // Argument values are boxed at this call, so later changes to _isOnTutorial or
            // IsBuyTeam don't reach the substates.
            AddSubState("TransfersBuySelector", typeof(TransfersBuySelectorState), this, spriteSetter, sellButton, _isOnTutorial);
            AddSubState("TransfersAuction", typeof(TransfersAuctionState), this);
            AddSubState("TransfersAgents", typeof(TransfersAgentsState), this, spriteSetter, IsBuyTeam, sceneEnder);
            AddSubState("TransfersSell", typeof(TransfersSellState), this);
            AddSubState("Settings", typeof(SettingsState), this, UiAnimationController);
            AddSubState("TutorialScreenCards", typeof(TutorialScreenCardsState), this);
        }

        public void ProcessCurrencyAddClick(ECurrencyType type)
        {
            // The shop gets this state's type and the chosen currency.
            SwitchState(typeof(ShopState), typeof(TransfersRootState), type);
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
            // A user with both tutorials unplayed gets IsBuyTeam, _isOnTutorial and IsAvailable
            // all true; after winning a match but before the transfer tutorial only the last two
            // are true; with both played all three are false until the server answers.
            IsBuyTeam = !UserGameDataController.User.TutorialStates[ETutorialState.MatchWon].IsTutorialPlayed;
            _isOnTutorial = IsBuyTeam || !UserGameDataController.User.TutorialStates[ETutorialState.Transfer].IsTutorialPlayed;
            IsAvailable = IsBuyTeam || _isOnTutorial;
            // StartWithCards is set only when an argument is pushed.
            if (args.Length > 0)
            {
                StartWithCards = (bool) args[0];
            }
            ParentStateSwitcher = _stateManager;
            // This order is the tab order used by SwitchToScene(int) and
            // ChangeViewIfEnteringSettings.
            StateUiScenes = new string[]
                {
                    "TransfersBuySelector",
                    "TransfersSell",
                    "TransfersAuction",
                    "TransfersAgents",
                    "Settings",
                    "TutorialScreenCards"
                };
        }

        private void ChangeViewIfEnteringSettings(bool show)
        {
            // Only a change in visibility animates; _isViewShown is updated either way.
            if (!show && _isViewShown)
            {
                _view.EndScene(true);
            }
            else if (show && !_isViewShown)
            {
                _view.StartScene();
                // Coming back from settings re-selects the tab of the scene left: 0 for the buy
                // selector, 1 for sell.
                if (_preSettingsScene == "TransfersBuySelector")
                {
                    _view.SceneToggle.SetToggleIndex(0);
                }
                else if (_preSettingsScene == "TransfersSell")
                {
                    _view.SceneToggle.SetToggleIndex(1);
                }
            }
            _isViewShown = show;
        }

        private void OnTransferWindowInfoUpdated(ServerApiData.CheckTransfersAvailability checkTransfersAvailability)
        {
            // Availability is the server's auction flag or the tutorial flag, so tutorials open
            // even while the auction is closed.
            IsAvailable = UserGameDataController.Transfers.AuctionAvailable || _isOnTutorial;
            if (IsAvailable)
            {
                // Order of choice: tutorial cards, then the agents scene for buying the team, then
                // _startScene; when unavailable no sub-scene opens and the frame shows the wait
                // panel.
                if (StartWithCards)
                {
                    _splashScreen.ShowSceneSplashScreen(string.Empty, ProcessTutorialSkipping);
                }
                else if (IsBuyTeam)
                {
                    SwitchToScene("TransfersAgents");
                }
                else
                {
                    _splashScreen.HideSceneSplashScreen();
                    SwitchToScene(_startScene);
                }
            }
            else
            {
                _splashScreen.HideSceneSplashScreen();
            }
            ShowFadingScreenEffect(true, cAnimationTime);
            _graphicController.LoadGraphicLevel();

            // On the first response the switch above runs before this map exists, which works
            // because no scene is current yet.
            _sceneBehaviors = new Dictionary<System.Type, UnitySceneBehaviour>
                {
                    {typeof(TransfersBuySelectorState), GetSceneBehaviour<TransfersBuySelectorBehaviour>()},
                    {typeof(TransfersAuctionState), GetSceneBehaviour<TransfersAuctionBehaviour>()},
                    {typeof(TransfersAgentsState), GetSceneBehaviour<TransfersAgentsBehaviour>()},
                    {typeof(TransfersSellState), GetSceneBehaviour<TransfersSellBehaviour>()},
                    {typeof(SettingsState), GetSceneBehaviour<SettingsBehaviour>()},
                    {typeof(TutorialScreenCardsState), GetSceneBehaviour<TutorialScreenCardsBehaviour>()}
                };
            _view = GetLevelBehaviour<TransfersRootBehaviour>();
            _view.StartScene();
        }

        private void ProcessTutorialSkipping()
        {
            _splashScreen.ShowSceneSplashScreen(string.Empty);
            // The first 15 market players in order are kept: 20 on the market gives 15, 10 gives
            // all 10; they reach the cards scene with true after its registered arguments.
            UserGameDataController.Team.GetMarketPlayers(market =>
                {
                    List<PlayerInfo> players = new List<PlayerInfo>();
                    foreach (PlayerInfo player in market.Players)
                    {
                        players.Add(player);
                        if (players.Count == cTeamPlayersLimit)
                        {
                            break;
                        }
                    }
                    SwitchToScene("TutorialScreenCards", players.ToArray(), true);
                }, null);
        }

        private void AddSubState(string sceneName, System.Type stateType, params object[] args)
        {
            _subStates.Add(sceneName, new KeyValuePair<System.Type, object[]>(stateType, args));
        }

        private void CheckScene(System.Action callback)
        {
            StartCoroutine(SceneLoadingWaiter(callback, StateUiScenes));
        }

        private IEnumerator SceneLoadingWaiter(System.Action callback, params string[] scenes)
        {
            bool loaded = false;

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

        public IUiAnimationAlternative UiAnimationController { get; private set; }
        public IUserGameData UserGameDataController { get; private set; }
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
        public Camera LevelOverlayCamera { get; set; }
        public bool IsAvailable { get; private set; }
        public bool IsBuyTeam { get; private set; }
        public bool StartWithCards { get; private set; }
        public string CurrentScene
        {
            get
            {
                return _currentUiScene;
            }
        }
    }
}
