namespace CricketManager.Game {
	public enum EHealingType {
		None,
		Fitness,
		Morale
	}
}
