namespace CricketManager.Game {
	public enum EDailyQuestRewardType {
		Banknotes,
		Coins,
		BattingPoints,
		BowlingPoints,
		KeepingPoints,
		FieldingPoints,
		Health,
		Morale,
		Cards
	}
}
