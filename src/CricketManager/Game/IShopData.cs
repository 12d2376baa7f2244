/*
 * Shop calls: buying currency with payment data, buying boosters by id, listing soft and hard
 * currency packs and boosters, the commercial start and reward calls, and promo gifts.
 * CommercialReward sends a token id, a user id and a signature, and CommercialToken is a settable
 * string kept alongside.
 */
using System;

namespace CricketManager.Game
{
    public interface IShopData
    {
        string CommercialToken { get; set; }

        void BuyCurrency(int itemId, string paymentData,
                         Action<ServerApiData.BuyCurrency> onDataUpdated = null,
                         Action<RequestErrorData> onRequestFailed = null);

        void BuyBooster(int boosterId,
                        Action<ServerApiData.BuyBooster> onDataUpdated = null,
                        Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Only the two currency lists take a forced flag, defaulting to false; GetBoostersList has
        /// none.
        /// </summary>
        void GetSoftCurrencyList(Action<ServerApiData.GetSoftCurrencyList> onDataUpdated = null,
                                 Action<RequestErrorData> onRequestFailed = null, bool forced = false);

        void GetHardCurrencyList(Action<ServerApiData.GetHardCurrencyList> onDataUpdated = null,
                                 Action<RequestErrorData> onRequestFailed = null, bool forced = false);

        void GetBoostersList(Action<ServerApiData.GetBoostersList> onDataUpdated = null,
                             Action<RequestErrorData> onRequestFailed = null);

        void CommercialStart(Action<ServerApiData.StartCommercial> onDataUpdated = null,
                             Action<RequestErrorData> onRequestFailed = null);

        void CommercialReward(string tokenId, string userId, string signature,
                              Action<ServerApiData.RewardCommercial> onDataUpdated = null,
                              Action<RequestErrorData> onRequestFailed = null);

        void ReceiveGiftByPromo(int promoId,
                                Action<ServerApiData.ReceiveGift> onDataUpdated = null,
                                Action<RequestErrorData> onRequestFailed = null);
    }
}
