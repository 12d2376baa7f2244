namespace CricketManager.Game {
	public enum EBatsmanHitResult {
		None,
		HitBall,
		Missed,

		// Every replayed throw is a hit
		Hit = HitBall,
		Normal = HitBall
	}
}
