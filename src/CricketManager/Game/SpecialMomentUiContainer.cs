using System;
using UnityEngine;

namespace CricketManager.Game
{
    /// <summary>
    /// Serialized so the inspector can map a replay index and special moment to its sprite
    /// sequence.
    /// </summary>
    [Serializable]
    public class SpecialMomentUiContainer
    {
        #region Properties

        /// <summary>
        /// Gets the replay index.
        /// </summary>
        public int ReplayIndex
        {
            get { return _replayIndex; }
        }

        /// <summary>
        /// Gets the special move.
        /// </summary>
        public ESpecialMoments SpecialMoment
        {
            get { return _specialMoment; }
        }

        /// <summary>
        /// Gets the special moments sprites.
        /// </summary>
        public Sprite[] SpecialMomentsSprites
        {
            get { return _specialMomentsSprites; }
        }
        #endregion

        #region Inspector

        [SerializeField]
        private int _replayIndex;

        [SerializeField]
        private ESpecialMoments _specialMoment;

        [SerializeField]
        private Sprite[] _specialMomentsSprites;
        #endregion
    }
}
