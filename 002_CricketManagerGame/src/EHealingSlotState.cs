namespace CricketManager.Game {
	public enum EHealingSlotState {
		Free,
		Locked,
		ReadyToHeal,
		Healing,
		Completed
	}
}
