/*
 * Numbers fielding skills from 103 to 127, just past the keeping skills' last value of 102. There
 * are five skills in five tiers each, Basic through Champion, so a skill's tier is (value - 103) %
 * 5.
 */
namespace CricketManager.Game {
	public enum EFieldingSkills {
		TeamworkBasics = 103,
		TeamworkAdvanced = 104,
		TeamworkSpecialist = 105,
		TeamworkExpert = 106,
		TeamworkChampion = 107,
		SpottingBasics = 108,
		SpottingAdvanced = 109,
		SpottingSpecialist = 110,
		SpottingExpert = 111,
		SpottingChampion = 112,
		PredictionBasics = 113,
		PredictionAdvanced = 114,
		PredictionSpecialist = 115,
		PredictionExpert = 116,
		PredictionChampion = 117,
		PassingBasics = 118,
		PassingAdvanced = 119,
		PassingSpecialist = 120,
		PassingExpert = 121,
		PassingChampion = 122,
		CatchingBasic = 123,
		CatchingAdvanced = 124,
		CatchingSpecialist = 125,
		CatchingExpert = 126,
		CatchingChampion = 127
	}
}
