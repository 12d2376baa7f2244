/*
 * Holds the id, online state and logo URL of the user who owns a team.
 */
namespace CricketManager.Game
{
    public class TeamUserInfo
    {
        public int UserId { get; set; }
        public bool IsOnline { get; set; }
        public string LogoUrl { get; set; }

        #region Constructors

        public TeamUserInfo()
        {
        }

        #endregion
    }
}
