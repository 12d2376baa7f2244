/*
 * Lists the tactics roles, with Default last.
 */
namespace CricketManager.Game {
	public enum EPlayerTacticsType {
		Batting,
		Bowling,
		Keeping,
		Fielding,
		Default
	}
}
