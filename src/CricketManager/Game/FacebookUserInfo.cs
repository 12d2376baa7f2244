using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// A Facebook user's public data. Avatar is the picture loaded from AvatarUrl.
    /// </summary>
    public class FacebookUserInfo
    {
        #region Properties

        public string Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string AvatarUrl { get; set; }
        /// <summary>
        /// True when the user has no picture of his own.
        /// </summary>
        public bool IsSilhouette { get; set; }
        public Sprite Avatar { get; set; }

        #endregion Properties
    }
}
