namespace CricketManager.Game
{
    /// <summary>
    /// Skill points of one specialization, e.g. 2 batting points gained in a match.
    /// </summary>
    public class PlayerSkillPointInfo
    {
        #region Properties

        public ESpecializationType PointType { get; set; }
        public int PointsAmount { get; set; }

        #endregion Properties
    }
}
