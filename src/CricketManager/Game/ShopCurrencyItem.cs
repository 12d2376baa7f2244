namespace CricketManager.Game
{
    /// <summary>
    /// A currency pack in the shop. Price is in real money, e.g. 4.99; ProductId is the store's id.
    /// </summary>
    public class ShopCurrencyItem
    {
        #region Properties

        public int ItemId { get; set; }
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public int Amount { get; set; }
        public int Bonus { get; set; }
        public float Price { get; set; }
        public bool IsBestPrice { get; set; }
        public bool IsMostPopular { get; set; }
        /// <summary>
        /// The sale running on this pack, or null.
        /// </summary>
        public PromoActionData PromoAction { get; set; }

        #endregion Properties
    }
}
