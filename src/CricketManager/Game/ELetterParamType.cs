namespace CricketManager.Game {
	/// <summary>
	/// The trailing numbers match the implicit values 0-7. Several params share an ObjectT slot, so
	/// one letter can only use params that do not clash.
	/// </summary>
	public enum ELetterParamType {
		TrainingId,					// ConstructorData.Id - 0  -NUMBER
		HostTeamInfo,				// ConstructorData.ObjectT1 - 1  -OBJ
		GuestTeamInfo,				// ConstructorData.ObjectT2 - 2  -OBJ
		MatchCommonInfo,			// ConstructorData.ObjectT3 - 3  -OBJ


		PromoActionInfo,			// ConstructorData.ObjectT1 - 4  -OBJ


		PlayerTransferOfferInfo,	// ConstructorData.ObjectT1 - 5   - OBJ
		PlayerInfo,					// ConstructorData.ObjectT2 - 6   - OBJ
		AuctionLotHistoryInfo,      // ConstructorData.ObjectT3 - 7   - OBJ

		// The parameters under the names the mail screens read them by
		FIRST_MATCH_TEAM_INFO = HostTeamInfo,
		SECOND_MATCH_TEAM_INFO = GuestTeamInfo,
		MATCH_COMMON_INFO = MatchCommonInfo,
		PromoAction = PromoActionInfo,
		ItemData = PlayerTransferOfferInfo,
		TRANSFER_PLAYER_ID = AuctionLotHistoryInfo
	}
}
