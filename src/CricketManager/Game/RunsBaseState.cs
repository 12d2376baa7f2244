/*
 * Provides the shared opening for run-scoring plays: after the throw the ball bounces to the
 * striker's hit point, and once it is grounded the camera is set toward the catcher before
 * subclass code continues. Derived states must implement OnCameraViewChanged and may override
 * OnHitBall. An override that skips the base call also skips the camera change, and with it
 * OnCameraViewChanged. CatcherPlayer is copied from GamePlayController at the end of Initialize
 * for subclasses to use.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public abstract class RunsBaseState : SpecialMomentRootState
    {
        //======================================================================================
        // Const fields
        //======================================================================================
        protected const float cPlayerSpeed = 5f;
        protected const float cCameraRotationSpeed = 1f;
        /// <summary>
        /// Delay after the ball is grounded before the camera changes.
        /// </summary>
        protected const float cTimeToMoveBatsman = 0.25f;
        private const float cStateDuration = 9.71f;
        private const float cBallDofOffset = 10f;

        //======================================================================================
        // Protected properties
        //======================================================================================
        protected FieldPlayer CatcherPlayer { get; set; }
        
        
        //======================================================================================
        // Unity callbacks
        //======================================================================================
        public override void Initialize(params object[] args)
        {
            base.Initialize(args);

            SetHitInitialParameters();
            CommonRoot.ExecuteCoroutine(WaitForThrow(MoveBall));

            if (StateTransitionType == EStateTransitionType.Replay)
            {
                // In replays, cBallDofOffset serves both as the look-at parameter and as the
                // depth-of-field offset.
                InGameCamera.LookAtObject(ECameraLookType.LookAtBall, CricketBall.BallTransform, Vector3.zero, cBallDofOffset);
                InGameCamera.EnableDepthOfField(true, CricketBall.BallTransform, cBallDofOffset);
            }

            CatcherPlayer = GamePlayController.CatcherPlayer;
        }

        public override float GetStateDuration()
        {
            return cStateDuration;
        }
        
        //======================================================================================
        // Protected methods
        //======================================================================================
        protected virtual void OnHitBall()
        {
            CommonRoot.ExecuteCoroutine(ChangeCameraView());
        }

        protected abstract void OnCameraViewChanged();
        
        //======================================================================================
        // Private methods
        //======================================================================================
        private void MoveBall()
        {
            var endPoint = StrikerBatsman.CalculateHitPoint(DataController.ThrowBallResult.BattingResult.Direction, CricketBall);
            CricketBall.MoveBallToPosition(endPoint, EBallThrowType.Bounce, EBallMoveType.Simple);
            // The Ground callback is the virtual OnHitBall, so subclass overrides take effect
            // here.
            CommonRoot.ExecuteCoroutine(CricketBall.WaitForBallState(EBallState.Ground, OnHitBall));
        }

        private IEnumerator ChangeCameraView()
        {
            yield return new WaitForSeconds(cTimeToMoveBatsman);
            
            // Camera framing reuses the caught-state setup with the ball's move time and the
            // catcher's transform, read from GamePlayController rather than from CatcherPlayer.
            CameraHelper.SetCameraForCaughtState(StateTransitionType == EStateTransitionType.Replay, CricketBall.MoveTime, 
                GamePlayController.CatcherPlayer.CricketPlayer.transform);
            
            // The subclass hook runs only after the camera setup.
            OnCameraViewChanged();
        }
    }                
}
