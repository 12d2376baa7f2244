using System;

namespace CricketManager.Game
{
    /// <summary>
    /// A match timer started by the server; ClientEndTime is when it ends, in client (UTC) time.
    /// </summary>
    public class ServerTimerInfo
    {
        #region Properties

        public DateTime ClientEndTime { get; set; }

        #endregion Properties
    }
}
