namespace CricketManager.Game
{
    /// <summary>
    /// A closed auction lot, as sent with an "auction lot purchased" letter.
    /// </summary>
    public class AuctionLotHistoryInfo
    {
        #region Properties

        public int AuctionLotHistoryId { get; set; }
        public int PlayerId { get; set; }
        public int UserId { get; set; }
        public int WinnerUserId { get; set; }
        public int InitialPrice { get; set; }
        public int BidAmount { get; set; }

        #endregion Properties
    }
}
