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
		HealingFinished = Completed,

		// The states under the names the hospital screens use
		Opened = Free,
		Empty = Free,
		HH_FREE = Free,
		Ready = ReadyToHeal,
		Player = ReadyToHeal,
		HH_WAITING = ReadyToHeal,
		IsHealing = Healing,
		HH_INPROGRESS = Healing,
		Healed = Completed,
		HH_READY = Completed
	}
}
