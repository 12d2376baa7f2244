/*
 * Names the delivery faults a bowler is penalized for, with None (0) as the default.
 */
namespace CricketManager.Game {
	public enum EBowlerPenalty {
		None,
		CrossCrease,
		ModeOfDelivery,
		ThrownTheBall,
		BallThrowsUnderArm,
		NoStraightArm,
		BallBouncingMoreThanTwice,
		BallComingToRest,
		BreakWicket,
		BlatantShortPitch
	}
}
