namespace CricketManager.Game {
	public enum ETrainingSlotState {
		Free,
		Locked,
		ReadyToTrain,
		Training,
		Completed,
		// A training that runs: the screens count it down and offer its boost
		LastMinute,

		// The states under the names the server's slot status is read into, and the local
		// prediction of a training just added (shown with its soft price until it is started)
		TrainingAdded = Training,
		TrainingSkill = Training,
		TrainingInProgress = LastMinute,
		TrainingFinished = Completed,

		// The states under the names the training screens use: a training added is started from
		// InProgress, a running one is boosted
		Empty = Free,
		CanTrain = Free,
		InProgress = Training,
		Boosting = LastMinute,
		Boosted = LastMinute,
		Ready = Completed
	}
}
