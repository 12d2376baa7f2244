namespace CricketManager.Game {
	public enum EShareImageType {
		Default,

		//Tournaments
		WinTournament, // поделиться победой в турнире

		//Training
		CharacteristicTrainingFinished,		// Завершена тренировка характеристики
		SkillTrainingFinished,				// Завершена тренировка скилла

		//Buildings
		TrainingUpgradedLevel,
		StadiumUpgradedLevel,
		HospitalUpgradedLevel,

		//Daily Bonus
		DailyBonus,

		//Matches
		MatchFinished,

		//Contract
		Contract,

		//Promote atchiv
		NewPlayerAchieved, // message like [Batting] Newbie achieved! Your Batting skills as beginning batsman are second to none Show off your skills to the world Push! Push! Push!
		NewLevel,		   // message like  [LEVEL] You've improved your skills! Test your powers in battles to improve your level Show off your skills to the world Push! Push! Push!

		//Winning stage
		PassToPlayOff,	// when user reach playoff stage

		// The same images under the names the share popup controller keys its folders by
		TrainingFinished = CharacteristicTrainingFinished,
		TrainingFinishedSkill = SkillTrainingFinished,
		BuyComponentsWithContractExtension = Contract,
		HospitalFacility = HospitalUpgradedLevel,
		StadiumFacility = StadiumUpgradedLevel,
		TrainingFacility = TrainingUpgradedLevel,
		Trophy = WinTournament,

		// The same images under the names the screens share them by
		BuildingUpgraded = StadiumUpgradedLevel,
		TrainingCampUpgraded = TrainingUpgradedLevel,
		HospitalUpgraded = HospitalUpgradedLevel,
		PlayerNewLevel = NewLevel,
		NextLevel = NewLevel,
		NewLevelGirls = NewLevel,
		PlayOff = PassToPlayOff,
		Transfer = NewPlayerAchieved,
		TransfersAgentAddedCongratulation = NewPlayerAchieved
	}
}
