namespace CricketManager.Game {
	public enum EPromoActionValueType {
		Percent,
		SoftCurrency,
		HardCurrency,

		// The currencies under the names the promo letters use
		Coins = SoftCurrency,
		Gems = HardCurrency
	}
}
