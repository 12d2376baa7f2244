/*
 * Splits a match net into losers and leaders.
 */
namespace CricketManager.Game {
	public enum MatchNetTypes {
		Losers,
		Leaders,
	};
}
