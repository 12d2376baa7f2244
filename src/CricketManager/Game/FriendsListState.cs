/*
 * Substate of the friends list: takes the players fade action from its first push argument and,
 * when a friend is picked, switches the root friends state to the information screen.
 */
using System;
using PrineFen.Foundation;

namespace CricketManager.Game
{
    public class FriendsListState : CricketSubstate<FriendsListBehaviour>   
    {
        public Action<bool> ShowPlayers{ get; set; }     

        public void ProcessShowPlayerInfo(int userId, int teamId)
        {
            FriendsRootState rootSubstate = SubSceneSwitcher as FriendsRootState;
            if (rootSubstate != null)
            {
                rootSubstate.SwitchToState<InformationRootState>(userId, teamId, typeof(FriendsRootState));
            }
        }

        protected override void OnPush(params object[] args)
        {
            base.OnPush(args);
            ShowPlayers = (Action<bool>)StateArguments[0];
        }
    }
}
