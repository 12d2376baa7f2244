/*
 * Classes a delivery as legal or extra; Illegal is an alias that equals Extra (1).
 */
namespace CricketManager.Game {
	public enum EBowlingResult {
		Legal,
		Extra,
		Illegal = Extra
	}
}
