namespace CricketManager.Game
{
    /// <summary>
    /// The experience and skill points one player gained in a match.
    /// </summary>
    public class ExperienceItem
    {
        #region Properties

        public PlayerInfo PlayerInfo { get; set; }
        public ExperienceInfo ExperienceInfo { get; set; }
        public int ExperienceGainedInMatch { get; set; }
        public PlayerSkillPointInfo[] SkillPoints { get; set; }

        #endregion Properties
    }
}
