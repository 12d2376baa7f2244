/*
 * Holds one bet on an auction: its id, the owner's id and name, the auction's id, and the currency
 * amount.
 */
namespace CricketManager.Game
{
    public class AuctionBetInfo
    {
        #region Properties
        public int BetId { get; set; }
        public int BetOwnerId { get; set; }
        public int AuctionId { get; set; }
        public int CurrencyAmount { get; set; }
        public string BetOwner { get; set; }
        #endregion Properties
    }
}
