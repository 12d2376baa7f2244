/*
 * Lists countries, with None as the zero default.
 */
namespace CricketManager.Game {
	public enum ECountryName {
		None,
		NewZealand,
		Australia,
		England,
		SouthAfrica,
		SriLanka,
		Pakistan,
		Bangladesh,
		Zimbabwe,
		India,
		Scotland
	}
}
