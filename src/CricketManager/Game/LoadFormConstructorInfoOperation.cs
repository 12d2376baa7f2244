/*
 * Requests the player form data through the Team section as a pollable coroutine. The flags are
 * reset before sending so a retried run starts clean. Either callback completes the operation, and
 * the received forms are not kept.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using static CricketManager.Game.ServerApiData;

    public class LoadFormConstructorInfoOperation : UserDataOperation
    {
        public LoadFormConstructorInfoOperation(IUserGameData dataController)
            : base(dataController)
        {
        }

        public override IEnumerator SendRequest()
        {
            this.IsSuccessfull = false;
            this.IsCompleted = false;

            this.UserGameData.Team.LoadFormConstructorInfo(this.OnDataUpdated, this.OnRequestFailed);

            // Yields each frame until the Team request calls back.
            while (!this.IsCompleted)
            {
                yield return 0;
            }
        }

        private void OnDataUpdated(GetPlayerForms playerForms)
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
