/*
 * Marks a healing slot as premium or default.
 */
namespace CricketManager.Game {
	public enum EHealingSlotType {
		Premium,
		Default
	}
}
