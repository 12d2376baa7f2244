/*
 * Holds five animation timing values that only the constructor sets. The constructor takes them in
 * the order animTime, animProlongedTime, animDelay, moveTime, uiOverlap, which differs from the
 * property order, so arguments must follow the parameter list.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public class InitAnimationData
    {
        public InitAnimationData(float animTime, float animProlongedTime, float animDelay, float moveTime, float uiOverlap)
        {
            MoveTime = moveTime;
            AnimationDelay = animDelay;
            AnimationTime = animTime;
            LongAnimationTime = animProlongedTime;
            UiOverlap = uiOverlap;
        }

        public float MoveTime { get; private set; }
        public float AnimationDelay { get; private set; }
        public float AnimationTime { get; private set; }
        public float LongAnimationTime { get; private set; }
        public float UiOverlap { get; private set; }
    }
}
