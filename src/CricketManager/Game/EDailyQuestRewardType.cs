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
		Cards,
		Booster,
		Ticket,
		TrainingPoint,
		Gift,

		// Boosters are the hard currency, which is paid in banknotes
		Boosters = Banknotes
	}
}
