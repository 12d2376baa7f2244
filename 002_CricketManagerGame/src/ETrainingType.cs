namespace CricketManager.Game {
	public enum ETrainingType {
		None,
		Skill,
		Stat
	}
}
