namespace CricketManager.Game {
	public enum ELetterType {
		Buy,
		Sale,
		Income,
		PlayerIncome,
		Refused
	}
}
