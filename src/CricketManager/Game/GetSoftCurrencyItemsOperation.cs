/*
 * Retrieves the soft-currency shop list through the Shop section and waits for it inside a
 * coroutine. The false third argument is passed on unchanged. The result shows only in the two
 * flags, and the list itself is discarded.
 */
namespace CricketManager.Game
{
    using System.Collections;
    using static CricketManager.Game.ServerApiData;

    public class GetSoftCurrencyItemsOperation : UserDataOperation
    {
        public GetSoftCurrencyItemsOperation(IUserGameData dataController)
            : base(dataController)
        {
        }

        public override IEnumerator SendRequest()
        {
            this.IsSuccessfull = false;
            this.IsCompleted = false;

            this.UserGameData.Shop.GetSoftCurrencyList(this.OnDataUpdated, this.OnRequestFailed, false);

            // One yield per frame until a callback runs.
            while (!this.IsCompleted)
            {
                yield return 0;
            }
        }

        private void OnDataUpdated(GetSoftCurrencyList currencyList)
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
