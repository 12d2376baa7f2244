/*
 * Holds a user's profile header: the logo name and URL, level, frame, experience info, and a Unity
 * Sprite for the logo. The sprite is not loaded from the URL here.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public class ProfileUserInfo : DataControllerItem
    {
        public string Logo { get; set; }
        public string LogoUrl { get; set; }
        public int Level { get; set; }
        public UserFrameInfo FrameInfo { get; set; }
        public Sprite LogoSprite { get; set; }
        public ExperienceInfo ExperienceInfo { get; set; }

        #region Constructros

        public ProfileUserInfo()
        {
        }

        #endregion
    }
}
