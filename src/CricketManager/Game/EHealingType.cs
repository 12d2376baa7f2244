namespace CricketManager.Game {
	public enum EHealingType {
		None,
		Fitness,
		Morale,

		// The healing types under the names the hospital screens use
		HEALING_NONE = None,
		HEALING_FITNESS = Fitness,
		HEALING_MORALE = Morale,
		Normal = None,
		Insurance = Fitness
	}
}
