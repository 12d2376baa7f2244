/*
 * Refreshes the user information through the User section and waits for it inside a coroutine. The
 * -1 first argument is forwarded as it is. Success and failure both complete the operation, and
 * the received user info is ignored here.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using static CricketManager.Game.ServerApiData;

    public class UpdateUserInfoOperation : UserDataOperation
    {
        public UpdateUserInfoOperation(IUserGameData dataController)
            : base(dataController)
        {
        }

        public override IEnumerator SendRequest()
        {
            this.IsSuccessfull = false;
            this.IsCompleted = false;

            this.UserGameData.User.UpdateUserInfo(-1, this.OnDataUpdated, this.OnRequestFailed);

            // Yields each frame until one of the callbacks runs.
            while (!this.IsCompleted)
            {
                yield return 0;
            }
        }

        private void OnDataUpdated(GetUserInfo userInfo)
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
