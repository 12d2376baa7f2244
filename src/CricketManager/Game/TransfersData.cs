/*
 * Holds the client's view of the transfer market and wraps each auction and free-agent call as a
 * request through the inherited SendRequest. Only CheckTransfersAvailability stores anything: its
 * reply sets AuctionStartTime and AuctionAvailable before the caller's callback runs.
 * TimeUntilAuction is worked out from that start time on every read. The other methods turn their
 * parameters into named string arguments and pass the caller's callbacks on, so their results are
 * handled by the caller alone.
 */
using System;

using UnityEngine;

using SimpleJSON;

namespace CricketManager.Game
{ 
    public class TransfersData : DataControllerSection, ITransfersData
    {
        #region Public Fields
        public DateTime AuctionStartTime { get; set; }

        public TimeSpan TimeUntilAuction
        {
            get
            {
                // The difference is taken against UtcNow, so AuctionStartTime is read as a UTC
                // time; before any availability check the start is DateTime.MinValue, which gives
                // a large negative span.
                TimeSpan span = AuctionStartTime - DateTime.UtcNow;

                // A start time already passed is clamped to zero, never negative: start 12:00 and
                // now 12:05 gives minus five minutes, returned as TimeSpan.Zero.
                span = span.TotalSeconds < 0 ? TimeSpan.Zero : span;

                return span;
            }
        }

        public bool AuctionAvailable { get; set; }
        #endregion
        #region Constructor
        public TransfersData(UserGameDataController controllerBase, IServerApi serverApi)
            : base(controllerBase, serverApi)
        {
            // MinValue marks that no start time has been received yet, and TimeUntilAuction reads
            // it as zero.
            AuctionStartTime = DateTime.MinValue;
        }
        #endregion
        #region Public Methods
        public void CheckTransfersAvailability(Action<ServerApiData.CheckTransfersAvailability> onDataUpdated = null,
                                                           Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.CheckTransfersAvailability> checkTransfersAvailability = (ServerApiData.CheckTransfersAvailability data) =>
                {
                    // Both values are written before the caller's callback runs, so the callback
                    // already sees the new start time and flag.
                    AuctionStartTime = data.AuctionStartTime;
                    AuctionAvailable = data.TransfersAvailable;
                    Helper.Callback.Invoke(onDataUpdated, data);
                };

            SendRequest(checkTransfersAvailability, onRequestFailed);
        }
                
        public void GetAuctionLots(Action<ServerApiData.GetAuctionLots> onDataUpdated = null,
                                   Action<RequestErrorData> onRequestFailed = null)
        {
            // Only the first page of at most 1000 lots is requested; lots past that are not
            // fetched by this call.
            var limitElements = new ServerApiArgument("limit", Convert.ToString(1000));
            var page = new ServerApiArgument("page", Convert.ToString(1));

            SendRequest(onDataUpdated, onRequestFailed, page, limitElements);
        }

        public void SellPlayerToAuction(int playerId, Action<ServerApiData.SellPlayerToAuction> onDataUpdated = null,
                                     Action<RequestErrorData> onRequestFailed = null)
        {
            var playerIdParam = new ServerApiArgument("playerId", Convert.ToString(playerId));

            SendRequest(onDataUpdated, onRequestFailed, playerIdParam);
        }

        public void CreateBid(int lotId, int amount, Action<ServerApiData.CreateBid> onDataUpdated = null,
                     Action<RequestErrorData> onRequestFailed = null)
        {
            // Both values go as decimal strings, so lot 42 with a bid of 500 sends auctionLotId
            // "42" and bidAmount "500".
            var lotIdParam = new ServerApiArgument("auctionLotId", Convert.ToString(lotId));
            var bidAmountParam = new ServerApiArgument("bidAmount", Convert.ToString(amount));

            SendRequest(onDataUpdated, onRequestFailed, lotIdParam, bidAmountParam);
        }
        
        public void CancelLot(int lotId, Action<ServerApiData.CancelLot> onDataUpdated = null,
                              Action<RequestErrorData> onRequestFailed = null)
        {
            var lotIdParam = new ServerApiArgument("auctionLotId", Convert.ToString(lotId));

            SendRequest(onDataUpdated, onRequestFailed, lotIdParam);
        }

        public void GetFreeAgents(Action<ServerApiData.GetFreeAgents> onDataUpdated = null,
                                   Action<RequestErrorData> onRequestFailed = null)
        {
            var limitElements = new ServerApiArgument("limit", Convert.ToString(1000));
            var page = new ServerApiArgument("page", Convert.ToString(1));
            // The wrapper only forwards the reply; unlike CheckTransfersAvailability, no
            // free-agent list is kept on this object.
            Action<ServerApiData.GetFreeAgents> onFreeAgentsReceived = (agentList) =>
                {
                    Helper.Callback.Invoke(onDataUpdated, agentList);
                };

            SendRequest(onFreeAgentsReceived, onRequestFailed, page, limitElements);
        }

        public void BuyFreeAgent(int playerId, bool isHardCurrency, Action<ServerApiData.BuyFreeAgent> onDataUpdated = null,
                                     Action<RequestErrorData> onRequestFailed = null)
        {
            var playerIdParam = new ServerApiArgument("playerId", Convert.ToString(playerId));
            // The currency is sent as a code: true gives "HC" and false gives "SC".
            var currencyType = new ServerApiArgument("currencyType", isHardCurrency ? "HC" : "SC");

            SendRequest(onDataUpdated, onRequestFailed, playerIdParam, currencyType);
        }

        public void SellFreeAgent(int playerId, Action<ServerApiData.SellFreeAgent> onDataUpdated = null,
                                    Action<RequestErrorData> onRequestFailed = null)
        {
            var playerIdParam = new ServerApiArgument("playerId", Convert.ToString(playerId));

            SendRequest(onDataUpdated, onRequestFailed, playerIdParam);
        }
        #endregion
    }
}
