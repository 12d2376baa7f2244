namespace CricketManager.Game {
	public enum ELetterType {
		Buy,
		Sale,
		Income,
		PlayerIncome,
		Refused,

		// Transfer letters: offers to buy and sell, and the money or the player they brought
		ProposeToBuy = Buy,
		ProposeToSell = Sale,
		SoldPlayer = Income,
		BoughtPlayer = PlayerIncome
	}
}
