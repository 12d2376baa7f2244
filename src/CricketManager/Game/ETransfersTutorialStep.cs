/*
 * Transfers tutorial steps valued 0 to 7, running from the main menu greeting through buying
 * bowlers and batsmen to showing the team.
 */
namespace CricketManager.Game
{
    public enum ETransfersTutorialStep
    {
        MainMenuGreeting,
        MainMenuIntroduction,
        MainMenuTransfersButton,
        BuyBowlers,
        GoToBatsmanTab,
        BuyBatsmen,
        ShowTeam,
        MainMenuCheckOtherSections,
    }
}
