/*
 * Plays the six-runs boundary moment: compared with the four, it uses a 70-unit hit distance,
 * sends the ball on a flight into the fans, skips the replay camera zoom and lasts 6.4 seconds.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public class Boundary6State : BoundaryState
    {
        private const float cDistanceToHitBall = 70f;
        private const float cStateDuration = 6.4f;

        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            DistanceToHitBall = cDistanceToHitBall;
        }

        protected override void MoveBall(Vector3 ballDirection, Vector3 ballEndPoint)
        {
            base.MoveBall(ballDirection, ballEndPoint);
            // FlightToFans is the one difference in ball movement from the four-runs state, which
            // uses FlightToGround.
            CricketBall.MoveBallToPosition(ballEndPoint, EBallThrowType.Medium, EBallMoveType.FlightToFans);
            EndState();
        }

        public override float GetStateDuration()
        {
            return cStateDuration;
        }
    }
}
