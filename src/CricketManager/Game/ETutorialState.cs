/*
 * Numbers the tutorial states, which the trailing comments mark from 0 to 14. Those after
 * TeamConstructor continue from 15, None through PlayAfterFinish at 23.
 */
namespace CricketManager.Game {
	public enum ETutorialState {
		Transfer,		// 0
		Hospital,		// 1
		Training,		// 2
		Auction,		// 3
		Stadium,		// 4
		Finance,		// 5
		Career,			// 6
		Team,			// 7
		ShopSc,			// 8
		ShopHc,			// 9
		ShopBoosters,	// 10
		Tooltips,	// 11
		RegisterUser,	// 12
		FitnessTest,	// 13
		TeamConstructor,	// 14
		None,
		Tutorial,
		boot,
		StartMenu,
		ManageScreenTutorial,
		TrainingScene,
		Shop,
		MatchWon,
		PlayAfterFinish
	}
}
