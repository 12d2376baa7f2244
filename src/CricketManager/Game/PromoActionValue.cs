namespace CricketManager.Game
{
    /// <summary>
    /// One value of a promo action: its kind and amount.
    /// </summary>
    public class PromoActionValue
    {
        #region Properties

        public EPromoActionValueType Type { get; set; }
        public int Value { get; set; }

        #endregion Properties
    }
}
