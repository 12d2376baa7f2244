using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// An avatar frame. BoughtId is the id of the user's purchase, -1 while not bought.
    /// </summary>
    public class UserFrameInfo
    {
        #region Properties

        public int FrameId { get; set; }
        public int BoughtId { get; set; }
        public Color FrameColor { get; set; }
        public int Cost { get; set; }

        #endregion Properties
    }
}
