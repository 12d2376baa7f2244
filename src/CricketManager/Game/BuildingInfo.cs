using System;

namespace CricketManager.Game
{
    /// <summary>
    /// A stadium building (stadium, hospital or training camp) and its upgrade state.
    /// </summary>
    public class BuildingInfo
    {
        #region Properties

        public string Name { get; set; }
        public string Description { get; set; }
        public int Level { get; set; }
        public int UpgradeCost { get; set; }
        public int BoostCost { get; set; }
        /// <summary>
        /// The building's effect at this level, e.g. the healing speed-up of the hospital.
        /// </summary>
        public int Acceleration { get; set; }
        /// <summary>
        /// How much the next level adds to the building's effect.
        /// </summary>
        public int IncreaseBy { get; set; }
        public bool InProgress { get; set; }
        public bool IsReadyToApply { get; set; }
        public DateTime UpgradeStartTime { get; set; }
        public DateTime UpgradeEndTime { get; set; }

        #endregion Properties
    }
}
