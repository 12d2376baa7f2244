/*
 * Resolves a player's trained and trainable skill ids against a list of skill objects and also
 * splits the trained ones by specialization. The constructor does all the work: FindSkills turns
 * each id list into skill objects, then FilterSkills splits the trained result four ways. The
 * arrays are computed once, so later changes to the inputs or to TrainedSkills do not update the
 * filtered arrays.
 */
using System.Collections.Generic;

namespace CricketManager.Game
{
    /// <summary>
    /// A player's trained and trainable skills, looked up by skill id in the list of all skills.
    /// </summary>
    public class PlayerSkillsContainer
    {
        #region Constructors

        /// <summary>
        /// The two index arrays hold skill ids; ids missing from computedInfos are skipped.
        /// </summary>
        public PlayerSkillsContainer(int[] trainedSkillIndexes, int[] availableIndexes, PlayerSkill[] computedInfos)
        {
            // TrainedSkills must be filled before the four filters below, which read it;
            // FindSkills never returns null, so they always get an array, possibly empty.
            TrainedSkills = FindSkills(trainedSkillIndexes, computedInfos);
            AvailableSkills = FindSkills(availableIndexes, computedInfos);
            TrainedBattingSkills = FilterSkills(TrainedSkills, ESpecializationType.Batting);
            TrainedBowlingSkills = FilterSkills(TrainedSkills, ESpecializationType.Bowling);
            TrainedFieldingSkills = FilterSkills(TrainedSkills, ESpecializationType.Fielding);
            TrainedKeepingSkills = FilterSkills(TrainedSkills, ESpecializationType.Keeping);
        }

        #endregion Constructors

        #region Properties

        public PlayerSkill[] TrainedSkills { get; set; }
        public PlayerSkill[] AvailableSkills { get; set; }
        public PlayerSkill[] TrainedBattingSkills { get; set; }
        public PlayerSkill[] TrainedBowlingSkills { get; set; }
        public PlayerSkill[] TrainedFieldingSkills { get; set; }
        public PlayerSkill[] TrainedKeepingSkills { get; set; }

        #endregion Properties

        #region Private methods

        private static PlayerSkill[] FindSkills(int[] skillIds, PlayerSkill[] skills)
        {
            var result = new List<PlayerSkill>();
            // A missing id list or skill list yields an empty array rather than null, and so four
            // empty filtered arrays as well.
            if (skillIds == null || skills == null)
            {
                return result.ToArray();
            }

            foreach (int skillId in skillIds)
            {
                foreach (PlayerSkill skill in skills)
                {
                    if (skill != null && skill.SkillId == skillId)
                    {
                        result.Add(skill);
                        // Only the first skill with a matching id is taken, but a repeated id adds
                        // it again: ids {3, 7, 3} against skills with ids 7 and 3 give the skills
                        // for 3, 7, 3, and an id with no match adds nothing.
                        break;
                    }
                }
            }

            return result.ToArray();
        }

        private static PlayerSkill[] FilterSkills(PlayerSkill[] skills, ESpecializationType specialization)
        {
            var result = new List<PlayerSkill>();
            foreach (PlayerSkill skill in skills)
            {
                // Needs a non-null array with no null elements, which FindSkills output always
                // meets; the trained order is kept within each specialization.
                if (skill.SkillSpecializationType == specialization)
                {
                    result.Add(skill);
                }
            }

            return result.ToArray();
        }

        #endregion Private methods
    }
}
