/*
 * Turns match-channel websocket messages into updates of the match records held by IUserGameData.
 * RegisterMatchEvents maps each message name to one handler. Each handler reads fields from the
 * JSON payload and writes them into a record found either by the payload's match id or through
 * CurrentMatchData. Handlers move the record's State through Inited, CoinTossResult,
 * TeamRoleSelected and OverPlayed, store timer ends and ready flags, and record timer and over
 * entries through UpdateSyncData. Settings-timer, over, ready and opponent-left messages are
 * ignored once IsUserLeftMatch is set on the record they look at.
 */
using System;
using Cricket.Messaging;
using SimpleJSON;
using UnityEngine;

namespace CricketManager.Game
{
    public class MatchEventHandler
    {
        private readonly IUserGameData _dataController;
        private readonly ISplashScreen _splashScreen;
        private readonly IPopup _popupController;
        private readonly ISubSceneSwitcher _sceneSwitcher;
        private readonly IApplicationSettings _applicationSettings;
        private readonly IWebSocketRequests _websocket;

        public MatchEventHandler(
            IUserGameData dataController,
            ISplashScreen splashScreen,
            IPopup popupController,
            ISubSceneSwitcher sceneSwitcher,
            IApplicationSettings applicationSettings,
            IWebSocketRequests websocket)
        {
            _dataController = dataController;
            _splashScreen = splashScreen;
            _popupController = popupController;
            _sceneSwitcher = sceneSwitcher;
            _applicationSettings = applicationSettings;
            _websocket = websocket;
        }

