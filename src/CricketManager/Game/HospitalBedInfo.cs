namespace CricketManager.Game
{
    /// <summary>
    /// A hospital bed for one kind of healing, with its cost and restoring time (seconds).
    /// </summary>
    public class HospitalBedInfo
    {
        #region Properties

        public int HospitalBedId { get; set; }
        public EHealingSlotState Status { get; set; }
        public int AmountStarted { get; set; }
        public int AmountToRestore { get; set; }
        public int TimeToRestore { get; set; }
        public int HealingCost { get; set; }
        public int BoostCost { get; set; }

        #endregion Properties
    }
}
