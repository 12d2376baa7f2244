/*
 * Per-match setup calls: InitMatchInfo sets up match info against a rival, others read and save
 * the match strategy, bowlers, batting order and fielding strategies, and ChangeBowler changes the
 * bowler. They follow the default-settings calls in shape, with the same TacticsItem arrays and
 * int tactics id, but for one match.
 */
using System;

namespace CricketManager.Game
{
    public interface IGameSetupData
    {
        /// <summary>
        /// rivalTeamId is optional and is 0 when the caller names no rival.
        /// </summary>
        void InitMatchInfo(int rivalTeamId = 0, Action<ServerApiData.InitMatchInfo> onDataUpdated = null,
                           Action<RequestErrorData> onRequestFailed = null);

        void UpdateFieldingStrategies(Action<ServerApiData.FieldingStrategy> onDataUpdated = null,
                                      Action<RequestErrorData> onRequestFailed = null);

        void GetMatchStrategy(Action<ServerApiData.GetMatchStrategy> onDataUpdated = null,
                              Action<RequestErrorData> onRequestFailed = null);

        void GetMatchBowlers(Action<ServerApiData.GetMatchBowlers> onDataUpdated = null,
                             Action<RequestErrorData> onRequestFailed = null);

        void GetMatchBatsmenOrder(Action<ServerApiData.GetMatchBatsmenOrder> onDataUpdated = null,
                                  Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Like the default save calls, the bowler and batting order saves report success through a
        /// plain Action with no data.
        /// </summary>
        void SaveMatchBatsmenOrder(TacticsItem[] batsmenOrder, Action onDataUpdated = null,
                                   Action<RequestErrorData> onRequestFailed = null);

        void SaveMatchBowlers(TacticsItem[] bowlers, Action onDataUpdated = null,
                              Action<RequestErrorData> onRequestFailed = null);

        void SaveMatchStrategy(int tacticsId,
                               Action<ServerApiData.SaveGameTactics> onDataUpdated = null,
                               Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Takes the player id and nextOver as plain ints; this signature sets no range on either.
        /// </summary>
        void ChangeBowler(int playerId, int nextOver,
                          Action<ServerApiData.ChangeBowler> onDataUpdated = null,
                          Action<RequestErrorData> onRequestFailed = null);
    }
}
