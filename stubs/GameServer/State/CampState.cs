// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>
    /// The timed actions of a team's camp: the trainings on its training grounds and the
    /// healings in its hospital beds. A started action is finished once its end time has come.
    /// </summary>
    internal sealed partial class GameState
    {
        private readonly List<TrainingRecord> _trainings = new List<TrainingRecord>();
        private readonly List<HealingRecord> _healings = new List<HealingRecord>();
        private int _nextTrainingId = 1;
        private int _nextHealingId = 1;

        public IList<TrainingRecord> Trainings { get { return _trainings; } }

        public IList<HealingRecord> Healings { get { return _healings; } }

        public TrainingRecord AddTraining(TrainingRecord training)
        {
            training.TrainingId = _nextTrainingId++;
            _trainings.Add(training);
            return training;
        }

        public HealingRecord AddHealing(HealingRecord healing)
        {
            healing.BedId = _nextHealingId++;
            _healings.Add(healing);
            return healing;
        }

        /// <summary>The training on that ground of the team, or null.</summary>
        public TrainingRecord TrainingOnGround(int teamId, int groundIndex)
        {
            return _trainings.Find(t => t.TeamId == teamId && t.GroundIndex == groundIndex);
        }

        /// <summary>The healing in that bed (slot index) of the team's beds of that type, or null.</summary>
        public HealingRecord HealingInSlot(int teamId, string type, int slotIndex)
        {
            return _healings.Find(h => h.TeamId == teamId && h.Type == type && h.SlotIndex == slotIndex);
        }

        /// <summary>The player's healing of that type, or null.</summary>
        public HealingRecord HealingOfPlayer(int playerId, string type)
        {
            return _healings.Find(h => h.PlayerId == playerId && h.Type == type);
        }
    }

    /// <summary>
    /// A started action's clock: Started and Ends (UTC) once it is started; Boosted ends it at
    /// once.
    /// </summary>
    internal abstract class TimedRecord
    {
        public int TeamId;
        public int PlayerId;
        public int DurationSeconds;
        public int CostSoft;
        public int BoostCost;
        public bool IsStarted;
        public DateTime Started;
        public DateTime Ends;

        public bool IsFinished
        {
            get { return IsStarted && Ends <= DateTime.UtcNow; }
        }

        /// <summary>"added", "started" or "finished", as the client reads a slot's status.</summary>
        public string Status
        {
            get { return IsFinished ? "finished" : IsStarted ? "started" : "added"; }
        }
    }

    /// <summary>
    /// A training on a ground: a skill (SkillId) or a body characteristic (Characteristic, one of
    /// strength / agility / speed, from Before to Before + 1).
    /// </summary>
    internal sealed class TrainingRecord : TimedRecord
    {
        public int TrainingId;
        public int GroundIndex;
        public int SkillId;
        public string SkillName;
        public string Characteristic;
        public int Before;
    }

    /// <summary>A healing in a bed: Type fitness or morale, from AmountStarted up by AmountToRestore.</summary>
    internal sealed class HealingRecord : TimedRecord
    {
        public int BedId;
        public string Type;
        public int SlotIndex;
        public int AmountStarted;
        public int AmountToRestore;
    }
}
