namespace CricketManager.Game {
	/// <summary>
	/// None is last (11), so a default value reads as Bowled.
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
		None
	}
}
