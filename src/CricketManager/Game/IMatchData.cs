/*
 * Match state and calls: quitting a match, fetching a key moment or a match log result, and host,
 * rival, started and last match values. AddMatchData, GetMatchDataById and MatchIsActive work on
 * InitializedMatchData by match id.
 */
using System;

namespace CricketManager.Game
{
    public interface IMatchData
    {
        void QuitFromMatch(Action<ServerApiData.QuitFromMatch> onDataUpdated = null,
                           Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// The key moment and log result calls require onDataUpdated; it has no default.
        /// </summary>
        void GetMatchKeyMoment(int keyMomentId, Action<ServerApiData.MatchKeyMoment> onDataUpdated,
                               Action<RequestErrorData> onRequestFailed = null);

        void GetMatchLogResult(int matchLogId, Action<ServerApiData.GetMatchLogResult> onDataUpdated,
                               Action<RequestErrorData> onRequestFailed = null);

        bool IsMatchHost { get; set; }

        int RivalTeamId { get; set; }

        InitializedMatchData CurrentMatchData { get; set; }

        bool IsMatchStarted { get; set; }

        bool MatchIsActive(int matchId);

        int LastMatchId { get; set; }

        InitializedMatchData GetMatchDataById(int matchId);

        void AddMatchData(InitializedMatchData data);
    }
}
