
/*
 * Umpire player whose only behavior is signaling. ShowUmpireSignal turns a special moment into a
 * numeric code, writes it to the animator's Signal value float and then fires the Signal trigger.
 * The controller then chooses the gesture from that float.
 */
namespace CricketManager.Game
{
    using UnityEngine;

    public class Umpire : Player
    {
        private const string cAnimatorSignal = "Signal";
        private const string cAnimatorSignalValue = "Signal value";
        /// <summary>
        /// Codes written to Signal value; 2 and 3 are never produced here, and several different
        /// outs share 6.
        /// </summary>
        private const float cAnimatorSignalBoundary4 = 0f;
        private const float cAnimatorSignalBoundary6 = 1f;
        private const float cAnimatorSignalLbw = 4f;
        private const float cAnimatorSignalNoBall = 5f;
        private const float cAnimatorSignalOut = 6f;
        private const float cAnimatorSignalWideBall = 7f;

        /// <summary>
        /// Passes the player type before resourcesManager, which is the order this base constructor
        /// takes; the fielder and batsman base constructors take the type last.
        /// </summary>
        public Umpire(GameObject playerRoot, Vector3 startPos, ICommonRoot commonRoot, IResourcesManager resourcesManager) 
            : base(playerRoot, startPos, commonRoot, EPlayerType.Umpire, resourcesManager)
        {
        }

        /// <summary>
        /// Bowled, Stumped, HitWicket, Caught and RunOut all send 6, while LegBeforeWicket has its
        /// own code, 4. Example: WideBall writes 7 and then fires the trigger, and Boundary6 writes
        /// 1.
        /// </summary>
        public void ShowUmpireSignal(ESpecialMoments specialMoment)
        {
            float animatorValueSignal = 0f;
            switch (specialMoment)
            {
                case ESpecialMoments.NoBall:
                {
                    animatorValueSignal = cAnimatorSignalNoBall;
                    break;
                }

                case ESpecialMoments.Bowled:
                {
                    animatorValueSignal = cAnimatorSignalOut;
                    break;
                }

                case ESpecialMoments.Stumped:
                {
                    animatorValueSignal = cAnimatorSignalOut;
                    break;
                }

                case ESpecialMoments.HitWicket:
                {
                    animatorValueSignal = cAnimatorSignalOut;
                    break;
                }

                case ESpecialMoments.Caught:
                {
                    animatorValueSignal = cAnimatorSignalOut;
                    break;
                }

                case ESpecialMoments.RunOut:
                {
                    animatorValueSignal = cAnimatorSignalOut;
                    break;
                }

                case ESpecialMoments.Boundary4:
                {
                    animatorValueSignal = cAnimatorSignalBoundary4;
                    break;
                }

                case ESpecialMoments.Boundary6:
                {
                    animatorValueSignal = cAnimatorSignalBoundary6;
                    break;
                }

                case ESpecialMoments.WideBall:
                {
                    animatorValueSignal = cAnimatorSignalWideBall;
                    break;
                }

                case ESpecialMoments.LegBeforeWicket:
                {
                    animatorValueSignal = cAnimatorSignalLbw;
                    break;
                }

                // None, Runs and any unlisted moment leave the value at 0, which plays the same
                // signal as a four, because the trigger still fires.
                case ESpecialMoments.None:
                {
                    break;
                }

                case ESpecialMoments.Runs:
                {
                    break;
                }
            }

            // The float is written on every call before the trigger fires, so the trigger never
            // runs with the previous call's code.
            PlayerAnimator.SetFloat(cAnimatorSignalValue, animatorValueSignal);
            PlayerAnimator.SetTrigger(cAnimatorSignal);
        }
    }
}
