/*
 * Mutable value type of five fielder animation indices; edits to a copy leave the original
 * unchanged.
 */
namespace CricketManager.Game
{
    using UnityEngine;

    public struct FieldPlayerAnimationData
    {
        public int CatchIndex { get; set; }

        public int WaitBallIndex { get; set; }

        public int ThrowIndex { get; set; }

        public int PickupIndex { get; set; }

        public int WalkIndex { get; set; }
    }
}
