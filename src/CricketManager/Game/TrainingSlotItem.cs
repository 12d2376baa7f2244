/*
 * Describes one training slot: its index, type and state, and the training and player in it. It
 * also holds the skill and characteristic being trained with their old and new values, timing as
 * TimeSpans plus an end date, the unlock level, and costs in each currency.
 */
using System;

namespace CricketManager.Game
{
    public class TrainingSlotItem
    {
        public int Index { get; set; }
        public ETrainingSlotType Type { get; set; }
        public ETrainingSlotState State { get; set; }
        public int TrainingId { get; set; }
        public ETrainingType TrainingType { get; set; }
        public int PlayerId { get; set; }
        public string PlayerName { get; set; }
        public int SkillId { get; set; }
        public string SkillName { get; set; }
        public string CharacteristicName { get; set; }
        public int PrevCharacteristicValue { get; set; }
        public int NewCharacteristicValue { get; set; }
        public TimeSpan TrainingStartTime { get; set; }
        public TimeSpan TrainingDuration { get; set; }
        public TimeSpan TrainingEndTime { get; set; }
        public DateTime TrainingEndDate { get; set; }
        public int UnlockLevel { get; set; }

        public ECurrencyType CurrencyType { get; set; }
        public int SoftCurrencyCost { get; set; }
        public int TrainingCost { get; set; }
        public int HardCurrencyCost { get; set; }
        public int BoostHardCost { get; set; }       

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so value fields are duplicated and strings are
        /// shared. Changing the copy's State or times leaves the original slot unchanged.
        /// </summary>
        public TrainingSlotItem GetCopy()
        {
            return (TrainingSlotItem)MemberwiseClone();
        }
    }
}
