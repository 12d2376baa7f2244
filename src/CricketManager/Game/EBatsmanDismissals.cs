/*
 * Names the ways a batsman is out, with None (0) as the default.
 */
namespace CricketManager.Game {
	public enum EBatsmanDismissals {
		None,
		RunOut,
		TimedOut,
		Caught,
		ObstructingTheField,
		Bowled,
		HitWicket,
		LegBeforeWicket,
		Stumped,
		HitBallTwice,
		Attempt
	}
}
