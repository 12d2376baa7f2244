/*
 * Kinds of extra delivery, with None (0) as the default; Wide is an alias of WideBall.
 */
namespace CricketManager.Game {
	public enum EExtraBallType {
		None,
		NoBall,
		WideBall,
		DeadBall,
		Bye,
		ByeLeg,
		Wide = WideBall
	}
}
