/*
 * Describes a trainable player skill: its id, name, effect, description and icon, its activity and
 * specialization types, training duration, currency costs, sort order and tactics names.
 * CostSkillPoints maps specialization types to skill point costs. The constructor does not create
 * it, so it stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace CricketManager.Game
{
    public class PlayerSkill
    {
        #region Constructors

        public PlayerSkill()
        {
        }
        #endregion

        #region Properties

        public int SkillId { get; set; }

        public string Name { get; set; }

        public string Effect { get; set; }

        public string Description { get; set; }

        public string IconUrl { get; set; }

        public ESkillActivityType ActivityType { get; set; }

        public ESpecializationType SkillSpecializationType { get; set; }

        public TimeSpan TrainingDuration { get; set; }

        public int CostSoftCurrency { get; set; }

        public int CostHardCurrency { get; set; }

        public int Sort { get; set; }

        public string[] Tactics { get; set; }

        public IDictionary<ESpecializationType, int> CostSkillPoints { get; set; }

        #endregion
    }
}
