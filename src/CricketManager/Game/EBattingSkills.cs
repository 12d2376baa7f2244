/*
 * Numbers batting skills from 49: ten shot skills, then five scoring-runs tiers and five teamwork
 * tiers, ending at 68.
 */
namespace CricketManager.Game {
	public enum EBattingSkills {
		StraightDrive = 49,
		OffDrive,
		OnDrive,
		MidwicketPull,
		CoverDrive,
		Hook,
		SquareCut,
		Glance,
		LateCut,
		ByeArea,
		ScoringRunsBasic,
		ScoringRunsAdvanced,
		ScoringRunsSpecialist,
		ScoringRunsExpert,
		ScoringRunsChampion,
		TeamworkBasics,
		TeamworkAdvanced,
		TeamworkSpecialist,
		TeamworkExpert,
		TeamworkChampion
	}
}
