namespace CricketManager.Game {
	public enum EDailyquestSectionType {
		Training,
		Hospital,
		Finance,
		InviteFriend,
		CareerSchedule,
		CareerWinFriend,
		CareerCollectBanknotes,

		// The sections under the names the quest panels open them by
		Health = Hospital,
		Facebook = InviteFriend,
		Invites = InviteFriend,
		CommunityLeague = CareerSchedule,
		PartyMatch = CareerWinFriend,
		Free = CareerCollectBanknotes
	}
}
