/*
 * Asks the User section for daily bonus information and turns that callback-based request into a
 * coroutine. IsCompleted becomes true on success and on failure, and IsSuccessfull tells the two
 * apart; the response object is not stored.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using static CricketManager.Game.ServerApiData;

    public class GetDailyBonusInfoOperation : UserDataOperation
    {
        public GetDailyBonusInfoOperation(IUserGameData dataController)
            : base(dataController)
        {
        }

        public override IEnumerator SendRequest()
        {
            this.IsSuccessfull = false;
            this.IsCompleted = false;

            this.UserGameData.User.GetDailyBonusesInfo(this.OnDataUpdated, this.OnRequestFailed);

            // Polled once per frame until the request answers.
            while (!this.IsCompleted)
            {
                yield return 0;
            }
        }

        private void OnDataUpdated(GetDailyBonusesInfo userInfo)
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
