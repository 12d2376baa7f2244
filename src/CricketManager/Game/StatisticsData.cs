/*
 * Requests match statistics and the user's balance from the server and passes the results to
 * callers. Match statistics run as a coroutine on DataControllerRoot.Behaviour. The coroutine
 * waits for the request, then either calls back with the statistics or hands the failed request to
 * ProcessRequestError. The balance goes through SendRequest and is stored on DataControllerRoot
 * before the callback runs.
 */
using System.Collections;
using System;
using UnityEngine;

namespace CricketManager.Game
{
    public class StatisticsData : DataControllerSection, IStatisticsData
    {
        public StatisticsData(UserGameDataController controllerBase, IServerApi serverApi) : base(controllerBase, serverApi)
        {
        }

        public void GetMatchStatistics(int matchId, Action<MatchStatisticsData> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // Returns before the request completes; the callbacks run from the coroutine once the
            // request has executed.
            DataControllerRoot.Behaviour.StartCoroutine(ProcessGetMatchStatistics(matchId, onDataUpdated, onRequestFailed));
        }

        public void UpdateUserBalance(Action<ServerApiData.Balance> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.Balance> action = balance =>
            {
                // The balance is stored before the callback so the callback sees the new value.
                DataControllerRoot.UserBalance = balance.UserBalance;
                DataControllerRoot.ProcessCallback(onDataUpdated, balance);
            };
            SendRequest(action, onRequestFailed);
        }

        private IEnumerator ProcessGetMatchStatistics(int matchId, Action<MatchStatisticsData> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // Uses the session token that DataControllerRoot holds when the coroutine starts,
            // which is at the call to GetMatchStatistics.
            var request = ServerApi.GetMatchStatistics(DataControllerRoot.Token, matchId);
            yield return request.Execute();

            // On failure neither the success callback nor the statistics handling runs; the
            // request and onRequestFailed go to ProcessRequestError.
            if (request.IsCompetedSuccessfully)
            {
                GetStatisticsPlayersSprites(request.Data.Statistics.HostTeam);
                GetStatisticsPlayersSprites(request.Data.Statistics.GuestTeam);
                DataControllerRoot.ProcessCallback(onDataUpdated, request.Data.Statistics);
            }
            else
            {
                DataControllerRoot.ProcessRequestError(request, onRequestFailed);
            }
        }

        private void GetStatisticsPlayersSprites(TeamStatisticsData data)
        {
        }
    }
}
