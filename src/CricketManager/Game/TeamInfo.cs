/*
 * Describes a team as shown in lists: its id, name, logo name, URL and Unity Sprite, country,
 * tournament, level, and win and loss counts. It also carries the owner's user info, name and logo
 * URL, and flags for bot teams, friends and sent match invites.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public class TeamInfo : DataControllerItem
    {
        public int TeamId { get; set; }
        public string TeamName { get; set; }
        public string Logo { get; set; }
        public string LogoUrl { get; set; }
        public ECountryName CountryName { get; set; }
        public string TournamentName { get; set; }
        public int Level { get; set; }
        public int Won { get; set; }
        public int Loss { get; set; }
        public TeamUserInfo UserInfo { get; set; }
        public bool IsSentMatchInvite { get; set; }
        public bool IsFriend { get; set; }

        public string UserLogoUrl { get; set; }
        public string UserName { get; set; }

        public Sprite TeamLogoSprite { get; set; }
        public bool IsBot { get; set; }
        #region Constructors

        public TeamInfo()
        {
        }

        #endregion
    }
}
