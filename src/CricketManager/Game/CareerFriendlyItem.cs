namespace CricketManager.Game
{
    /// <summary>
    /// A team in the friendly-match list, with its user's online and invite state.
    /// </summary>
    public class CareerFriendlyItem
    {
        #region Constructors

        public CareerFriendlyItem(string teamName, string userName, bool isOnline, int teamId, int userId,
            string teamLogoUrl, string userLogoUrl, bool isMatchInviteSent, TeamInfo data)
        {
            TeamName = teamName;
            PlayerName = userName;
            IsOnline = isOnline;
            TeamId = teamId;
            UserId = userId;
            TeamLogoUrl = teamLogoUrl;
            UserLogoUrl = userLogoUrl;
            RequestSent = isMatchInviteSent;
            Team = data;
        }

        #endregion Constructors

        #region Properties

        public string TeamName { get; set; }
        /// <summary>
        /// The name of the team's user.
        /// </summary>
        public string PlayerName { get; set; }
        public bool IsOnline { get; set; }
        public int TeamId { get; set; }
        public int UserId { get; set; }
        public string TeamLogoUrl { get; set; }
        public string UserLogoUrl { get; set; }
        /// <summary>
        /// True once a match invite has been sent to this team.
        /// </summary>
        public bool RequestSent { get; set; }
        public TeamInfo Team { get; set; }

        #endregion Properties
    }
}
