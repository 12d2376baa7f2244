/*
 * Stats API contract: loadPlayerStats takes a GoogleApiClient and a flag, and returns a pending
 * player-stats result.
 */
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats
{
    public interface Stats
    {
        PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(GoogleApiClient arg_GoogleApiClient_1,
            bool arg_bool_2);
    }
}
