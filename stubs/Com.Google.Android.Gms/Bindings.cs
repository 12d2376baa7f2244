// Plain stand-in for the Google Play services Java bindings (Com.Google.Android.Gms): only the
// types that the project's binding interfaces name. There is no Java runtime: these are inert.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status : Result
    {
        public Status(int statusCode) : this(statusCode, null) { }

        public Status(int statusCode, string statusMessage)
        {
            this.statusCode = statusCode;
            this.statusMessage = statusMessage;
        }

        public int statusCode { get; private set; }
        public string statusMessage { get; private set; }

        public int getStatusCode() { return statusCode; }
        public string getStatusMessage() { return statusMessage; }
        public bool isSuccess() { return statusCode <= 0; }
        public bool isCanceled() { return statusCode == 16; }
        public bool isInterrupted() { return statusCode == 14; }
        public Status getStatus() { return this; }
    }

    public class GoogleApiClient
    {
        public bool isConnected() { return false; }
        public bool isConnecting() { return false; }
        /// <summary>
        /// Unlike Play services, where connect starts a connection, this does nothing, so
        /// isConnected and isConnecting stay false.
        /// </summary>
        public void connect() { }
        public void disconnect() { }
    }

    // A result that never arrives (there is no Play services runtime to answer).
    public class PendingResult<R> where R : Result
    {
        private bool _canceled;

        /// <summary>
        /// Returns default(R) at once, whereas the Play services await blocks until the result is
        /// ready.
        /// </summary>
        public R await() { return default(R); }
        public void cancel() { _canceled = true; }
        public bool isCanceled() { return _canceled; }
        public void setResultCallback(ResultCallback<R> callback) { }
    }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class PlayerStats
    {
        public float getAverageSessionLength() { return 0f; }
        public float getChurnProbability() { return 0f; }
        public int getDaysSinceLastPlayed() { return 0; }
        public int getNumberOfPurchases() { return 0; }
        public int getNumberOfSessions() { return 0; }
        public float getSessionPercentile() { return 0f; }
        public float getSpendPercentile() { return 0f; }
    }

    public class Stats_LoadPlayerStatsResultObject : Stats_LoadPlayerStatsResult
    {
        public Com.Google.Android.Gms.Common.Api.Status getStatus() { return new Com.Google.Android.Gms.Common.Api.Status(17); }
        public PlayerStats getPlayerStats() { return null; }
    }
}
