/*
 * Drives the start menu: it loads every tutorial state, then wires up the server notifications and
 * chooses the next screen. OnPush shows a splash and requests one state for each ETutorialState
 * value. Successes and failures both add to a counter, and when it reaches the number of enum
 * names ChecktutorialUpdateState subscribes the WebSocket processors, registers match events,
 * resolves the share popup and settings, and calls ProcessStartClick. SwitchToGame then picks the
 * splash state, the tutorial-skip path or the game menu from the tutorial flag, the registration
 * status and the count of active bought players. The rest are notification handlers that update
 * cached user data or show popups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Cricket.Messaging;
using Application = UnityEngine.Application;


namespace CricketManager.Game
{
    public class StartMenuScreenState : CricketSubstate<StartMenuScreenBehaviour>
    {
        #region fields

        private const string cNameFriendlyMatchTitle = "Friendly match invitation";
        private const string cRefusedInviteMessage = "Team {0} has refused your invitation";
        /// <summary>
        /// Formatted with the inviting team's name stored when the invite arrived.
        /// </summary>
        private const string cInvitationCanceledMessage = "\"{0}\" has canceled invitation.";

        private const string cInvitationCanceledTitle = "INVITATION CANCELED";
        /// <summary>
        /// Gets the refusing team's name, so a team named Lions gives the title "Lions invitation".
        /// </summary>
        private const string cRefusedInviteTitle = "{0} invitation";
        private const string cYouAreOnPlayOffTitle = "I`m in Play-off!";
        private const string cYouAreOnPlayOffDescription = "I`m going to Play-off and the cup will be mine!";

        /// <summary>
        /// Set from senderInfo when an invite arrives and used when the user answers it; a newer
        /// invite overwrites it, so the answer always goes to the most recent sender.
        /// </summary>
        private int _teamId;

        private string _invitationTeamName;

        private ISharePopup _sharePopup;
        /// <summary>
        /// Counts tutorial-state responses, successful or failed, since the last OnPush; the setup
        /// in ChecktutorialUpdateState waits until it reaches the number of ETutorialState names.
        /// </summary>
        private int _updatedTutorialsCount;
        private IApplicationSettings _applicationSettings;
        public IMainThreadOperationController AsyncController;

        public IApplicationSettings ApplicationSettings { get; private set; }

        #endregion

        #region methods

        /// <summary>
        /// Asks the server whether the manage-screen tutorial has been played and sends the answer
        /// to SwitchToGame; the loading-hints request runs alongside it and only fills the splash
        /// screen text.
        /// </summary>
        public void ProcessStartClick (Action callback = null)
        {
            UserGameDataController.User.GetTutorialState (ETutorialState.ManageScreenTutorial,
                delegate (ServerApiData.GetTutorialState state)
                {
                    SwitchToGame (state.TutorialInfo.IsTutorialPlayed);
                },
                OnRequestFailed);
            UserGameDataController.Authentication.GetLoadingHints (OnLoadingHintsUpdated);
        }

        public void ProcessLogoutClick ()
        {
            SubSceneSwitcher.SwitchToScene ("LoginScreen");
        }

        /// <summary>
        /// Only Yes quits the application; any other button just closes the prompt.
        /// </summary>
        public void ExitButtonNotificationHandler (ENotificationButtonType buttonType)
        {
            switch (buttonType)
            {
                case ENotificationButtonType.Yes:
                    Application.Quit ();
                    break;
            }
        }

        #endregion

        #region CricketStateBase implementation

        protected override void OnPush (object[] args)
        {
            base.OnPush (args);

            // Reset on every push, so the counter restarts from zero each time this state is
            // entered.
            _updatedTutorialsCount = 0;

            SplashScreen.ShowLevelSplashScreen ();

            // Sends one request per enum name, casting each index from 0 upward to ETutorialState,
            // so this relies on the enum values running from 0 without gaps.
            for (int i = 0, tutorialsLength = Enum.GetNames (typeof (ETutorialState)).Length; i < tutorialsLength; i++)
            {
                UserGameDataController.User.GetTutorialState ((ETutorialState)i, OnTutotialUpdated, OnTutorialUpdateError);
            }
        }

        protected override void OnInitDependencies ()
        {
            base.OnInitDependencies ();

            ApplicationSettings = ResolveDependency<IApplicationSettings> ();
            AsyncController = ResolveDependency<IMainThreadOperationController> ();
        }

        #endregion

        #region private methods

        private void OnLoadingHintsUpdated(ServerApiData.GetLoadingHints getLoadingHints)
        {
            SplashScreen.InitializeHintText (getLoadingHints.Hints);
        }

        private void OnTutotialUpdated(ServerApiData.GetTutorialState tutorialState)
        {
            _updatedTutorialsCount++;
            ChecktutorialUpdateState();
        }

        /// <summary>
        /// A failed request counts like a successful one, so a single error cannot keep the menu
        /// waiting; the failure is reported before the count is checked.
        /// </summary>
        private void OnTutorialUpdateError(RequestErrorData requestErrorData)
        {
            _updatedTutorialsCount++;
            OnRequestFailed(requestErrorData);
            ChecktutorialUpdateState();
        }

        private void ChecktutorialUpdateState()
        {
            var tutorialsCount = Enum.GetNames(typeof (ETutorialState)).Length;
            // With, say, five tutorial states, the fifth response of either kind runs the setup
            // block.
            if (_updatedTutorialsCount >= tutorialsCount)
            {
                // Subscriptions are made here, after the tutorial states are known, rather than in
                // OnPush.
                SetNotificationsCallback();

                var matchEventHandler = new MatchEventHandler (UserGameDataController, SplashScreen, PopupController, SubSceneSwitcher, ApplicationSettings, WebSocketConnection);
                matchEventHandler.RegisterMatchEvents ();

                _sharePopup = ResolveDependency<ISharePopup>();
                _applicationSettings = ResolveDependency<IApplicationSettings>();
                ProcessStartClick();
            }
        }

        /// <summary>
        /// A played tutorial and a registered account go straight to SplashScreenState. Otherwise
        /// the bought players decide the path: 15 or more active ones skip the manage-screen
        /// tutorial, and fewer lead to the game menu after the user info and logo have loaded.
        /// </summary>
        private void SwitchToGame (bool tutorialPassed)
        {
            if (tutorialPassed && UserGameDataController.Authentication.AuthUserInfo.RegistrationStatus != ERegistrationStatus.Unregistered)
            {
                SubSceneSwitcher.ParentStateSwitcher.SetState<SplashScreenState> ();
            }
            else
            {
                UserGameDataController.Team.GetMarketPlayers(delegate(ServerApiData.GetMarketPlayers players)
                {
                    int activeCount = 0;
                    foreach (var player in players.BoughtPlayers)
                    {
                        // Only bought players flagged active are counted; for example, 16 bought
                        // with 14 active gives 14 and takes the else branch.
                        activeCount += player.IsMarketPlayerActive ? 1 : 0;
                    }

                    if (activeCount >= 15)
                    {
                        UserGameDataController.User.SkipTutorialState(ETutorialState.ManageScreenTutorial,
                            delegate(ServerApiData.SkipTutorialState tutorialState)
                            {
                                // The state switch happens only inside the skip request's success
                                // callback, so no failure handler is passed here.
                                SubSceneSwitcher.ParentStateSwitcher.SetState<SplashScreenState>(false, true);
                            });
                    }
                    else
                    {
                        UserGameDataController.Training.GetAvailableSkills();
                        // The game menu opens only after this update returns and the logo download
                        // in OnUserLogoDownloaded completes.
                        UserGameDataController.User.UpdateUserInfo(-1, OnUserInfoUpdated);
                    }
                });
            }
        }

        private void OnUserInfoUpdated(ServerApiData.GetUserInfo info)
        {
            UserGameDataController.GetSprite(info.UserInfoData.ProfileUserInfo.LogoUrl, OnUserLogoDownloaded, null, true);
        }

        private void OnUserLogoDownloaded(string url, Sprite sprite)
        {
            SubSceneSwitcher.ParentStateSwitcher.SetState<GameMenuState> (true);
        }

        private void NewInviteButtonsHandler (ENotificationButtonType buttonId)
        {
            switch (buttonId)
            {
                case ENotificationButtonType.Ok:
                    // The splash stays up until OnInviteAcceptResponse hides it.
                    SplashScreen.ShowSceneSplashScreen (string.Empty);
                    WebSocketConnection.ProcessMatchInvite (_teamId, EInviteStatus.Accepted, OnInviteAcceptResponse);
                    break;
                case ENotificationButtonType.Cancel:
                    // A refusal is sent with no response callback, so nothing further happens on
                    // this side.
                    WebSocketConnection.ProcessMatchInvite (_teamId, EInviteStatus.Refused);
                    break;
            }
        }

        /// <summary>
        /// Element 1 of responseData must be an IResponse; otherwise response is null and the
        /// IsSuccess check throws.
        /// </summary>
        private void OnInviteAcceptResponse (object[] responseData)
        {
            var response = responseData[1] as IResponse;
            // The splash is hidden before the result is checked, so it comes down on success and
            // on failure alike.
            SplashScreen.HideSceneSplashScreen ();
            if (response.IsSuccess)
            {
                SplashScreen.ShowLevelSplashScreen (() =>
                {
                    // Opens the coin scene with the inviting team's id saved when the invite
                    // arrived.
                    SubSceneSwitcher.ParentStateSwitcher.SetState<CoinSceneState>(_teamId);
                });
            }
            else
            {
                _appTools.MessageBox (string.Format (cInvitationCanceledMessage, _invitationTeamName), cInvitationCanceledTitle, MessageTypeId.OvernightMessageBox);
            }
        }

        private void NewAchievementButtonsHandler (ENotificationButtonType buttonId)
        {
            switch (buttonId)
            {
                case ENotificationButtonType.Yes:
                    SplashScreen.ShowLevelSplashScreen (() =>
                    {
                        SubSceneSwitcher.ParentStateSwitcher.SetState<ProfileRootState>(true);
                    });
                    break;
            }
        }

        private void ShowWonPlayOffPopup(JSONNode jsonNode)
        {
            // The share info is read before the day check, so the "data" node must hold
            // "sharePopupInfo" even when no popup is shown.
            var popupInfo = JsonDeserializationHelper.GetsReferenceType<SharePopupInfo>(jsonNode["data"], "sharePopupInfo");
            _applicationSettings.LoadSettings();
            // The saved flag limits the play-off popup to once per Sunday (UTC). On any other day
            // a set flag is cleared and saved, so the next Sunday can show it again.
            if (DateTime.UtcNow.DayOfWeek == DayOfWeek.Sunday && !_applicationSettings.IsSundayPlayOffShown)
            {
                // The coroutine runs on AppRoot, so it is not tied to this state's lifetime.
                AppRoot.Instance.StartCoroutine(WaitForTournamentUpdate(popupInfo));
            }
            else if (DateTime.UtcNow.DayOfWeek != DayOfWeek.Sunday && _applicationSettings.IsSundayPlayOffShown)
            {
                _applicationSettings.IsSundayPlayOffShown = false;
                _applicationSettings.SaveSettings();
            }
            TournamentChanged(jsonNode);
        }

        private IEnumerator WaitForTournamentUpdate(SharePopupInfo popupInfo)
        {
            // Polls once per frame until the tournament info has loaded, with no time limit.
            while (UserGameDataController.CurrentTournamentInfo == null)
            {
                yield return null;
            }

            ShowPlayOffPopup(UserGameDataController.CurrentTournamentInfo, popupInfo);
        }

        private void ShowPlayOffPopup(CurrentTournamentInfo currentTournamentInfo, SharePopupInfo popupInfo)
        {
            // The popup needs the current match type to be Playoff and the UTC day to still be
            // Sunday when the tournament info arrives; only then is the flag set and saved.
            if (currentTournamentInfo.MatchType == EMatchType.Playoff)
            {
                if (DateTime.UtcNow.DayOfWeek == DayOfWeek.Sunday)
                {
                    _sharePopup.ShowPopup(EShareImageType.PlayOff, popupInfo, OnShareClick);
                    _applicationSettings.IsSundayPlayOffShown = true;
                    _applicationSettings.SaveSettings();
                }
            }
        }

        /// <summary>
        /// The data node is not read; every tournament-related event clears the same cached data
        /// and requests the user's players again.
        /// </summary>
        private void TournamentChanged(JSONNode dataNode)
        {
            UserGameDataController.CareerPlayOffLeaders = null;
            UserGameDataController.CareerPlayOffLosers = null;
            UserGameDataController.TournamentStatistics = null;
            UserGameDataController.ScheduledMatchesInfo = null;
            UserGameDataController.Team.UpdateUserPlayers();
        }

        private void MatchFinished(JSONNode dataNode)
        {
            TournamentChanged(dataNode);
            UserGameDataController.Hospital.FitnessPlayerInfos = null;
            UserGameDataController.FinanceStadiumData = null;
        }

        private void PlayOffChanged(JSONNode dataNode)
        {
            TournamentChanged(dataNode);
            UserGameDataController.Team.GetProfileTrophies();
        }

        private void OnNewLevelAchieved(JSONNode dataNode)
        {
            var data = dataNode["data"];
            // Logs the whole incoming node at error level.
            Debug.LogError("LEVEL " + dataNode);
            var newLevel = JsonDeserializationHelper.GetsValueType<int>(data, "level");
            UserGameDataController.UserInfo.ProfileUserInfo.Level = newLevel;
            UserGameDataController.ProfileUser.Level = newLevel;
            // The new level is written to three cached copies, and experience is reset to zero, so
            // every view that reads any of those copies shows the same level.
            UserGameDataController.UserInfo.ProfileUserInfo.ExperienceInfo.CurrentLevel = newLevel;
            UserGameDataController.UserInfo.ProfileUserInfo.ExperienceInfo.CurrentExperience = 0;
            _sharePopup.NewLevelShare = JsonDeserializationHelper.GetsReferenceType<SharePopupInfo>(data, "sharePopupInfo");
            AppRoot.Instance.StartCoroutine(NewLevelSharePopupRoutine());
        }

        private IEnumerator NewLevelSharePopupRoutine()
        {
            // Waits 15 seconds; if NewLevelShare has been cleared in the meantime, no popup
            // appears. The share info is cleared after showing, so one event shows it at most
            // once.
            yield return new WaitForSeconds(15f);

            if (_sharePopup.NewLevelShare != null)
            {
                _sharePopup.ShowPopup(EShareImageType.NextLevel, _sharePopup.NewLevelShare, OnShareClick);
                _sharePopup.NewLevelShare = null;
            }
        }

        private void SetNotificationsCallback ()
        {
            // Each processor is bound to an event channel and a message name; balance_changed is
            // registered on the connection-open channel and lot_won on the error channel, not on
            // the message channel.
            WebSocketConnection.Subscribe (WebSocketConnection[EWebSocketEventType.OnMessage], OnNotificationRecieved);
            WebSocketConnection.Subscribe (WebSocketConnection[EWebSocketEventType.OnConnectionOpen], OnNotificationRecieved);

            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnConnectionOpen], "balance_changed", OnBalanceChanged);
            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "match_friendly_invite_refused", OnFriendlyMatchInviteRefused);
            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "match_friendly_invite_new", OnFriendlyMatchNewInvite);
            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "achievement_completed", OnNewAchievement);
            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "achievement_progress_changed", OnAchievementProgressChanged);
            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "playoff_participant", ShowWonPlayOffPopup);
            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "playoff_won", OnPlayOffWon);

            #region tournament

            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "tournament_finished", TournamentChanged);

            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "playoff_finished", PlayOffChanged);

            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "tournament_match_finished", MatchFinished);

            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "user_level_new", OnNewLevelAchieved);

            WebSocketConnection.SubscribeProcessor(WebSocketConnection[EWebSocketEventType.OnMessage], "player_transfer_offer_accepted", OnTeamChanged);

            #endregion

            WebSocketConnection.SubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "match_friendly_invite_accepted", OnFriendlyMatchInviteAccepted);
            WebSocketConnection.SubscribeProcessor(WebSocketConnection[EWebSocketEventType.OnMessage], "daily_quest_progress", OnDailyQuestProgressChanged);
            WebSocketConnection.SubscribeProcessor(WebSocketConnection[EWebSocketEventType.OnError], "lot_won", OnLotWonNotification);

            // Called once, after every subscription is registered.
            WebSocketConnection.RefreshController();
        }

        private void OnDailyQuestProgressChanged(JSONNode data)
        {
            UserGameDataController.User.DailyQuestInfo = JsonDeserializationHelper.GetsReferenceType<DailyQuestInfo>(data);
        }

        private void OnLotWonNotification(JSONNode jsonNode)
        {
            // Here "sharePopupInfo" is read from the node itself, while ShowWonPlayOffPopup reads
            // it from the node's "data" child.
            var popupInfo = JsonDeserializationHelper.GetsReferenceType<SharePopupInfo>(jsonNode, "sharePopupInfo");
            _sharePopup.ShowPopup(EShareImageType.Trophy, popupInfo, OnShareClick);
        }

        private void OnPlayOffWon(JSONNode dataNode)
        {
            var jsonNode = dataNode;
            // Reads from the "data" child when it is valid, otherwise from the node itself, so
            // both payload shapes are accepted.
            if (JsonDeserializationHelper.IsValidNode(dataNode["data"]))
            {
                jsonNode = dataNode["data"];
            }
            var tournamentInfo = jsonNode["tournamentInfo"];
            // The league id is passed as the trophy level to ShowTrophiePopup.
            int winArchievementLevel = JsonDeserializationHelper.GetsValueType<int>(tournamentInfo, "leagueId");
            var popupInfo = JsonDeserializationHelper.GetsReferenceType<SharePopupInfo>(jsonNode, "sharePopupInfo");
            _sharePopup.ShowTrophiePopup(winArchievementLevel, popupInfo, OnShareClick);
            // The original node is passed on, although TournamentChanged does not read it.
            TournamentChanged(dataNode);
        }

        private void OnTeamChanged (JSONNode jsonNode)
        {
            UserGameDataController.Team.UpdateUserPlayers();
        }

        private void OnBalanceChanged (JSONNode jsonNode)
        {
            var coins = JsonDeserializationHelper.GetsValueType<int> (jsonNode, "coins");
            var boosters = JsonDeserializationHelper.GetsValueType<int> (jsonNode, "boosters");

            // With no cached balance yet, the values from the message are dropped and nothing is
            // updated on screen.
            if (UserGameDataController.UserBalance != null)
            {
                UserGameDataController.UserBalance.Coins = coins;
                UserGameDataController.UserBalance.Boosters = boosters;

                // The money panel is searched for in the loaded scene each time, and it is updated
                // only when one exists.
                var moneyPanel =  Object.FindObjectOfType<MoneyPanel> ();
                if (moneyPanel != null)
                {
                    moneyPanel.SetCurrencyValues (coins, boosters);
                }
            }
        }

        private void OnFriendlyMatchInviteRefused (JSONNode jsonNode)
        {
            var senderInfoNode = JsonDeserializationHelper.GetChildNode (jsonNode, "senderInfo");
            // A message without "senderInfo" shows nothing.
            if (senderInfoNode != null)
            {
                var teamName = JsonDeserializationHelper.GetsReferenceType<string> (senderInfoNode, "name");
                _appTools.MessageBox (string.Format (cRefusedInviteMessage, teamName), string.Format (cRefusedInviteTitle, teamName), MessageTypeId.OvernightMessageBox);
            }
        }

        private void OnFriendlyMatchNewInvite (JSONNode jsonNode)
        {
            // Invites that arrive while the user is in a game are dropped without any answer.
            if(UserGameDataController.UserInfo.IsInGame)
                return;
            
            var senderInfoNode = JsonDeserializationHelper.GetChildNode (jsonNode, "senderInfo");
            _invitationTeamName = JsonDeserializationHelper.GetsReferenceType<string> (senderInfoNode, "name");
            var sourceUrl = JsonDeserializationHelper.GetsReferenceType<string> (senderInfoNode, "logoUrl");
            _teamId = JsonDeserializationHelper.GetsValueType<int> (senderInfoNode, "teamId");

            // The invite popup appears only after the sender's logo has downloaded, and it shows
            // that sprite.
            UserGameDataController.GetSprite (sourceUrl,
                (downloadedUrl, sprite) => PopupController.ShowMessageBox (ENotificationType.NewInvite, NewInviteButtonsHandler, _invitationTeamName, cNameFriendlyMatchTitle, new MessageBoxData(sprite)), null, true);
        }

        private void OnNewAchievement (JSONNode jsonNode)
        {
            // Clearing the cached achievements before requesting them again keeps the old list
            // from being read in between.
            UserGameDataController.ProfileAchievements = null;
            UserGameDataController.Team.GetUserAchievements ();

            float value = JsonDeserializationHelper.GetsValueType<float> (jsonNode, "scoreAchieved");
            // The server's level is lowered by one before it reaches the popup, so level 3 is
            // passed as 2.
            int level = JsonDeserializationHelper.GetsValueType<int> (jsonNode, "level") - 1;
            string type = JsonDeserializationHelper.GetsReferenceType<string> (jsonNode, "name");
            PopupController.ShowMessageBox (ENotificationType.NewAchievementPopup, NewAchievementButtonsHandler, type, string.Empty, value, level);
        }

        private void OnAchievementProgressChanged(JSONNode jsonNode)
        {
            UserGameDataController.ProfileAchievements = null;
            UserGameDataController.Team.GetUserAchievements();
        }

        private void OnNotificationRecieved (object[] args)
        {
        }

        private void OnFriendlyMatchInviteAccepted (JSONNode jsonNode)
        {
            var senderInfoNode = JsonDeserializationHelper.GetChildNode (jsonNode, "senderInfo");
            var teamId = JsonDeserializationHelper.GetsValueType<int> (senderInfoNode, "teamId");
            // Removes the refusal processor, along with the user_online and user_offline
            // processors on the connection-open channel, before moving on to the match.
            WebSocketConnection.UnsubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnMessage], "match_friendly_invite_refused");
            WebSocketConnection.UnsubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnConnectionOpen], "user_online");
            WebSocketConnection.UnsubscribeProcessor (WebSocketConnection[EWebSocketEventType.OnConnectionOpen], "user_offline");

            SplashScreen.ShowLevelSplashScreen (() =>
            {
                SubSceneSwitcher.ParentStateSwitcher.SetState<CoinSceneState>(teamId);
            });

            // Trophies are unloaded right after the splash is started, without waiting for the
            // switch to the coin scene.
            AppRoot.UnloadTrophies();
        }

        private void Update ()
        {
            // Escape, which is also the Android back button in Unity, opens the exit confirmation;
            // its answer goes to ExitButtonNotificationHandler.
            if (Input.GetKeyDown (KeyCode.Escape))
            {
                PopupController.ShowMessageBox (ENotificationType.ExitPopup , ExitButtonNotificationHandler);
            }
        }

        #endregion
    }
}
