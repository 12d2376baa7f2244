namespace CricketManager.Game {
	public enum EInningType {
		Batting,
		Bowling
	}
}
