using System;

namespace CricketManager.Game
{
    /// <summary>
    /// A player as the hospital shows him: fitness and morale, and the bed and healing progress
    /// of each. The end times are the start times plus the durations.
    /// </summary>
    public class HospitalPlayerInfo
    {
        #region Properties

        public int PlayerId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ShortName { get; set; }
        public string AvatarUrl { get; set; }
        public int Fitness { get; set; }
        public int Moral { get; set; }

        public HospitalBedInfo FitnessHospitalBedInfo { get; set; }
        public bool FitnessInProgress { get; set; }
        public TimeSpan FitnessHealingDuration { get; set; }
        public TimeSpan FitnessHealingStartTime { get; set; }
        public TimeSpan FitnessHealingEndTime { get; set; }
        public DateTime FitnessHealingEndDate { get; set; }

        public HospitalBedInfo MoraleHospitalBedInfo { get; set; }
        public bool MoraleInProgress { get; set; }
        public TimeSpan MoraleHealingDuration { get; set; }
        public TimeSpan MoraleHealingStartTime { get; set; }
        public TimeSpan MoraleHealingEndTime { get; set; }
        public DateTime MoraleHealingEndDate { get; set; }

        #endregion Properties
    }
}
