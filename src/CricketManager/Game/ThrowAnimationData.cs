/*
 * Mutable holder of a striker body point choice and a replay camera flag.
 */
namespace CricketManager.Game
{
    using UnityEngine;

    public class ThrowAnimationData
    {
        public StrikerBatsman.EBatsmanBodyPointType StrikerBodyPointType { get; set; }

        public bool IsReplayCameraNearWicket { get; set; }
    }
}
