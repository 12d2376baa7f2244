using System;

namespace CricketManager.Game
{
    /// <summary>
    /// A booster in the shop. Once bought it lasts Duration days, until ExpireDate.
    /// </summary>
    public class ShopBoosterItem
    {
        #region Properties

        public int BoosterId { get; set; }
        public string Name { get; set; }
        public string IconUrl { get; set; }
        public int Price { get; set; }
        public int Duration { get; set; }
        public bool IsBought { get; set; }
        public DateTime ExpireDate { get; set; }

        #endregion Properties
    }
}
