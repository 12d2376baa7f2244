namespace CricketManager.Game {
	public enum EMatchState {
		Empty,
		Initialized,
		ChoosingCoinSide,
		ChoosingTeamSide,
		ChoosingFirstSettings,
		WaitingForOverData,
		LoadingSummaryScene,
		WaitingForReady,
		WaitingForSceneToEnd,
		ShowingOverWaitingPopup
	}

}
