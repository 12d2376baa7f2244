/*
 * Fielding distances in declared order from CloseIn to Boundary, after None (0).
 */
namespace CricketManager.Game {
	public enum EFieldDistance {
		None,
		CloseIn,
		Infield,
		Outfield,
		Boundary
	}
}
