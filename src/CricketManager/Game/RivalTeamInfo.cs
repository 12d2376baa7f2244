/*
 * Describes an opposing team: its id and name, logo name and URL, country and tournament names as
 * strings, win and loss counts, and the owning user's info.
 */
namespace CricketManager.Game
{
    public class RivalTeamInfo : DataControllerItem
    {
        public int TeamId { get; set; }
        public string TeamName { get; set; }
        public string TeamLogo { get; set; }
        public string TeamLogoUrl { get; set; }
        public string CountryName { get; set; }
        public string TournamentName { get; set; }
        public int Wins { get; set; }
        public int Losses { get; set; }
        public TeamUserInfo UserInfo { get; set; }

        #region Constructors

        public RivalTeamInfo()
        {
        }

        #endregion
    }
}
