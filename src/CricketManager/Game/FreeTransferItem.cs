/*
 * Holds one free transfer: its id and price, the seller, the player, and the sold and bought
 * times.
 */
using System;

namespace CricketManager.Game
{
    public class FreeTransferItem
    {
        #region Properties
        public int TransferId { get; set; }
        public int TransferPrice { get; set; }
        public BaseUserInfo Owner { get; set; }
        public PlayerInfo SellingPlayer { get; set; }
        public DateTime SoldTime { get; set; }
        public DateTime BoughtTime { get; set; }
        #endregion Properties
    }
}
