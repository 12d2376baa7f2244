/*
 * Names ten contract types, numbered 0 through 9.
 */
namespace CricketManager.Game {
	public enum EContractTypes {
		Bank,
		BariBas,
		Ebind,
		Fimens,
		HealthCola,
		Modofon,
		Orange,
		Rickers,
		Ucg,
		Yota
	}
}
