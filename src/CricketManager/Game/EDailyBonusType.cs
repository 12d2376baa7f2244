/*
 * Marks a daily bonus as regular, epic or current.
 */
namespace CricketManager.Game {
	public enum EDailyBonusType {
		Regular,
		Epic,
		Current
	}
}
