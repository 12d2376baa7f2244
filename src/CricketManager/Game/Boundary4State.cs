/*
 * Plays the four-runs boundary moment: the ball is sent along a ground flight to its end point and
 * the state ends straight after launching it. In a replay the camera field of view is also
 * animated. The state reports a fixed 10.46 second length.
 */
using UnityEngine;

namespace CricketManager.Game
{
    public class Boundary4State : BoundaryState
    {
        private const float cDistanceToHitBall = 40f;
        private const float cStateDuration = 10.46f;

        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            // Stores the 40-unit hit distance in the inherited DistanceToHitBall after base setup
            // has run.
            DistanceToHitBall = cDistanceToHitBall;
        }

        protected override void MoveBall(Vector3 ballDirection, Vector3 ballEndPoint)
        {
            base.MoveBall(ballDirection, ballEndPoint);
            CricketBall.MoveBallToPosition(ballEndPoint, EBallThrowType.Medium, EBallMoveType.FlightToGround);
            // Only replays animate the field of view, starting from its current value.
            if (StateTransitionType == EStateTransitionType.Replay)
            {
                InningsData.InGameCamera.AnimateCameraFov(InningsData.InGameCamera.CameraFov, 10f, 0.5f);
            }
            // EndState runs right after the ball is launched, without waiting for the flight to
            // finish.
            EndState();
        }

        public override float GetStateDuration()
        {
            return cStateDuration;
        }
    }
}
