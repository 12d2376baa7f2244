/*
 * Career tutorial steps valued 0 to 4: section, schedule, group, play-off, friendly match.
 */
namespace CricketManager.Game
{
    public enum ECareerTutorialStep
    {
        CareerSectionIntroduction,
        ScheduleIntroduction,
        GroupIntroduction,
        PlayOffIntroduction,
        FriendlyMatchIntroduction,
    }
}
