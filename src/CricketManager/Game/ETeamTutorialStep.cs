/*
 * Team tutorial steps valued 0 to 6: logo and form changes with their saves, then the players and
 * strategy sections.
 */
namespace CricketManager.Game
{
    public enum ETeamTutorialStep
    {
        TeamSectionIntroduction,
        ChangeTeamLogo,
        TeamLogoSaved,
        ChangeTeamForm,
        TeamFormSaved,
        PlayersSectionIntroduction,
        StrategySectionIntroduction,
    }
}
