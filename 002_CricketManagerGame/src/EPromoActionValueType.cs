namespace CricketManager.Game {
	public enum EPromoActionValueType {
		Percent,
		SoftCurrency,
		HardCurrency
	}
}
