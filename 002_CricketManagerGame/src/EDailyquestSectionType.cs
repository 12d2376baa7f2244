namespace CricketManager.Game {
	public enum EDailyquestSectionType {
		Training,
		Hospital,
		Finance,
		InviteFriend,
		CareerSchedule,
		CareerWinFriend,
		CareerCollectBanknotes
	}
}
