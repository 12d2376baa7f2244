namespace CricketManager.Game {
	public enum ETrainingSlotType {
		Premium,
		Default,

		// A slot raised by VIP is premium; a regular one is the default
		RaiseVip = Premium,
		Regular = Default
	}
}
