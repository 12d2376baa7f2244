using System;

namespace CricketManager.Game
{
    /// <summary>
    /// A server maintenance warning: when the maintenance starts, in client (UTC) time.
    /// </summary>
    public class MaintenanceData
    {
        #region Properties

        public DateTime ClientMaintenanceTime { get; set; }
        public bool IsWaitingForMaintenance { get; set; }

        #endregion Properties
    }
}
