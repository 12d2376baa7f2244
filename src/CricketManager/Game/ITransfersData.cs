/*
 * Declares the transfer market: an auction with lots, bids and cancellations, a free-agent pool
 * that can be bought from or sold to, and an availability check. Auction timing is held in three
 * properties; only TimeUntilAuction is read-only.
 */
using System;

namespace CricketManager.Game
{
    public interface ITransfersData
    {
        DateTime AuctionStartTime { get; set; }

        bool AuctionAvailable { get; set; }

        TimeSpan TimeUntilAuction { get; }

        void CheckTransfersAvailability(System.Action<ServerApiData.CheckTransfersAvailability> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetAuctionLots(System.Action<ServerApiData.GetAuctionLots> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void SellPlayerToAuction(int playerId, System.Action<ServerApiData.SellPlayerToAuction> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// The bid amount is an int, so bids are whole units.
        /// </summary>
        void CreateBid(int lotId, int amount, System.Action<ServerApiData.CreateBid> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void CancelLot(int lotId, System.Action<ServerApiData.CancelLot> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetFreeAgents(System.Action<ServerApiData.GetFreeAgents> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// isHardCurrency is the only currency choice among these methods.
        /// </summary>
        void BuyFreeAgent(int playerId, bool isHardCurrency, System.Action<ServerApiData.BuyFreeAgent> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void SellFreeAgent(int playerId, System.Action<ServerApiData.SellFreeAgent> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);
    }
}
