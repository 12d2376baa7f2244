/*
 * Describes one auction lot: the player offered, its owner, initial and next price, end time, bets
 * and two status flags.
 */
using System;

namespace CricketManager.Game
{
    public class AuctionItem
    {
        #region Properties
        public int AuctionId { get; set; }
        public int OwnerId { get; set; }
        public int PlayerId { get; set; }
        public int InitialPrice { get; set; }
        public int NextPrice { get; set; }
        public DateTime EndTime { get; set; }
        public PlayerInfo Player { get; set; }
        public AuctionBetInfo[] Bets { get; set; }
        public bool IsFinished { get; set; }
        public bool IsEmpty { get; set; }
        #endregion Properties
    }

    /// <summary>
    /// Adds BetsInfo, a second AuctionBetInfo array held apart from the inherited Bets.
    /// </summary>
    public class DetailedAuctionItem : AuctionItem
    {
        #region Properties
        public AuctionBetInfo[] BetsInfo { get; set; }
        #endregion Properties
    }
}
