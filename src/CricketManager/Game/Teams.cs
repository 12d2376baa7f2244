/*
 * Holds an array of team entries together with their meta info.
 */
namespace CricketManager.Game
{
    public class Teams
    {
        public TeamInfo[] TeamInfo { get; set; }

        public MetaInfo MetaInfo { get; set; }

        #region Constructors

        public Teams()
        {
        }

        #endregion
    }
}
