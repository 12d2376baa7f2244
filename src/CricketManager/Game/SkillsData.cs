/*
 * A ScriptableObject asset that maps skill ids and specialization types to icon sprites, with one
 * serialized list per specialization plus a list of specialization icons. Lookups scan a list and
 * return the first entry whose id or type matches, or null. A skill can be fetched from its
 * specialization's list, or by id alone from all four skill lists in a fixed order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CricketManager.Game
{
     public class SkillsData : ScriptableObject
    {
        public List<KeepingSkillsIcon> PlayerKeepingSkills { get { return _playerKeepingSkills; } }

        public List<FieldingSkillsIcon> PlayerFieldingSkills { get { return _playerFieldingSkills; } }

        public List<BattingSkillsIcon> PlayerBattingSkills { get { return _playerBattingSkills; } }

        public List<BowlingSkillIcon> PlayerBowlingSkills { get { return _playerBowlingSkills; } }

        public List<SpecializationIcon> Specializations { get { return _specializations; } }

        [Header("Bowling skills Icon")]
        [SerializeField]
        private List<BowlingSkillIcon> _playerBowlingSkills;
        [Header("Batting skills Icon")]
        [SerializeField]
        private List<BattingSkillsIcon> _playerBattingSkills;
        [Header("Fielding skills Icon")]
        [SerializeField]
        private List<FieldingSkillsIcon> _playerFieldingSkills;
        [Header("Keeping skills Icon")]
        [SerializeField]
        private List<KeepingSkillsIcon> _playerKeepingSkills;
        [Header("Keeping skills Icon")]
        [SerializeField]
        private List<SpecializationIcon> _specializations;     

        public Sprite GetSpecializationSprite(ESpecializationType specType)
        {
            // This is a linear scan, so with duplicate types the earliest entry wins.
            foreach (var item in Specializations)
            {
                if (item.SpecType == specType)
                {
                    return item.SpecScrite; ;
                }
            }

            return null;
        }
        public Sprite GetSkillSprite(int skillId)
        {
            // The search order is batting, bowling, fielding, keeping, and each later list is
            // tried only while the result is still null. For example, an id present in both
            // bowling and fielding resolves to the bowling sprite, while a matching entry with a
            // null sprite lets the search go on.
            Sprite result = GetSkillSprite(skillId, PlayerBattingSkills);

            CheckSkillSprite(ref result, skillId, PlayerBowlingSkills);
            CheckSkillSprite(ref result, skillId, PlayerFieldingSkills);
            CheckSkillSprite(ref result, skillId, PlayerKeepingSkills);

            return result;
        }
        public Sprite GetSkillSprite(ESpecializationType spec, int skillId)
        {
            switch (spec)
            {
                case ESpecializationType.Batting:
                    return GetSkillSprite(skillId, PlayerBattingSkills);
                case ESpecializationType.Bowling:
                    return GetSkillSprite(skillId, PlayerBowlingSkills);
                case ESpecializationType.Fielding:
                    return GetSkillSprite(skillId, PlayerFieldingSkills);
                case ESpecializationType.Keeping:
                    return GetSkillSprite(skillId, PlayerKeepingSkills);
                default:
                    // Any specialization other than the four named ones falls back to the search
                    // across all skill lists.
                    return GetSkillSprite(skillId);
            }            
        }
        public Sprite GetSkillSprite(PlayerSkill skill)
        {
            return GetSkillSprite(skill.SkillSpecializationType, skill.SkillId);
        }

        /// <summary>
        /// Shared step of the fallback chain: it leaves an already found sprite untouched.
        /// </summary>
        private void CheckSkillSprite<T>(ref Sprite sprite, int skillId, List<T> container) where T : SkillIconContainer
        {
            if (sprite == null)
            {
                sprite = GetSkillSprite(skillId, container);
            }
        }

        /// <summary>
        /// Returns the sprite of the first entry with the given id; an empty list or no match gives
        /// null.
        /// </summary>
        private Sprite GetSkillSprite<T>(int skillId, List<T> container) where T : SkillIconContainer
        {
            foreach (var item in container)
            {
                if (item.SkillId == skillId)
                {
                    return item.SkillSprite;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Inspector-editable pairing of one specialization type with its icon. The sprite is settable
    /// so the Dispose methods can clear it, while the type is read-only from code.
    /// </summary>
    [System.Serializable]
    public class SpecializationIcon
    {

        [SerializeField]
        private Sprite _specializationSprite;
        [SerializeField]
        private ESpecializationType _specialization;

        public Sprite SpecScrite { get { return _specializationSprite; } set { _specializationSprite = value; } }
        public ESpecializationType SpecType { get { return _specialization; } }
    }
}
