/*
 * Fetches scheduled matches, tournament standings, current tournament info and play-off leaders
 * and losers data. Each reply is kept on the shared DataControllerRoot and reused for up to a day.
 * Each Get method checks its cached value and a time difference from
 * DataControllerRoot.DateTimeDifference. On a hit it wraps the cached payload in a new response
 * object. Otherwise it sends a request whose handler stores the reply first. For scheduled matches
 * and statistics, flat item lists are rebuilt from the stored data in both branches before the
 * caller's callback runs, so callbacks see lists that match the data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{    
    public class TournamentsData : DataControllerSection, ITournamentsData
    {
        /// <summary>
        /// Format of the day header text built in InitScheduledMatches: year, then month, then day,
        /// each zero-padded.
        /// </summary>
        private const string cDateFormat = "yyyy-MM-dd";
        /// <summary>
        /// One day (days, hours, minutes, seconds). A cached reply is reused only while the
        /// difference is strictly below this, so exactly one day counts as stale.
        /// </summary>
        private readonly TimeSpan _updateRate = new TimeSpan(1, 0, 0, 0);

        public TournamentsData(UserGameDataController controllerBase, IServerApi serverApi):
            base(controllerBase, serverApi)
        {
            // The lists are created here so InitScheduledMatches can Clear and Add to them without
            // null checks.
            DataControllerRoot.CareerScheduleGroup = new List<CareerScheduleItem>();
            DataControllerRoot.CareerSchedulePlayOff = new List<CareerScheduleItem>();
            DataControllerRoot.CareerSchedulePlayers = new List<CareerScheduleItem>();            
        }

        public void GetScheduledMatches(Action<ServerApiData.GetScheduledMatches> onDataUpdated, Action<RequestErrorData> onRequestFailed = null)
        {
            // Time difference looked up by response type and key; it is compared below with the
            // one-day _updateRate.
            TimeSpan timeSpan = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetScheduledMatches), "scheduledTime");
            // A cache hit needs both a stored value and a difference under one day; a null cache
            // always triggers a request, whatever the time.
            if (DataControllerRoot.ScheduledMatchesInfo != null && timeSpan < _updateRate)
            {
                // The cache holds only the inner payload, so a fresh response wrapper is built for
                // the callback.
                ServerApiData.GetScheduledMatches info = new ServerApiData.GetScheduledMatches { ScheduledMatches = DataControllerRoot.ScheduledMatchesInfo };
                // Rebuilt even on a cache hit, so the derived schedule list matches the cached
                // data before the callback reads it.
                InitScheduledMatches();
                DataControllerRoot.ProcessCallback(onDataUpdated, info);
            }
            else
            {
                Action<ServerApiData.GetScheduledMatches> handler = matches =>
                {
                    // Stored before InitScheduledMatches, which reads the schedule from
                    // DataControllerRoot rather than from the reply.
                    DataControllerRoot.ScheduledMatchesInfo = matches.ScheduledMatches;
                    InitScheduledMatches();
                    DataControllerRoot.ProcessCallback(onDataUpdated, matches);
                };                
                SendRequest(handler, onRequestFailed);
            }
        }

        public void GetTournamentStatistics(Action<ServerApiData.GetTournamentStatistics> onDataUpdated, Action<RequestErrorData> onRequestFailed = null)
        {
            TimeSpan timeSpan = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetTournamentStatistics), "tournamentStatistics");
            if (DataControllerRoot.TournamentStatistics != null && timeSpan < _updateRate)
            {
                ServerApiData.GetTournamentStatistics statistics = new ServerApiData.GetTournamentStatistics
                {
                    TournamentStatistics = DataControllerRoot.TournamentStatistics
                };
                // Rebuilt on a cache hit too, so CareerGroups reflects the cached statistics when
                // the callback runs.
                InitCareerGroups();
                DataControllerRoot.ProcessCallback(onDataUpdated, statistics);
            }
            else
            {
                Action<ServerApiData.GetTournamentStatistics> handler = statistics =>
                {
                    // Must be stored before InitCareerGroups, which reads
                    // DataControllerRoot.TournamentStatistics.
                    DataControllerRoot.TournamentStatistics = statistics.TournamentStatistics;
                    InitCareerGroups();
                    DataControllerRoot.ProcessCallback(onDataUpdated, statistics);
                };
                SendRequest(handler, onRequestFailed);
            }
        }

        public void GetCurrentTournamentInfo(Action<ServerApiData.GetCurrentTournamentInfo> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            TimeSpan timeSpan = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetCurrentTournamentInfo), "tournamentInfo");
            if (DataControllerRoot.CurrentTournamentInfo != null && timeSpan < _updateRate)
            {
                ServerApiData.GetCurrentTournamentInfo info = new ServerApiData.GetCurrentTournamentInfo { CurrentTournamentInfo = DataControllerRoot.CurrentTournamentInfo };                
                DataControllerRoot.ProcessCallback(onDataUpdated, info);
            }
            else
            {
                Action<ServerApiData.GetCurrentTournamentInfo> handler = info =>
                {
                    DataControllerRoot.CurrentTournamentInfo = info.CurrentTournamentInfo;
                    DataControllerRoot.ProcessCallback(onDataUpdated, info);
                };
                SendRequest(handler, onRequestFailed);
            }
        }

        public void GetPlayOffMatches(Action<ServerApiData.GetPlayOffMatches> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            TimeSpan timeSpan = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetPlayOffMatches), "playoffMatches");
            // Both halves must be cached; if either is null, the whole reply is requested again
            // and both are replaced.
            if (DataControllerRoot.CareerPlayOffLosers != null && DataControllerRoot.CareerPlayOffLeaders != null && timeSpan < _updateRate)
            {
                ServerApiData.GetPlayOffMatches info = new ServerApiData.GetPlayOffMatches
                {
                    LosersNetInfo = DataControllerRoot.CareerPlayOffLosers,
                    LeadersNetInfo = DataControllerRoot.CareerPlayOffLeaders
                };
                DataControllerRoot.ProcessCallback(onDataUpdated, info);
            }
            else
            {
                Action<ServerApiData.GetPlayOffMatches> handler = info =>
                {
                    DataControllerRoot.CareerPlayOffLeaders = info.LeadersNetInfo;
                    DataControllerRoot.CareerPlayOffLosers = info.LosersNetInfo;
                    DataControllerRoot.ProcessCallback(onDataUpdated, info);
                };
                SendRequest(handler, onRequestFailed);
            }
        }

        /// <summary>
        /// Flattens the schedule into one list. For each day it adds a header item with the
        /// formatted date, then one item per match with both teams' names, ids, logo URLs and the
        /// match time of day. For example, two days with three and two matches give 2 + 3 + 2 = 7
        /// items. The lists are cleared first, so repeated calls don't duplicate entries.
        /// </summary>
        private void InitScheduledMatches()
        {
            DataControllerRoot.CareerScheduleGroup.Clear();
            DataControllerRoot.CareerSchedulePlayOff.Clear();
            DataControllerRoot.CareerSchedulePlayers.Clear();
            foreach (ScheduleDateMatchInfo info in DataControllerRoot.ScheduledMatchesInfo.ScheduleDateMatchInfo)
            {
                CareerScheduleItem item = new CareerScheduleItem(info.ScheduledMatchDate.Date.ToString(cDateFormat));
                DataControllerRoot.CareerScheduleGroup.Add(item);
                foreach (ScheduledMatchInfo matchInfo in info.ScheduledMatchInfo)
                {
                    string hostTeamName = matchInfo.HostInfo.TeamName;
                    string guestTeamName = matchInfo.GuestInfo.TeamName;
                    item = new CareerScheduleItem(hostTeamName, guestTeamName, matchInfo.MatchTime.TimeOfDay, 
                        matchInfo.HostInfo.TeamId, matchInfo.GuestInfo.TeamId, matchInfo.HostInfo.TeamLogoUrl, matchInfo.GuestInfo.TeamLogoUrl);
                    DataControllerRoot.CareerScheduleGroup.Add(item);
                }
            }
        }

        /// <summary>
        /// Builds the standings in the order the server sent the statistics; the position is the
        /// array index plus one, so the third entry gets position 3. A new list replaces the old
        /// one instead of clearing it, so any holder of the previous list keeps its old items.
        /// </summary>
        private void InitCareerGroups()
        {
            DataControllerRoot.CareerGroups = new List<CareerGroupItem>();
            for (int i = 0; i < DataControllerRoot.TournamentStatistics.Statistic.Length; i++)
            {
                TournamentStatistic statistic = DataControllerRoot.TournamentStatistics.Statistic[i];
                DataControllerRoot.CareerGroups.Add(
                    new CareerGroupItem(
                        statistic.TeamInfo.TeamName,
                        i + 1,
                        statistic.PlayedMatches,
                        statistic.Points,
                        statistic.TeamInfo.UserInfo.UserId,
                        statistic.TeamInfo.TeamId,
                        statistic.TeamInfo.LogoUrl
                ));
            }
        }

    }
}
