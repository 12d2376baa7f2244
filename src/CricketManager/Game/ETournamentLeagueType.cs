/*
 * Numbers leagues from 1, so the twenty divisions take their own numbers and the named leagues run
 * from ChampionsLeague at 21 to Scl at 33.
 */
using System;

namespace CricketManager.Game {
	/// <summary>
	/// No member has the value 0, so an unset field of this type matches no name.
	/// </summary>
	[Serializable]
	public enum ETournamentLeagueType {
		FirstDivision = 1,
		SecondDivision,
		ThirdDivision,
		FourthDivision,
		FifthDivision,
		SixthDivision,
		SeventhDivision,
		EighthDivision,
		NinthDivision,
		TenthDivision,
		EleventhDivision,
		TwelfthDivision,
		ThirteenthDivision,
		FourteenthDivision,
		FifteenthDivision,
		SixteenthDivision,
		SeventeenthDivision,
		EighteenthDivision,
		NineteenthDivision,
		TwentiethDivision,
		ChampionsLeague,
		ProLeague,
		StarsLeague,
		Hrv,
		BigBashT20,
		NewWestT20,
		RamSlamSeries,
		SriLankaPl,
		T20Cup,
		Bcl,
		StanbicT20,
		Ipl,
		Scl
	}
}
