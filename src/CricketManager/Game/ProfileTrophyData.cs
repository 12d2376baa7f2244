/*
 * Describes one trophy on a user profile: its id, name, icon URL, league type and whether it is
 * completed.
 */
namespace CricketManager.Game
{
    public class ProfileTrophyData : DataControllerItem
    {
        public int TrophyId { get; set; }
        public string TrophyName { get; set; }
        public string IconUrl { get; set; }
        public bool IsCompleted { get; set; }
        public ETournamentLeagueType TrophyType { get; set; }

        #region Constructors

        public ProfileTrophyData()
        {
        }

        #endregion
    }
}
