/*
 * Plays out an LBW: the delivery is sent to a point on the striker's body, the striker reacts when
 * it arrives, the ball is nudged toward the field centre, and the keeper celebrates before
 * EndAction. StartState launches two coroutines side by side. HitLeg times the reaction and camera
 * to the ball's arrival and ends the state. CheckBallMovement only deflects the ball once its move
 * completes.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public class LbwState : SpecialMomentRootState
    {
        //======================================================================================
        // Const fields
        //======================================================================================
        private const float cTimeToEndThrow = 2f;
        private const float cStateDuration = 3.29f;
        /// <summary>
        /// Used both as the look-at parameter and as the depth-of-field offset.
        /// </summary>
        private const float cBallDofOffset = 2f;
        
        //======================================================================================
        // Unity callbacks
        //======================================================================================
        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            
            SetHitInitialParameters();
            
            // Replays and switch transitions stand the striker on the LBW point before the throw.
            if (StateTransitionType == EStateTransitionType.Replay || StateTransitionType == EStateTransitionType.SwitchTransition)
            {
                StrikerBatsman.CricketPlayer.transform.position = InningsData.BatsmanLbwPoint.position;
                SetDefaultPlayerRotation(StrikerBatsman.CricketPlayer);
            }
            
            CommonRoot.ExecuteCoroutine(WaitForThrow(StartState));

            
            InGameCamera.EnableDepthOfField(StateTransitionType == EStateTransitionType.Replay, 
                WicketKeeper.CricketPlayer.transform, cBallDofOffset);
        }

        public override float GetStateDuration()
        {
            return cStateDuration;
        }
        
        //======================================================================================
        // Private methods
        //======================================================================================
        private void StartState()
        {
            StrikerBatsman.CalculateHitPoint(EBatsmanDirectionType.Glance, CricketBall);
            // The target body point is picked by the throw data's striker body point type.
            CricketBall.MoveBallToPosition(StrikerBatsman.BodyPoints[GamePlayController.ThrowData.StrikerBodyPointType], 
                EBallThrowType.Bounce, EBallMoveType.Simple);

            Batsman.StopPlayer();

            CommonRoot.ExecuteCoroutine(HitLeg());
            CommonRoot.ExecuteCoroutine(CheckBallMovement());
        }

        private IEnumerator HitLeg()
        {
            // Waits the ball's move time minus the animation keyframe time. For example, a 1.2 s
            // move with a 0.4 s keyframe gives a 0.8 s wait.
            var hitTime = StrikerBatsman.GetAnimationKeyframeTime();
            var timeToWait = CricketBall.MoveTime - hitTime;

            InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, StrikerBatsman.CricketPlayer.transform, Vector3.zero, cBallDofOffset);

            yield return new WaitForSeconds(timeToWait);

            EnableFieldersWaitForBall(false);
            StrikerBatsman.SetPlayerEmotion(EPlayerEmotionType.NotOut, true);

            // Replays zoom between ball and striker for the 2 s before StopZooming.
            if (StateTransitionType == EStateTransitionType.Replay)
                InGameCamera.ZoomBetweenTwoObjects(CricketBall.BallTransform, StrikerBatsman.CricketPlayer.transform);

            WicketKeeper.EnableWaitPass(false);
            
            yield return new WaitForSeconds(cTimeToEndThrow);

            InGameCamera.StopZooming();
            
            // The keeper celebration runs to completion before depth of field is turned off.
            yield return StartCoroutine(ShowHappyWicketKeeper(StateTransitionType != EStateTransitionType.Replay));
            
            InGameCamera.EnableDepthOfField(false);

            if (StateTransitionType != EStateTransitionType.Replay)
                SpecialImagesController.AnimateSpecialMoment(GamePlayController.SpecialMoment, EndAction);
            else
                EndAction();
        }

        private IEnumerator CheckBallMovement()
        {
            while (CricketBall.MoveProgress < 1f)
                yield return 0;
            
            // A push of unit strength from the striker toward FieldCenter, applied once the ball
            // has reached the body.
            var direction = FieldCenter - StrikerBatsman.CricketPlayer.transform.position;
            CricketBall.AddForce(direction.normalized);
        }
    }          
}
