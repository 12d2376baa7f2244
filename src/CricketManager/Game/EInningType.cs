namespace CricketManager.Game {
	public enum EInningType {
		Batting,
		Bowling,

		// The over summary's panels
		Inning0 = Batting,
		Inning1 = Bowling,
		FirstInnings = Batting
	}
}
