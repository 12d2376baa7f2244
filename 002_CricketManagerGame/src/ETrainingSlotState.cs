namespace CricketManager.Game {
	public enum ETrainingSlotState {
		Free,
		Locked,
		ReadyToTrain,
		Training,
		Completed,
		// A boost asked for and not yet answered
		Boosting,
		// The last minute of a training
		LastMinute,

		// The states under the names the server's slot status is read into
		TrainingAdded = ReadyToTrain,
		TrainingSkill = ReadyToTrain,
		TrainingInProgress = Training,
		TrainingFinished = Completed,

		// The states under the names the training screens use
		Empty = Free,
		CanTrain = Free,
		InProgress = Training,
		Ready = Completed,
		Boosted = Boosting
	}
}
