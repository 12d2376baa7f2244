/*
 * Holds the game's shared fixed values: scene names, notification and event identifiers, UI
 * captions and composite format strings, asset bundle names and paths, ad keys, a date pattern and
 * a month-name list. ConnectionChecker pings cPingAddress. DatabaseController calls GetAndroidPath
 * on Android to decide where its SQLite file lives. Every member except GetAndroidPath and
 * cMonthsList is a const, so its value is copied into each caller when that caller is compiled.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public static class Constants
    {
        #region Common constants

        /// <summary>
        /// As const bool values these are compile-time constants, so code that branches on them can
        /// have the untaken branch treated as unreachable, and other assemblies see a changed value
        /// only once they are rebuilt.
        /// </summary>
        public const bool cCheckClientVersion = true;
        public const bool cUseWebSocketRequests = true;

        public const bool cOnProductionServer = true;

        #endregion

        #region Scenes constants

        /// <summary>
        /// Scene names are plain strings with no link to the scene assets, so renaming a scene file
        /// means editing the matching value here by hand.
        /// </summary>
        public const string cGameMenuSceneName = "GameMenu";
        public const string cGameMenuUiSceneName = "GameMenuUI";
        public const string cSettingsSceneName = "Settings";
        public const string cReplayUiSceneName = "ReplayUI";

        public const string cOverSummarySceneName = "OverSummary";
        public const string cOverStrategySceneName = "OverStrategy";

        public const string cGameSceneSceneName = "GameScene";
        public const string cTutorialSceneName = "TutorialScreenGame";
        public const string cStadiumUiSceneName = "StadiumUi";
        public const string cStartMenuScreenSceneName = "StartMenuScreen";

        public const string cTrainingSlotsScene = "TrainingSlots";
        public const string cLoginScreenScene = "LoginScreen";
        public const string cTutorialScene = "TutorialScreenCards";

        public const string cFinanceReportScene = "FinanceReport";
        public const string cFinanceTeamScene = "FinanceTeam";
        public const string cFinanceStadiumScene = "FinanceStadium";
        public const string cFinanceContractsScene = "FinanceContracts";

        public const string cTransfersBuySelectorScene = "TransfersBuySelector";
        public const string cTransfersAuctionScene = "TransfersAuction";
        public const string cTransfersAgentsScene = "TransfersAgents";
        public const string cTransfersSellsScene = "TransfersSell";

        public const string cTrainingPlayersScene = "TrainingPlayers";

        public const string cHospitalSlotsScene = "HospitalSlots";
        public const string cHospitalPlayersScene = "HospitalPlayers";

        public const string cSettingsScene = "cSettingsScene";

        #endregion

        /// <summary>
        /// Holds the same string as cOverStrategySceneName, so both constants name the same scene.
        /// </summary>
        public const string cStrategySceneName = "OverStrategy";
        public const string cRegisterText = "SIGN UP";
        public const string cWebsocketControllerName = "[Websocket controller] ";
        public const string cReadyToMatchEvent = "game-setup/set-ready-to-match";
        public const string cNameBowlingSpecialization = "Bowling";
        public const string cNameBattingSpecialization = "Batting";
        public const string cNameFieldingSpecialization = "Fielding";
        public const string cNameKeepingSpecialization = "Keeping";
        public const string cLogoutFailedTitle = "Logout failed!";
        public const string cOffText = "OFF";
        public const string cOnText = "ON";
        public const string cAcceptText = "ACCEPT";
        public const string cTournamentGenerated = "tournament_generated";
        /// <summary>
        /// Matches the main colour property name used by Unity's built-in shaders, for passing to
        /// material property calls.
        /// </summary>
        public const string cShaderColorParameterName = "_Color";
        public const string cShareNewPlayerTitle = "New player in your team!";
        /// <summary>
        /// String.Format puts the player's name at {0}, so "X" gives "The player X now in my team!
        /// And what about your team?".
        /// </summary>
        public const string cShareTextFormat = "The player {0} now in my team! And what about your team?";
        public const string cStadiumBuildingUpgraded = "stadium_building_upgraded";
        /// <summary>
        /// An argument of 7 gives "Player 7".
        /// </summary>
        public const string cPlayerFormat = "Player {0}";

        #region Notifications

        public const string cRequestTypeForAcceptedInvite = "match_friendly_invite_accepted";
        public const string cRequestTypeForRefusedInvite = "match_friendly_invite_refused";
        public const string cRequestTypeForNewInvite = "match_friendly_invite_new";
        public const string cPlayOffWon = "playoff_won";
        public const string cPlayOffParticipant = "playoff_participant";

        public const string cTournamentFinishedNotification = "tournament_finished";

        public const string cTournamentMatchFinishedNotification = "tournament_match_finished";
        public const string cPlayOffFinishedNotification = "playoff_finished";
        public const string cAchievementCompletedNotification = "achievement_completed";
        public const string cAchievementProgressChangedNotification = "achievement_progress_changed";

        public const string cBalanceChangedNotification = "balance_changed";
        public const string cUserNewLevelNotification = "user_level_new";
        public const string cPlayerTransferOfferAcceptedNotification = "player_transfer_offer_accepted";
        public const string cUserOnlineNotification = "user_online";
        public const string cUserOfflineNotification = "user_offline";

        public const string cEventNameNotification = "notifications.*";
        public const string cEventNameMatch = "match.*";
        public const string cEventNameAuction = "auction.*";
        public const string cEventNameApplication = "application.*";
        public const string cReadyToNextOverNotification = "ready_to_next_over";
        /// <summary>
        /// Holds the same string as cOpponentLeftMatchNotification further down, so either constant
        /// matches the same value.
        /// </summary>
        public const string cOponentLeftMatchNotification = "opponent_left_match";

        // for notification of training and hospital.
        public const string cFitnessFinishedEvent = "hospital_restore_fitness_finished";
        public const string cMoraleFinishedEvent = "hospital_restore_morale_finished";

        // Auction Notifications
        public const string cAuctionNewBidNotification = "lot_new_bid";
        public const string cAuctionLotClosedNotification = "lot_closed";
        public const string cAuctionLotCreatedNotification = "lot_created";
        public const string cAuctionLotWonNotification = "lot_won";

        #endregion

        public const string cTrainingFinishedEvent = "training_finished";
        public const string cUpdateMarkCountersEvent = "update_mark_counters";
        /// <summary>
        /// The spaces around the slash are no-break spaces (U+00A0), so 3 and 10 give "3 / 10" and
        /// text wrapping can't split the pair across lines.
        /// </summary>
        public const string cProgressTextFormat = "{0}\u00A0/\u00A0{1}";
        public const string cTimeSecFormat = "{0} sec";
        /// <summary>
        /// The first value has no padding and the second is padded to two digits, so 5 and 7 give
        /// "5:07" and 12 and 30 give "12:30".
        /// </summary>
        public const string cDurationFormat = "{0:0}:{1:00}";
        /// <summary>
        /// Joins two values with a hyphen, so 150 and 3 give "150-3".
        /// </summary>
        public const string cScoreFormat = "{0}-{1}";
        /// <summary>
        /// Digits are grouped in threes with the current culture's group separator, and the final 0
        /// makes zero print as "0"; under an English culture 1234567 gives "1,234,567".
        /// </summary>
        public const string cMoneyFormat = "{0:###,###,##0}";
        /// <summary>
        /// Produces the same grouping as cMoneyFormat for these values, so 1234567 gives
        /// "1,234,567" and 0 gives "0".
        /// </summary>
        public const string cMoneyTextFormat = "{0:#,###,##0}";
        /// <summary>
        /// Each of the three parts is padded to two digits, so 1, 2 and 3 give "01:02:03".
        /// </summary>
        public const string cTimeFormat = "{0:00}:{1:00}:{2:00}";
        /// <summary>
        /// Both parts are padded to two digits, so 9 and 5 give "09:05".
        /// </summary>
        public const string cHourMinutesTimeFormat = "{0:00}:{1:00}";
        public const string cEllipsisSign = "...";
        public const string cDotSign = ".";
        public const string cUiElementTag = "UIScrollingElement";
        /// <summary>
        /// ConnectionChecker hands this literal IP address to Unity's Ping, which needs an address
        /// rather than a host name, so the check does no name lookup.
        /// </summary>
        public const string cPingAddress = "8.8.8.8";
        /// <summary>
        /// Takes four arguments; the first two are printed as given and the last two are padded to
        /// two digits, so "a", "b", 9 and 5 give "a b 09:05".
        /// </summary>
        public const string cDataFormat = "{0} {1} {2:00}:{3:00}";
        /// <summary>
        /// "#0" prints at least one digit without padding, so 0 and 5 give "0:05".
        /// </summary>
        public const string cTimerFormat = "{0:#0}:{1:00}";
        /// <summary>
        /// The \n breaks the text after "under", so an argument of 15 gives "The server will be
        /// under" followed by "maintenance in 15 minutes." on a second line.
        /// </summary>
        public const string cWarningTextFormat = "The server will be under\nmaintenance in {0} minutes.";
        public const string cMaintenanceText = "The server is being under\nmaintenance.\nWe are making the game\nbetter!";
        public const string cMaintenanceGameLock = "Sorry, but friendly matches are currently unavailable due to maintenance. Please, try again after maintenance is finished.";
        public const string cMaintenanceWarningEvent = "maintenance_warning";
        public const string cMaintenanceStartedEvent = "maintenance_started";
        public const string cMaintenanceFinishedEvent = "maintenance_finished";

        public const int cMaintenanceErrorCode = 503;
        public const string cMatchInitedNotification = "inited";
        public const string cCoinSideTimerStartedNotification = "coinside_timer_started";
        public const string cCoinTossResultNotification = "cointoss_result";
        public const string cTeamRoleTimerStartedNotification = "team_role_timer_started";
        public const string cCoinTossTeamSideChosenNotification = "cointoss_teamside_choosen";
        public const string cSettingsTimerStartedNotification = "settings_timer_started";
        public const string cReadyToMatchNotification = "ready_to_match";
        public const string cOverPlayedNotification = "over_played";
        public const string cUserReadyToNextOverNotification = "user_ready_to_next_over";
        public const string cBothUsersReadyToNextOver = "both_users_ready_to_next_over";
        public const string cOpponentLeftMatchNotification = "opponent_left_match";
        public const string cBothUsersLeftMatchNotification = "both_users_left_match";
        public const string cMatchFinishedNotification = "finished";
        public const string cPromoActionNotification = "promo_action";
        public const string cQuestProgressChanged = "daily_quest_progress";
        public const string cRunsName = "Runs";
        public const string cWon = "won";
        public const string cLost = "lost";
        public const string cBat = "bat";
        public const string cHeads = "heads";
        /// <summary>
        /// Uses the same pattern as cTimeSecFormat, so 30 gives "30 sec".
        /// </summary>
        public const string cSecondsTimeFormat = "{0} sec";
        public const string cNoNumericDataSign = "N/A";
        /// <summary>
        /// The two arguments are separated by a blank line because of the doubled \n.
        /// </summary>
        public const string cSkillTooltipFormat = "{0}\n\n{1}";

        #region BundleData

        public const string cBundleFolderName = "Bundles";
        public const string cSlashSymbol = "/";
        public const string cMailImagesBundlePath = "texture/mail";
        public const string cFxPrefabBundlePath = "meshes/prefabs/main";
        public const string cSoftCurrencyPrefabName = "SoftCurencyAchievementFX";
        public const string cHardCurrencyPrefabName = "HardCurencyAchievementFX";
        public const string cCustomRewardPrefabName = "CustomRewardFX";
        public const string cBundleVersion = "BundleVersion";

        /// <summary>
        /// Walks the Java objects UnityPlayer.currentActivity, then the application, its context,
        /// the PackageManager, the package info and finally applicationInfo.dataDir. It relies on
        /// the Android runtime, and DatabaseController calls it only when the platform is Android.
        /// </summary>
        public static string GetAndroidPath()
        {
            var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

            var application = currentActivity.Call<AndroidJavaObject>("getApplication");
            var appContext = application.Call<AndroidJavaObject>("getApplicationContext");

            var packageManager = appContext.Call<AndroidJavaObject>("getPackageManager");
            var packageName = appContext.Call<string>("getPackageName");
            // A flags value of 0 asks for the basic PackageInfo with no optional sections, which
            // is enough to read applicationInfo.
            var packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
            var applicationInfo = packageInfo.Get<AndroidJavaObject>("applicationInfo");
            // dataDir is the app's private data directory, which the app can write without extra
            // storage permissions.
            var path = applicationInfo.Get<string>("dataDir");
            return path;
        }

        #endregion

        #region Ads consts

        public const string cAndroidAdsGameId = "YOUR_ANDROID_ADS_GAME_ID";
        public const string cIosAdsGameId = "YOUR_IOS_ADS_GAME_ID";
        public const string cRewardedVideoId = "rewardedVideo";
        public const string cVideoId = "video";
        public const string cNextAdTime = "nextAdTime";
        public const string cNextFeedbackTime = "nextFeedbackTime";

        #endregion

        /// <summary>
        /// Gives a two-digit day and month with dots, a four-digit year, then a 24-hour time with
        /// seconds.
        /// </summary>
        public const string cDateTimeFormat = "dd.MM.yyyy HH:mm:ss";

        /// <summary>
        /// The array is zero-based, so a 1-based month number m must be read as cMonthsList[m - 1].
        /// The abbreviations differ in length ("May", "June", "Sept"). Readonly fixes only the
        /// array reference, so any code can still overwrite its elements.
        /// </summary>
        public static readonly string[] cMonthsList = { "Jan", "Feb", "Mar", "Apr", "May", "June", "July", "Aug", "Sept", "Oct", "Nov", "Dec" };
    }
}
