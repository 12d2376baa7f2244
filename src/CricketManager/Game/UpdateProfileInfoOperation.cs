/*
 * Refreshes the profile information through the User section and exposes the result as a coroutine
 * the batch refresh polls. The -1 first argument is passed on unchanged. Completion and success
 * are reported only through the flags, and the profile object is discarded.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using static CricketManager.Game.ServerApiData;

    public class UpdateProfileInfoOperation : UserDataOperation
    {
        public UpdateProfileInfoOperation(IUserGameData dataController)
            : base(dataController)
        {
        }

        public override IEnumerator SendRequest()
        {
            this.IsSuccessfull = false;
            this.IsCompleted = false;

            this.UserGameData.User.UpdateProfileInfo(-1, this.OnDataUpdated, this.OnRequestFailed);

            // Yields each frame until a callback marks completion.
            while (!this.IsCompleted)
            {
                yield return 0;
            }
        }

        private void OnDataUpdated(GetProfileInfo profileInfo)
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
