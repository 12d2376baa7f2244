/*
 * Holds the data shown on a user's profile: identity, level, online state and creation time; the
 * team with its tournament, country and league; win and loss counts; and achievement and trophy
 * progress as completed and total pairs. Logos come both as URLs and as Unity Sprite objects. The
 * sprites are plain properties and are not loaded from the URLs here.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{
    public class ProfileUserData : DataControllerItem
    {
        public int UserId { get; set; }

        public string UserName { get; set; }

        public string UserLogoUrl { get; set; }

        public Sprite UserLogo { get; set; }

        public int Level { get; set; }

        public bool IsOnline { get; set; }

        public DateTime CreatedAt { get; set; }


        public int TeamId { get; set; }

        public string TeamName { get; set; }

        public string TeamLogoUrl { get; set; }
        

        public Sprite TeamLogo { get; set; }



        public int TournamentCountryId { get; set; }

        public ECountryName Country { get; set; }

        public ETournamentLeagueType LeagueName { get; set; }

        public string TournamentName { get; set; }

        public int WinCount { get; set; }

        public int LossCount { get; set; }

        public int CompletedAchievementCount { get; set; }

        public int TotalAchievementCount { get; set; }


        public int CollectedTrophiesCount { get; set; }

        public int TotalTrophyCount { get; set; }

        #region Constructors

        public ProfileUserData()
        {
        }
        #endregion
    }
}
