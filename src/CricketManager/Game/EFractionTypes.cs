/*
 * Knockout rounds; Final is 0, so a default value reads as Final, and Unknown is 5.
 */
namespace CricketManager.Game {
	public enum EFractionTypes {
		Final,
		SemiFinals,
		QuarterFinals,
		EightFinals,
		SixTeenthFinals,
		Unknown
	}
}
