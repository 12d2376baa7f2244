namespace CricketManager.Game {
	public enum ETrainingSlotType {
		Premium,
		Default
	}
}
