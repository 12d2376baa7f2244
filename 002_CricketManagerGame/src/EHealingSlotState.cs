namespace CricketManager.Game {
	public enum EHealingSlotState {
		Free,
		Locked,
		ReadyToHeal,
		Healing,
		Completed,

		// The states under the names the server's bed status is read into
		HealingAdded = ReadyToHeal,
		HealingInProgress = Healing,
		HealingFinished = Completed
	}
}
