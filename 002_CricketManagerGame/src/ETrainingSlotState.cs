namespace CricketManager.Game {
	public enum ETrainingSlotState {
		Free,
		Locked,
		ReadyToTrain,
		Training,
		Completed
	}
}
