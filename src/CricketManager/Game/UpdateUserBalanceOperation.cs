/*
 * Refreshes the user balance through the Statistics section as a coroutine with completion flags.
 * The flags are reset before sending so that a retry reports fresh state. Either callback ends the
 * wait, and the balance it receives is not kept.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using static CricketManager.Game.ServerApiData;

    public class UpdateUserBalanceOperation : UserDataOperation
    {
        public UpdateUserBalanceOperation(IUserGameData dataController)
            : base(dataController)
        {
        }

        public override IEnumerator SendRequest()
        {
            this.IsSuccessfull = false;
            this.IsCompleted = false;

            this.UserGameData.Statistics.UpdateUserBalance(this.OnDataUpdated, this.OnRequestFailed);

            // Polled once per frame until the answer arrives.
            while (!this.IsCompleted)
            {
                yield return 0;
            }
        }

        private void OnDataUpdated(Balance balance)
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
