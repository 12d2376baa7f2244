/*
 * Team-wide default tactics: the default strategy id, bowlers and batting order, each with a Get
 * call and a Save call to the server. Saving bowlers or batting order reports success through a
 * plain Action with no data, while SaveDefaultStrategy returns a typed response.
 */
using System;

namespace CricketManager.Game
{
    public interface IDefaultSettingsData
    {
        /// <summary>
        /// Strategy is an int here, the same type SaveDefaultStrategy takes as tacticsId.
        /// </summary>
        int DefaultStrategy { get; set; }

        TacticsItem[] DefaultBowlers { get; set; }

        TacticsItem[] DefaultBatsmenOrder { get; set; }

        void GetDefaultStrategy(Action<ServerApiData.GetDefaultStrategy> onDataUpdated = null,
                                Action<RequestErrorData> onRequestFailed = null);

        void GetDefaultBowlers(Action<ServerApiData.GetDefaultBowlers> onDataUpdated = null,
                               Action<RequestErrorData> onRequestFailed = null);

        void GetDefaultBatsmenOrder(Action<ServerApiData.GetDefaultBatsmenOrder> onDataUpdated = null,
                                    Action<RequestErrorData> onRequestFailed = null);

        void SaveDefaultBatsmenOrder(TacticsItem[] batsmenOrder, Action onDataUpdated = null,
                                     Action<RequestErrorData> onRequestFailed = null);

        void SaveDefaultBowlers(TacticsItem[] bowlers, Action onDataUpdated = null,
                                Action<RequestErrorData> onRequestFailed = null);

        void SaveDefaultStrategy(int tacticsId, Action<ServerApiData.SaveDefaultTactics> onDataUpdated = null,
                                 Action<RequestErrorData> onRequestFailed = null);
    }
}
