namespace CricketManager.Game
{
    /// <summary>
    /// Level progress of a player or a user, with the skill points still to spend.
    /// </summary>
    public class ExperienceInfo
    {
        #region Properties

        public int CurrentLevel { get; set; }
        public int NextLevel { get; set; }
        public int CurrentExperience { get; set; }
        public int ExperienceToNextLevel { get; set; }
        /// <summary>
        /// Progress towards the next level as a fraction from 0 to 1 (a bar's fill amount).
        /// </summary>
        public float CurrentExperiencePercent { get; set; }
        public int BattingSkillPoints { get; set; }
        public int BowlingSkillPoints { get; set; }
        public int FieldingSkillPoints { get; set; }
        public int KeepingSkillPoints { get; set; }

        #endregion Properties
    }
}
