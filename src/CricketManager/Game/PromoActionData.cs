namespace CricketManager.Game
{
    /// <summary>
    /// A promo action: a shop sale or a gift, with its values (e.g. 20 percent off, 500 coins).
    /// </summary>
    public class PromoActionData
    {
        #region Properties

        public int Id { get; set; }
        public EPromoActionType Type { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public PromoActionValue[] Values { get; set; }
        public bool IsExpired { get; set; }
        public bool IsTaken { get; set; }

        #endregion Properties
    }
}
