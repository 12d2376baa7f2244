/*
 * Lists three aggression levels: low, normal and high.
 */
namespace CricketManager.Game {
	public enum EAggressionLevel {
		Low,
		Normal,
		High
	}
}
