/*
 * Four serializable records each pair one sprite with one skill enum value set in the inspector.
 * Each reports a fixed specialization and derives its id by casting its enum. Nothing here keeps
 * ids of different kinds apart, so the specialization is needed alongside the id to tell two
 * records apart. The sprite is the only member that can change after loading.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{  
    /// <summary>
    /// The common base lets SkillsData search its four icon lists with one generic lookup by
    /// SkillId.
    /// </summary>
    public abstract class SkillIconContainer
    {
        /// <summary>
        /// Each subclass returns a constant here, so the kind comes from the type and not from
        /// serialized data.
        /// </summary>
        public abstract ESpecializationType SkillSpecialization { get; }

        public abstract int SkillId { get; }

        /// <summary>
        /// The setter is declared on the base, so code holding the base type can replace a sprite
        /// without knowing the subclass.
        /// </summary>
        public abstract Sprite SkillSprite { get; set; }
    }

    [Serializable]
    public class BattingSkillsIcon : SkillIconContainer
    {

        [SerializeField]
        private Sprite _skillSprite;
        [SerializeField]
        private EBattingSkills _battingSkills;

        public override ESpecializationType SkillSpecialization { get { return ESpecializationType.Batting; } }

        /// <summary>
        /// The id is the integer value of the serialized enum. Renumbering EBattingSkills changes
        /// which icon an id matches.
        /// </summary>
        public override int SkillId { get { return (int)SkillName; } }

        public override Sprite SkillSprite
        {
            get
            {
                return _skillSprite;
            }
            set
            {
                // The setter exists so Dispose in the scene items can clear sprites held by the
                // shared SkillsData asset.
                _skillSprite = value;
            }
        }

        /// <summary>
        /// SkillId is this enum cast to int, so the two always agree.
        /// </summary>
        public EBattingSkills SkillName { get { return _battingSkills; } }
    }

    [Serializable]
    public class BowlingSkillIcon : SkillIconContainer
    {

        [SerializeField]
        private Sprite _skillSprite;
        [SerializeField]
        private EBowlingSkills _bowlingSkills;

        public override ESpecializationType SkillSpecialization { get { return ESpecializationType.Bowling; } }

        /// <summary>
        /// This follows the same cast rule as the batting icon, so renumbering EBowlingSkills
        /// changes which icon an id matches.
        /// </summary>
        public override int SkillId { get { return (int)SkillName; } }

        public override Sprite SkillSprite
        {
            get
            {
                return _skillSprite;
            }
            set
            {
                // Nothing is checked, so assigning null simply clears the sprite.
                _skillSprite = value;
            }
        }

        public EBowlingSkills SkillName { get { return _bowlingSkills; } }
    }

    [Serializable]
    public class FieldingSkillsIcon : SkillIconContainer
    {

        [SerializeField]
        private Sprite _skillSprite;
        [SerializeField]
        private EFieldingSkills _fieldingSkills;

        public override ESpecializationType SkillSpecialization { get { return ESpecializationType.Fielding; } }

        /// <summary>
        /// This id comes from the fielding enum, so it can equal an id from another kind of skill.
        /// </summary>
        public override int SkillId { get { return (int)SkillName; } }

        public override Sprite SkillSprite
        {
            get
            {
                return _skillSprite;
            }
            set
            {
                _skillSprite = value;
            }
        }

        public EFieldingSkills SkillName { get { return _fieldingSkills; } }
    }

    [Serializable]
    public class KeepingSkillsIcon : SkillIconContainer
    {

        [SerializeField]
        private Sprite _skillSprite;
        [SerializeField]
        private EKeepingSkills _keepingSkills;

        public override ESpecializationType SkillSpecialization { get { return ESpecializationType.Keeping; } }

        /// <summary>
        /// This keeps the same cast rule, so a keeping id is only meaningful together with
        /// ESpecializationType.Keeping.
        /// </summary>
        public override int SkillId { get { return (int)SkillName; } }

        public override Sprite SkillSprite
        {
            get
            {
                return _skillSprite;
            }
            set
            {
                _skillSprite = value;
            }
        }

        public EKeepingSkills SkillName { get { return _keepingSkills; } }
    }
}
