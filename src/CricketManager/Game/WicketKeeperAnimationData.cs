/*
 * Mutable value type holding five integer animation indices for the keeper, each zero when unset.
 */
namespace CricketManager.Game
{
    using UnityEngine;

    public struct WicketKeeperAnimationData
    {
        public int HitIndex { get; set; }

        public int CatchBallIndex { get; set; }

        public int EmotionIndex { get; set; }

        public int WalkIndex { get; set; }

        public int RunIndex { get; set; }
    }
}
