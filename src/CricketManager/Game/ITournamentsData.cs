/*
 * Declares four tournament queries: scheduled matches, statistics, the current tournament and
 * play-off matches.
 */
namespace CricketManager.Game
{
    public interface ITournamentsData
    {
        /// <summary>
        /// In this method and GetTournamentStatistics, the success callback has no default and must
        /// be supplied. The other two methods allow it to be left out.
        /// </summary>
        void GetScheduledMatches(System.Action<ServerApiData.GetScheduledMatches> onDataUpdated, System.Action<RequestErrorData> onRequestFailed = null);

        void GetTournamentStatistics(System.Action<ServerApiData.GetTournamentStatistics> onDataUpdated, System.Action<RequestErrorData> onRequestFailed = null);

        void GetCurrentTournamentInfo(System.Action<ServerApiData.GetCurrentTournamentInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetPlayOffMatches(System.Action<ServerApiData.GetPlayOffMatches> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);
    }
}
