/*
 * Declares two server requests: statistics for one match by id, and a refresh of the user balance.
 * Each has optional success and failure callbacks.
 */
namespace CricketManager.Game
{
    public interface IStatisticsData
    {
        void GetMatchStatistics(int matchId, System.Action<MatchStatisticsData> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void UpdateUserBalance(System.Action<ServerApiData.Balance> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);
    }
}
