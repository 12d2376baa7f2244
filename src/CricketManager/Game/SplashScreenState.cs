/*
 * State behind the loading screen. A push reads two optional training flags, resets request
 * tracking and subscribes to socket connection changes, and a reconnect reloads all data on the
 * main thread. EndSplashScreen unsubscribes and moves to GameMenuState, with training flags chosen
 * from the tutorial's state and the count of active bought players.
 */
using Cricket.Messaging;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
    public class SplashScreenState : CricketManagerState
    {
        public IUserGameData UserGameDataController { get; set; }
        
        private bool _isOnTraining;
        private bool _isFinishingTraining;
        private IMainThreadOperationController _mainThreadOperation;
        
        public void EndSplashScreen()
        {
            // Removed first so that a reconnect after leaving the loading screen no longer reloads
            // data. Each push adds one subscription, and only this line removes it.
            WebSocketConnection.OnConnectionStatusChanged -= OnConnectionChanged;
            UserGameDataController.User.GetTutorialState(ETutorialState.Tutorial, state =>
            {
                // A finished tutorial opens the menu without training.
                if (state.TutorialInfo.IsCompleted)
                {
                    _stateManager.SetState<GameMenuState>(
                        false, _isFinishingTraining
                        );
                }
                else
                {
                    UserGameDataController.Team.GetMarketPlayers(players =>
                    {
                        int boughtPlayersNumber = 0;
                        foreach (var playersInfo in players.BoughtPlayers)
                        {
                            boughtPlayersNumber += playersInfo.IsMarketPlayerActive ? 1 : 0 ;
                        }
                        // Fifteen or more active players skip the tutorial before the menu opens
                        // without training. For example, 16 bought with 15 active still skips,
                        // while 14 active opens the menu with the pushed _isOnTraining flag.
                        if (boughtPlayersNumber >= 15)
                        {
                            UserGameDataController.User.SkipTutorialState(ETutorialState.Tutorial,
                                tutorialState =>
                                {
                                    _stateManager.SetState<GameMenuState>(
                                        false, _isFinishingTraining
                                    );
                                });
                        }
                        else
                        {
                            _stateManager.SetState<GameMenuState>(
                                _isOnTraining, _isFinishingTraining
                            );
                        }
                        
                    });
                    
                }
            });
        }

        protected override void OnInitDependencies()
        {
            base.OnInitDependencies();
            UserGameDataController = ResolveDependency<IUserGameData>();
            _mainThreadOperation = ResolveDependency<IMainThreadOperationController>();
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);
            // With fewer than two arguments the flags keep their values from an earlier push,
            // false at first. Arguments that are not bool make the casts throw.
            if (args.Length > 1)
            {
                _isOnTraining = (bool) args[0];
                _isFinishingTraining = (bool) args[1];
            }
            WebSocketConnection.OnConnectionStatusChanged += OnConnectionChanged;
            UserGameDataController.ResetUpdatedRequest();
            ResolveDependency<IRequestDependencyController>().ResetDependencies();
        }

        private void UpdateData()
        {
            UserGameDataController.UpdateAllData();
        }

        /// <summary>
        /// The connection's state comes from the socket's thread; when it is back while loading,
        /// the data is loaded again on the main thread.
        /// </summary>
        private void OnConnectionChanged(bool isConnected)
        {
            if (isConnected)
            {
                _mainThreadOperation.RunOnMainThread(UpdateData);
            }
        }
    }
}
