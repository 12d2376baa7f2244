namespace CricketManager.Game {
	public enum ECurrencyType {
		SoftCurrency,
		HardCurrency,

		// The currencies under the names the screens use: coins are soft, the VIP price is hard
		Soft = SoftCurrency,
		Coin = SoftCurrency,
		CoinsPack = SoftCurrency,
		Hard = HardCurrency,
		Vip = HardCurrency
	}
}
