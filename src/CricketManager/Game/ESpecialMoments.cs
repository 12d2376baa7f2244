namespace CricketManager.Game {
	/// <summary>
	/// None is 11, after the moments the server sends, so a default value reads as Bowled.
	/// </summary>
	public enum ESpecialMoments {
		Bowled,
		Stumped,
		Caught,
		LegBeforeWicket,
		HitWicket,
		RunOut,
		Boundary4,
		Boundary6,
		NoBall,
		WideBall,
		Runs,
		None,

		// Moments the play states test for that the server never names
		BatsmanSixtyRunsHit,
		BatsmanHitCaughtBehind,
		Winner,
		CatchOut,
		GameEnd,
		Dot,
		RareShot
	}
}
