/*
 * Numbers keeping skills from 68 with no gaps: seven skills of five tiers each, Basic through
 * Champion, so the values end at 102. The tier of a skill is (value - 68) % 5, so StumpingExpert
 * is 68 + 25 + 3 = 96.
 */
namespace CricketManager.Game {
	public enum EKeepingSkills {
		StoppingOpportunityBasic = 68,
		StoppingOpportunityAdvanced,
		StoppingOpportunitySpecialist,
		StoppingOpportunityExpert,
		StoppingOpportunityChampion,
		SafeStoppingBasic,
		SafeStoppingAdvanced,
		SafeStoppingSpecialist,
		SafeStoppingExpert,
		SafeStoppingChampion,
		CatchingSlowBallsBasic,
		CatchingSlowBallsAdvanced,
		CatchingSlowBallsSpecialist,
		CatchingSlowBallsExpert,
		CatchingSlowBallsChampion,
		CatchingFastballsBasic,
		CatchingFastballsAdvanced,
		CatchingFastballsSpecialist,
		CatchingFastballsExpert,
		CatchingFastballsChampion,
		SafeCatchingBasic,
		SafeCatchingAdvanced,
		SafeCatchingSpecialist,
		SafeCatchingExpert,
		SafeCatchingChampion,
		StumpingBasic,
		StumpingAdvanced,
		StumpingSpecialist,
		StumpingExpert,
		StumpingChampion,
		RunningOutBasic,
		RunningOutAdvanced,
		RunningOutSpecialist,
		RunningOutExpert,
		RunningOutChampion
	}
}
