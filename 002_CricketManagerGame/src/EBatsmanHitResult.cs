namespace CricketManager.Game {
	public enum EBatsmanHitResult {
		None,
		HitBall,
		Missed
	}
}
