/*
 * Models one training slot: its state, the skill trained, the assigned players and its timing,
 * with derived flags for whether it can start and whether players may still be changed.
 */
namespace CricketManager.Game
{
    using System.Collections.Generic;
    
    public class TrainingItem
    {
        public enum ETrainingItemState
        {
            Empty = 0,
            Preparing = 1,
            Started = 2,
        }

        public ETrainingItemState State { get; set; }

        public ESpecializationType TrainingSkill { get; set; }

        public List<TrainingPlayer> Players { get; set; }

        public int Estimate { get; set; }

        public int CurrentTime { get; set; }

        public bool CanStart
        {
            get
            {
                // Requires Players to hold at least two entries. Returns true when either of the
                // first two names differs from string.Empty.
                return Players[0].Name != string.Empty || Players[1].Name != string.Empty;
            }
        }

        public bool CanSetPlayer
        {
            get { return State != ETrainingItemState.Started; }
        }
    }

    public class TrainingPlayer
    {
        public TrainingPlayer(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
