/*
 * Represents a mail entry tied to a transfer offer. It holds the offer id, the user and team
 * involved, the player and price, and the letter type and transfer status.
 */
namespace CricketManager.Game
{
    public class MailContactsItem
    {
        public int OfferId { get; set; }
        public string UserName { get; set; }
        public string TeamName { get; set; }
        public string PlayerName { get; set; }
        public int UserId { get; set; }
        public PlayerInfo PlayerInfo { get; set; }
        public int PlayerId { get; set; }
        public int Price { get; set; }
        public ELetterType LetterType { get; set; }
        public ETransferStatus TransferStatus { get; set; }

        #region Constructors

        public MailContactsItem()
        {
        }

        #endregion
    }
}