        /// <summary>
        /// Every name is registered as a processor on the same match channel. The plain
        /// subscription goes to OnNotificationRecieved, which does nothing, so all handling happens
        /// in the named processors.
        /// </summary>
        public void RegisterMatchEvents()
        {
            _websocket.Subscribe(_websocket[EWebSocketEventType.Match], OnNotificationRecieved);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "inited", OnMatchInited);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "coinside_timer_started", OnCoinSideTimerStarted);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "cointoss_result", OnCoinTossed);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "team_role_timer_started", OnTeamRoleTimerStarted);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "cointoss_teamside_choosen", OnTeamRoleChosen);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "settings_timer_started", OnSettingsTimerStarted);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "over_played", OnOverPlayed);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "ready_to_match", OnReadyToMatch);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "user_ready_to_next_over", OnUserReadyToNextOver);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "both_users_ready_to_next_over", OnBothUsersReadyToNextOver);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "opponent_left_match", OnOpponentLeftMatch);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "both_users_left_match", OnBothUsersLeftMatch);
            _websocket.SubscribeProcessor(_websocket[EWebSocketEventType.Match], "finished", OnMatchFinished);
        }

        /// <summary>
        /// A match becomes current only if no match was current when its init arrived. Otherwise
        /// its record is refreshed, but CurrentMatchData and LastMatchId keep the earlier match.
        /// Leave flags, timers and over data are reset so the record starts fresh, with NextOver at
        /// 1.
        /// </summary>
        private void OnMatchInited(JSONNode data)
        {
            var matchInfo = JsonDeserializationHelper.GetsReferenceType<MatchInfo>(data, "matchInfo", false);
            var mathData = _dataController.Match.GetMatchDataById(matchInfo.CommonInfo.MatchId);

            mathData.State = EMatchState.Inited;
            mathData.IsMatchInitialized = _dataController.Match.CurrentMatchData == null;
            mathData.CommonInfo = matchInfo.CommonInfo;
            mathData.HostTeam = matchInfo.HostTeam;
            mathData.GuestTeam = matchInfo.GuestTeam;
            mathData.IsUserLeftMatch = false;
            mathData.IsSettingsTimerStarted = false;
            mathData.SettingsTimerEnd = new DateTime();
            mathData.CurrentOverData = null;
            mathData.NextOver = 1;
            // The user is host when the host team id equals the user's own team id, and chooses
            // the coin side when the chooser team id equals it.
            mathData.IsHost = mathData.HostTeam.TeamId == _dataController.UserInfo.TeamInfo.TeamId;

            var coinSideTeamInfo = JsonDeserializationHelper.GetsReferenceType<RivalTeamInfo>(data, "coinsideChooserTeamInfo", false);
            mathData.IsChoosingCoinSide = coinSideTeamInfo.TeamId == _dataController.UserInfo.TeamInfo.TeamId;

            if (mathData.IsMatchInitialized)
            {
                _dataController.Match.CurrentMatchData = mathData;
                _dataController.Match.LastMatchId = mathData.MatchId;
            }
        }

        private void OnCoinSideTimerStarted(JSONNode data)
        {
            var matchId = JsonDeserializationHelper.GetsValueType<int>(data, "matchId", false);
            var mathData = _dataController.Match.GetMatchDataById(matchId);

            // The timer fields are read from the whole payload, not from a child node, and only
            // ClientEndTime is kept.
            var coinSideTimerInfo = JsonDeserializationHelper.GetsReferenceType<ServerTimerInfo>(data);

            mathData.CoinSideTimerEnd = coinSideTimerInfo.ClientEndTime;
            mathData.IsCoinTossTimerStarted = true;
        }

        private void OnCoinTossed(JSONNode data)
        {
            var matchInfo = JsonDeserializationHelper.GetsReferenceType<MatchInfo>(data, "matchInfo", false);
            var mathData = _dataController.Match.GetMatchDataById(matchInfo.CommonInfo.MatchId);

            mathData.State = EMatchState.CoinTossResult;

            var tossResult = JsonDeserializationHelper.GetsReferenceType<string>(data, "tossResult", false);
            var coinSide = JsonDeserializationHelper.GetsReferenceType<string>(data, "coinSide", false);

            // Plain string comparisons: any other value, including a missing one, reads as false.
            mathData.IsWonCoinToss = tossResult == "won";
            mathData.IsHeadsChosen = coinSide == "heads";
        }

        private void OnTeamRoleTimerStarted(JSONNode data)
        {
            var matchId = JsonDeserializationHelper.GetsValueType<int>(data, "matchId", false);
            var mathData = _dataController.Match.GetMatchDataById(matchId);

            var teamRoleTimerInfo = JsonDeserializationHelper.GetsReferenceType<ServerTimerInfo>(data);

            mathData.TeamRoleTimerEnd = teamRoleTimerInfo.ClientEndTime;
            mathData.IsTeamRoleTimerStarted = true;
        }

        private void OnTeamRoleChosen(JSONNode data)
        {
            var matchInfo = JsonDeserializationHelper.GetsReferenceType<MatchInfo>(data, "matchInfo", false);
            var mathData = _dataController.Match.GetMatchDataById(matchInfo.CommonInfo.MatchId);

            mathData.State = EMatchState.TeamRoleSelected;

            var teamRole = JsonDeserializationHelper.GetsReferenceType<string>(data, "teamRole", false);
            // Only "bat" sets IsFirstBatting; any other role leaves it false.
            mathData.IsFirstBatting = teamRole == "bat";
        }

        private void OnSettingsTimerStarted(JSONNode data)
        {
            var matchId = JsonDeserializationHelper.GetsValueType<int>(data, "matchId", false);
            var mathData = _dataController.Match.GetMatchDataById(matchId);

            if (mathData.IsUserLeftMatch)
                return;

            var settingsTimerInfo = JsonDeserializationHelper.GetsReferenceType<ServerTimerInfo>(data);

            var over = JsonDeserializationHelper.GetsValueType<int>(data, "over", false);
            var inning = JsonDeserializationHelper.GetsValueType<int>(data, "inning", false);

            // When UpdateSyncData returns false, this timer becomes the live settings timer. When
            // it returns true, those two fields keep their previous values.
            if (!mathData.UpdateSyncData(inning, over, settingsTimerInfo))
            {
                mathData.IsSettingsTimerStarted = true;
                mathData.SettingsTimerEnd = settingsTimerInfo.ClientEndTime;
            }

            if (_dataController.Match.MatchIsActive(matchId))
                mathData.PrintSyncList();
        }

        /// <summary>
        /// The score is copied into the existing team objects instead of replacing them, so only
        /// balls, overs, runs and wickets change and other team fields stay. Player objects are
        /// looked up from the payload's ids.
        /// </summary>
        private void OnOverPlayed(JSONNode data)
        {
            var overData = JsonDeserializationHelper.GetsReferenceType<OverData>(data);
            var mathData = _dataController.Match.GetMatchDataById(overData.CommonInfo.MatchId);
            if (mathData.IsUserLeftMatch)
                return;
            mathData.State = EMatchState.OverPlayed;
            overData.Striker = _dataController.GetPlayerById(overData.StrikerId);
            overData.NonStriker = _dataController.GetPlayerById(overData.NonStrikerId);
            overData.Bowler = _dataController.GetPlayerById(overData.BowlerId);
            CopyScoreValues(overData.HostTeam, mathData.HostTeam);
            CopyScoreValues(overData.GuestTeam, mathData.GuestTeam);
            var over = overData.CommonInfo.Over;
            var inning = overData.CommonInfo.InningsPlayed;
            // A finished inning is filed under over 20 whatever over it ended on, so an inning
            // closed at over 17 is stored as over 20.
            mathData.UpdateSyncData(inning, overData.CommonInfo.IsInningFinished ? 20 : over, overData);
            if (_dataController.Match.MatchIsActive(overData.CommonInfo.MatchId))
                mathData.PrintSyncList();
        }

        private void CopyScoreValues(MatchTeamInfo sourceTeam, MatchTeamInfo targetTeam)
        {
            if (sourceTeam == null || targetTeam == null)
                return;
            targetTeam.Balls = sourceTeam.Balls;
            targetTeam.Overs = sourceTeam.Overs;
            targetTeam.Runs = sourceTeam.Runs;
            targetTeam.Wickets = sourceTeam.Wickets;
        }

        /// <summary>
        /// The payload is ignored; both sides of the current match are marked ready.
        /// </summary>
        private void OnReadyToMatch(JSONNode data)
        {
            var mathData = _dataController.Match.CurrentMatchData;

            mathData.IsHostReadyToMatch = true;
            mathData.IsGuestReadyToMatch = true;
        }

        /// <summary>
        /// Reads readyInfo.hostTeam.isReady and readyInfo.guestTeam.isReady.
        /// </summary>
        private void DeserializeReadyToMatchInfo(JSONNode data, out bool hostReady, out bool guestReady)
        {
            var readyInfo = JsonDeserializationHelper.GetChildNode(data, "readyInfo", false);
            var host = JsonDeserializationHelper.GetChildNode(readyInfo, "hostTeam", false);
            var guest = JsonDeserializationHelper.GetChildNode(readyInfo, "guestTeam", false);

            hostReady = JsonDeserializationHelper.GetsValueType<bool>(host, "isReady", false);
            guestReady = JsonDeserializationHelper.GetsValueType<bool>(guest, "isReady", false);
        }

        /// <summary>
        /// Both flags are overwritten from the payload, so a false here clears a ready state set
        /// earlier. Unlike the other current-match handlers, this one also returns when there is no
        /// current match.
        /// </summary>
        private void OnUserReadyToNextOver(JSONNode data)
        {
            var matchData = _dataController.Match.CurrentMatchData;

            if (matchData == null || matchData.IsBothUsersLeft || matchData.IsUserLeftMatch)
                return;

            bool hostReady, guestReady;
            DeserializeReadyToMatchInfo(data, out hostReady, out guestReady);

            matchData.IsHostReadyToNextOver = hostReady;
            matchData.IsGuestReadyToNextOver = guestReady;
        }

        private void OnBothUsersReadyToNextOver(JSONNode data)
        {
            var matchData = _dataController.Match.CurrentMatchData;
            if (matchData.IsUserLeftMatch)
                return;

            matchData.IsGuestReadyToNextOver = true;
            matchData.IsHostReadyToNextOver = true;
        }

        /// <summary>
        /// The popup callback acts only on OnAutoResolveClicked, showing the splash screen with the
        /// match quit as its callback. IsOpponentLeft is set at once, before any button press.
        /// </summary>
        private void OnOpponentLeftMatch(JSONNode data)
        {
            var mathData = _dataController.Match.CurrentMatchData;

            if (mathData.IsUserLeftMatch)
                return;

            _popupController.ShowMessageBox
                (ENotificationType.OpponentLeft,
                 (type) =>
                 {
                     if (type == ENotificationButtonType.OnAutoResolveClicked)
                     {
                         _splashScreen.ShowLevelSplashScreen(() =>
                             _dataController.Match.QuitFromMatch(null, null)
                         );
                     }
                 });

            mathData.IsOpponentLeft = true;
        }

        /// <summary>
        /// Unlike the other leave handlers, this one finds the record by the payload's match id
        /// rather than through CurrentMatchData.
        /// </summary>
        private void OnBothUsersLeftMatch(JSONNode data)
        {
            var matchId = JsonDeserializationHelper.GetsValueType<int>(data, "matchId", false);
            var mathData = _dataController.Match.GetMatchDataById(matchId);

            mathData.IsBothUsersLeft = true;
        }

        /// <summary>
        /// Player and user info are refreshed first and the hospital fitness list is dropped. The
        /// log shows the finished flag before it is set to true.
        /// </summary>
        private void OnMatchFinished(JSONNode data)
        {
            _dataController.Team.UpdateUserPlayers();
            _dataController.User.UpdateUserInfo();

            var matchId = JsonDeserializationHelper.GetsValueType<int>(data, "matchId", false);
            var mathData = _dataController.Match.GetMatchDataById(matchId);
            Debug.LogWarning("MATCH FINISHED\n!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!\n" + mathData.IsMatchFinished);
            mathData.IsMatchFinished = true;
            _dataController.Hospital.FitnessPlayerInfos = null;

            if (_dataController.Match.MatchIsActive(matchId))
                mathData.PrintSyncList();

            // If the user is still in the match, a final sync entry keyed inning 3, over 1 is
            // added, with a timer ending five minutes from now; a finish at 14:00:00 UTC gives
            // 14:05:00. Otherwise a result popup may appear, with an empty callback and the match
            // id passed along.
            if (!mathData.IsUserLeftMatch && !mathData.IsBothUsersLeft)
            {
                var nextTime = DateTime.UtcNow + TimeSpan.FromMinutes(lastTimerDuration);
                mathData.UpdateSyncData(lastInningNumber, lastOverNumper, new ServerTimerInfo
                    {ClientEndTime = nextTime});
                Debug.LogWarning("Last match timer is set");
                mathData.PrintSyncList();
            }
            else
            {
                // The popup appears only when match result notifications are enabled in the
                // application settings.
                if (_applicationSettings.IsMatchResultNotificationEnabled)
                {
                    Debug.LogWarning("Show message");
                    _popupController.ShowMessageBox(ENotificationType.MatchFinishedNotification, (type) =>
                        {
                        }, string.Empty, string.Empty, matchId);
                }
            }
        }

        /// <summary>
        /// The key and length of the final sync entry written by OnMatchFinished: inning 3, over 1,
        /// five minutes.
        /// </summary>
        private int lastInningNumber = 3;
        private int lastOverNumper = 1;
        private int lastTimerDuration = 5;

        private void OnNotificationRecieved(params object[] args)
        {
        }
    }
}
