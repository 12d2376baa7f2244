/*
 * Asks the User section for daily quest information and wraps the callback-based request in a
 * coroutine. Success and failure both set IsCompleted, and only IsSuccessfull separates them; the
 * received quest data is dropped.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using static CricketManager.Game.ServerApiData;

    public class GetDailyQuestInfoOperation : UserDataOperation
    {
        public GetDailyQuestInfoOperation(IUserGameData dataController)
            : base(dataController)
        {
        }

        public override IEnumerator SendRequest()
        {
            this.IsSuccessfull = false;
            this.IsCompleted = false;

            this.UserGameData.User.GetDailyQuestInfo(this.OnDataUpdated, this.OnRequestFailed);

            // Polled once per frame until the request answers.
            while (!this.IsCompleted)
            {
                yield return 0;
            }
        }

        private void OnDataUpdated(GetDailyQuestInfo userInfo)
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
