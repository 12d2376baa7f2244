namespace CricketManager.Game {
	public enum ECurrencyType {
		SoftCurrency,
		HardCurrency
	}
}
