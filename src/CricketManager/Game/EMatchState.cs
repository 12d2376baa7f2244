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
		ShowingOverWaitingPopup,
		OverPlayed,
		InGame,
		SettingsTimer,
		SelectingStrategy,
		WaitingTimer,

		// The coin-toss screen waits, in order, for what the match events write
		Inited = Initialized,
		CoinToss = Initialized,
		CoinTossResult = ChoosingTeamSide,
		ChooseTeamRole = ChoosingTeamSide,
		TeamRoleSelected = ChoosingFirstSettings,
		Strategy = ChoosingFirstSettings
	}

}
