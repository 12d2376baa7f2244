/*
 * Loads the shop's booster list as a coroutine that can be polled. The flags are cleared first so
 * a restarted run does not report the previous outcome. Either callback then sets IsCompleted, and
 * the list it receives is discarded.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using static CricketManager.Game.ServerApiData;

    public class GetBoosterItemsOperation : UserDataOperation
    {
        public GetBoosterItemsOperation(IUserGameData dataController)
            : base(dataController)
        {
        }

        public override IEnumerator SendRequest()
        {
            this.IsSuccessfull = false;
            this.IsCompleted = false;

            this.UserGameData.Shop.GetBoostersList(this.OnDataUpdated, this.OnRequestFailed);

            // Waits frame by frame for the server callback.
            while (!this.IsCompleted)
            {
                yield return 0;
            }
        }

        private void OnDataUpdated(GetBoostersList currencyList)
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
