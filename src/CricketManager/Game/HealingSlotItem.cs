/*
 * Describes one healing slot: its index, type and state, and the bed and player being healed. It
 * also records the amounts started, restored and still to restore, the restore, boost and purchase
 * costs, and the unlock level. Timing is kept both as TimeSpans and as an end DateTime, and
 * nothing here keeps the two consistent.
 */
using System;

namespace CricketManager.Game
{
    public class HealingSlotItem
    {
        public int Index { get; set;}
        public EHealingSlotType Type { get; set; }
        public EHealingSlotState State { get; set; }
        public int HospitalBedId { get; set; }
        public EHealingType HealingType { get; set; }
        public int AmountStarted { get; set; }
        public int AmountRestored { get; set; }
        public int AmountToRestore { get; set; }
        public int RestorationCost { get; set; }
        public int BoostCost { get; set; }
        public int PlayerId { get; set; }
        public string PlayerName { get; set; }
        public TimeSpan HealingStartTime { get; set; }
        public TimeSpan HealingDuration { get; set; }
        public TimeSpan HealingEndTime { get; set; }
        public DateTime HealingEndDate { get; set; }
        public int UnlockLevel { get; set; }

        public ECurrencyType CurrencyType { get; set; }
        public int PurchaseCost { get; set; }
    }
}
