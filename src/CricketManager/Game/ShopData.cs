/*
 * Sends shop requests to the server: buying currency and boosters, listing shop items, starting
 * and rewarding commercials, and claiming promo gifts. Each method packs its inputs into named
 * ServerApiArgument values and hands them to SendRequest along with the caller's success and
 * failure callbacks. The three list methods share a cache on DataControllerRoot. They answer from
 * the stored item arrays when these exist and are younger than _updateRate. Otherwise they request
 * the list and store the result before calling back. CommercialStart keeps the token the server
 * returns in CommercialToken.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{
    public class ShopData : DataControllerSection, IShopData
    {
        /// <summary>
        /// One day (the constructor takes days, hours, minutes, seconds, milliseconds); stored
        /// lists younger than this are served without a request.
        /// </summary>
        private readonly TimeSpan _updateRate = new TimeSpan(1, 0, 0, 0, 0);

        public ShopData(UserGameDataController controllerBase, IServerApi serverApi) : base(controllerBase, serverApi)
        {
        }

        /// <summary>
        /// The integer id is sent as its decimal string, paymentData is passed through unchanged,
        /// and a fixed paymentToken value is added.
        /// </summary>
        public void BuyCurrency(int itemId, string paymentData, Action<ServerApiData.BuyCurrency> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            var argument1 = new ServerApiArgument("shopItemId", Convert.ToString(itemId));
            var argument2 = new ServerApiArgument("paymentData", paymentData);
            var argument3 = new ServerApiArgument("paymentToken", Convert.ToString(1));
            SendRequest(onDataUpdated, onRequestFailed, argument1, argument2, argument3);
        }

        public void BuyBooster(int boosterId, Action<ServerApiData.BuyBooster> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            var argument1 = new ServerApiArgument("shopBoosterId", Convert.ToString(boosterId));
            var argument2 = new ServerApiArgument("paymentToken", Convert.ToString(1));
            SendRequest(onDataUpdated, onRequestFailed, argument1, argument2);
        }
        /// <summary>
        /// Set only by CommercialStart's success handler in this class; CommercialReward does not
        /// read it and takes its token id as a parameter instead.
        /// </summary>
        public string CommercialToken { get; set; }

        public void GetSoftCurrencyList(Action<ServerApiData.GetSoftCurrencyList> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null, bool forced = false)
        {
            // The cached items are used only if they are stored, the elapsed time is under one day
            // and forced is false. For example, 5 hours since the stored time returns the cached
            // items, while 25 hours or forced=true sends a new request.
            var timeSpan = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetSoftCurrencyList), "currency");
            if (DataControllerRoot.SoftCurrencyItems != null && timeSpan < _updateRate && !forced)
            {
                var act = new ServerApiData.GetSoftCurrencyList { Items = DataControllerRoot.SoftCurrencyItems };
                DataControllerRoot.ProcessCallback(onDataUpdated, act);
                return;
            }
            // On success the list is stored before the caller is called back, so the callback and
            // later calls both see the new items.
            Action<ServerApiData.GetSoftCurrencyList> action = list =>
            {
                DataControllerRoot.SoftCurrencyItems = list.Items;
                DataControllerRoot.ProcessCallback(onDataUpdated, list);
            };

            var argument = new ServerApiArgument("type", "softCurrency");
            SendRequest(action, onRequestFailed, argument);
        }

        public void GetHardCurrencyList(Action<ServerApiData.GetHardCurrencyList> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null, bool forced = false)
        {
            // Same cache rule as the soft currency list, but on HardCurrencyItems; the "currency"
            // key is the same one the soft list uses.
            var timeSpan = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetHardCurrencyList), "currency");
            if (DataControllerRoot.HardCurrencyItems != null && timeSpan < _updateRate && !forced)
            {
                var act = new ServerApiData.GetHardCurrencyList { Items = DataControllerRoot.HardCurrencyItems };
                DataControllerRoot.ProcessCallback(onDataUpdated, act);
                return;
            }
            Action<ServerApiData.GetHardCurrencyList> action = list =>
            {
                DataControllerRoot.HardCurrencyItems = list.Items;
                DataControllerRoot.ProcessCallback(onDataUpdated, list);
            };

            var argument = new ServerApiArgument("type", "hardCurrency");
            SendRequest(action, onRequestFailed, argument);
        }

        public void GetBoostersList(Action<ServerApiData.GetBoostersList> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // There is no forced flag here, so while stored boosters are under a day old a caller
            // cannot trigger a fresh request through this method.
            var timeSpan = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetBoostersList), "boosters");
            if (DataControllerRoot.BoosterItems != null && timeSpan < _updateRate)
            {
                var act = new ServerApiData.GetBoostersList { Items = DataControllerRoot.BoosterItems };
                DataControllerRoot.ProcessCallback(onDataUpdated, act);
                return;
            }
            Action<ServerApiData.GetBoostersList> action = list =>
            {
                DataControllerRoot.BoosterItems = list.Items;
                DataControllerRoot.ProcessCallback(onDataUpdated, list);
            };

            var argument = new ServerApiArgument("type", "booster");
            SendRequest(action, onRequestFailed, argument);
        }

        public void CommercialStart(Action<ServerApiData.StartCommercial> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // The token is stored before the callback runs, so the callback can already read
            // CommercialToken.
            Action<ServerApiData.StartCommercial> action = list =>
            {
                CommercialToken = list.CommercialToken;
                DataControllerRoot.ProcessCallback(onDataUpdated, list);
            };
            
            SendRequest(action, onRequestFailed);
        }

        public void CommercialReward(string tokenId, string userId, string signature, Action<ServerApiData.RewardCommercial> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // The three reward values are packed into one JSON object and sent as a single
            // serialized tokenData argument rather than as three separate arguments.
            var tokenData = new SimpleJSON.JSONClass();
            tokenData.Add("tokenId", tokenId);
            tokenData.Add("userId", userId);
            tokenData.Add("signature", signature);
            var argument = new ServerApiArgument("tokenData", tokenData.ToString());
            SendRequest(onDataUpdated, onRequestFailed, argument);
        }

        public void ReceiveGiftByPromo(int promoId, Action<ServerApiData.ReceiveGift> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // The promo id goes to the server under the plain key "id", as its decimal string.
            var argument = new ServerApiArgument("id", Convert.ToString(promoId));
            SendRequest(onDataUpdated, onRequestFailed, argument);
        }
    }
}
