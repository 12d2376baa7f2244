namespace CricketManager.Game {
	public enum ETrainingSlotType {
		Premium,
		Default,

		// A regular slot opens as the training camp's level is raised; a premium one is bought
		RaiseVip = Default,
		Regular = Default
	}
}
