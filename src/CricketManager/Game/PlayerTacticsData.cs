/*
 * Names a tactic by id and name and lists the skill ids it uses; the array starts null.
 */
namespace CricketManager.Game
{
    public class PlayerTacticsData
    {
        public int TacticsId { get; set; }
        public string TacticsName { get; set; }

        public int[] SkillsId { get; set; }

        #region Constructors

        public PlayerTacticsData()
        {
        }

        #endregion
    }
}
