/*
 * Holds one team's row of a group table as seven settable values, filled once through the
 * constructor and changeable afterwards by anyone holding the object.
 */
namespace CricketManager.Game
{
    /// <summary>
    /// A row of the tournament group table: Points1 is the matches played, Points2 the points.
    /// </summary>
    public class CareerGroupItem
    {
        #region Constructors

        /// <summary>
        /// Stores each argument unchecked, so a null name or logo URL stays null, and Rank need not
        /// agree with the points or with any other row.
        /// </summary>
        public CareerGroupItem(string teamName, int rank, int points1, int points2, int userId, int teamId, string logoUrl)
        {
            TeamName = teamName;
            Rank = rank;
            Points1 = points1;
            Points2 = points2;
            UserId = userId;
            TeamId = teamId;
            LogoUrl = logoUrl;
        }

        #endregion Constructors

        #region Properties

        public string TeamName { get; set; }
        public int Rank { get; set; }
        public int Points1 { get; set; }
        public int Points2 { get; set; }
        public int UserId { get; set; }
        public int TeamId { get; set; }
        public string LogoUrl { get; set; }

        #endregion Properties
    }
}
