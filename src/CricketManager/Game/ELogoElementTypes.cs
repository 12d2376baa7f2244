/*
 * Names the three parts of a team logo.
 */
namespace CricketManager.Game {
	public enum ELogoElementTypes {
		Pattern,
		Shape,
		Symbol
	}
}
