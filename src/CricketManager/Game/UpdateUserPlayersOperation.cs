/*
 * Refreshes the user's players through the Team section as a pollable coroutine. The -1, false and
 * true arguments are forwarded unchanged. Both callbacks set IsCompleted, and only success sets
 * IsSuccessfull; the player array it receives is dropped.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using static CricketManager.Game.ServerApiData;

    public class UpdateUserPlayersOperation : UserDataOperation
    {
        public UpdateUserPlayersOperation(IUserGameData dataController)
            : base(dataController)
        {
        }

        public override IEnumerator SendRequest()
        {
            this.IsSuccessfull = false;
            this.IsCompleted = false;

            this.UserGameData.Team.UpdateUserPlayers(-1, false, this.OnDataUpdated, this.OnRequestFailed, true);

            // Yields each frame until the Team request answers.
            while (!this.IsCompleted)
            {
                yield return 0;
            }
        }

        private void OnDataUpdated(PlayerInfo[] playerInfos)
        {
            this.IsCompleted = true;
            this.IsSuccessfull = true;
        }

        private void OnRequestFailed(RequestErrorData errorData)
        {
            this.IsCompleted = true;
            this.IsSuccessfull = false;
        }
    }
}
