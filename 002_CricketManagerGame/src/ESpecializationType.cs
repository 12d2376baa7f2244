namespace CricketManager.Game {
	public enum ESpecializationType {
		Batting,
		Bowling,
		Fielding,
		Keeping,
		None
	}
}
