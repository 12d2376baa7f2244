/*
 * Kinds of popup or notification. IPopup keys its ShowMessageBox calls and its popup-level
 * registrations by these values, so each popup needs its own member.
 */
namespace CricketManager.Game
{
    public enum ENotificationType
    {
        TournamentNotification,
        OnPlayOff,
        NewInvite,
        DailyReward,
        OpponentLeft,
        ExitPopup,
        NewPlayerNotification,
        ShareBox,
        NotificationPopup,
        ConnectionLostPopup,
        TutorialPopup,
        CountDownPopup,
        MaintenancePopup,
        CalculatingMatchPopup,
        NewAchievementPopup,
        MatchFinishedNotification,
        LoginPopup
    }
}
