/*
 * States a transfer offer can hold or be answered with.
 */
namespace CricketManager.Game
{
    public enum ETransfersOfferStatus
    {
        Refused,

        Accepted,

        Canceled,

        Waiting
    }
}
