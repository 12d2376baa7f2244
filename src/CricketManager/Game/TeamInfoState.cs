using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// Team information sub-state: the team's name, logo and kit. Pushed by the team root with the
    /// team players' and team strategy's buttons, which its view moves with its own animations.
    /// </summary>
    public class TeamInfoState : CricketSubstate<TeamInfoBehaviour>
    {
        public GameObject TeamPlayersButton { get; private set; }
        public GameObject TeamStrategyButton { get; private set; }

        /// <summary>
        /// Opens the shop on the currency's page; the shop returns to the team screen.
        /// </summary>
        public void ProcessAddCurrencyClick(ECurrencyType type)
        {
            SplashScreen.ShowLevelSplashScreen(() =>
            {
                SubSceneSwitcher.ParentStateSwitcher.SetState<ShopState>(new object[] { typeof(TeamRootState), type });
            });
        }

        protected override void OnPush(object[] args)
        {
            base.OnPush(args);

            TeamPlayersButton = (GameObject)StateArguments[0];
            TeamStrategyButton = (GameObject)StateArguments[1];
        }
    }
}
