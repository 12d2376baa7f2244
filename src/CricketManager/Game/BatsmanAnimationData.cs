/*
 * Value type holding five integer animation indices for a batsman; StrikerBatsman sets only
 * DismissalHitIndex, so the rest stay zero.
 */
namespace CricketManager.Game
{
    using UnityEngine;

    public struct BatsmanAnimationData
    {
        public int EmotionIndex { get; set; }

        public int WaitIndex { get; set; }

        public int RunIndex { get; set; }

        public int WalkIndex { get; set; }

        public int DismissalHitIndex { get; set; }
    }
}
