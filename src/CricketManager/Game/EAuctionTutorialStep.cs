/*
 * Auction tutorial steps, valued 0 to 3 in declared order.
 */
namespace CricketManager.Game
{
    public enum EAuctionTutorialStep
    {
        TransfersIntroduction,
        AuctionIntroduction,
        FreeAgentsIntroduction,
        SellSectionIntroduction
    }
}
