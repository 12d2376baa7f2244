namespace CricketManager.Game {
	public enum ESpecializationType {
		Batting,
		Bowling,
		Fielding,
		Keeping,
		None,

		// The training skills of the training screen's slots
		Pace = Bowling,
		Spin = Bowling,
		Wicket = Keeping,
		Runner = Batting
	}
}
