/*
 * Marks a daily bonus day as collected, current or future.
 */
namespace CricketManager.Game {
	public enum EDailyBonusDayType {
		Collected,
		Current,
		Future,
	}
}
