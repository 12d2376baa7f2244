/*
 * Retrieves the hard-currency shop list through the Shop section and waits for it inside a
 * coroutine. The false third argument is passed on as it is. The outcome is reported only through
 * the two flags, not through the list.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using static CricketManager.Game.ServerApiData;

    public class GetHardCurrencyItemsOperation : UserDataOperation
    {
        public GetHardCurrencyItemsOperation(IUserGameData dataController)
            : base(dataController)
        {
        }

        public override IEnumerator SendRequest()
        {
            this.IsSuccessfull = false;
            this.IsCompleted = false;

            this.UserGameData.Shop.GetHardCurrencyList(this.OnDataUpdated, this.OnRequestFailed, false);

            // One yield per frame until a callback runs.
            while (!this.IsCompleted)
            {
                yield return 0;
            }
        }

        private void OnDataUpdated(GetHardCurrencyList currencyList)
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
