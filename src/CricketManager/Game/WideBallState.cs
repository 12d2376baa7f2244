/*
 * Plays a wide. The ball lands beside the striker, the striker reacts when it hits the ground, and
 * the state ends once the ball stops. Outside replays the camera turns to the striker and the end
 * runs through the special-moment animation. In replays the camera follows the ball with depth of
 * field, and the state ends after a short pause.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public class WideBallState : SpecialMomentRootState
    {
        private const float cStrikerOffset = 1.5f;
        private const float cTimeToEndState = 0.75f;
        private const float cStateDuration = 6.40f;
        private const float cCameraLerpSpeed = 1.0f;
        private const float cBallDofOffset = 2f;
        
        #region Overrides

        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            SetHitInitialParameters();
            // Replays track the ball with depth of field offset by 2; live play turns the camera
            // toward the striker at rotation speed 1.
            if (StateTransitionType == EStateTransitionType.Replay)
            {
                InGameCamera.LookAtObject(ECameraLookType.LookAtBall, CricketBall.BallTransform);
                InGameCamera.EnableDepthOfField(true, CricketBall.BallTransform, cBallDofOffset);
            }
            else InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, StrikerBatsman.CricketPlayer.transform, cameraRotationSpeed: cCameraLerpSpeed);
            CommonRoot.ExecuteCoroutine(WaitForThrow(ThrowWideBall));
        }
        
        public override float GetStateDuration()
        {
            return cStateDuration;
        }
        
        #endregion

        #region Methods

        private void ThrowWideBall()
        {
            Batsman.StopPlayer();
            Bowler.StopPlayer();
            // The target lies 1.5 back toward the bowler and 1.5 to the left as seen from the
            // bowler, on the ground. With the bowler at the origin and the striker at (0, 0, 20),
            // left is (−1, 0, 0) and the target is (−1.5, 0, 18.5).
            Vector3 batsmanDirection = StrikerBatsman.CricketPlayer.transform.position - Bowler.CricketPlayer.transform.position;
            Vector3 left = Vector3.Cross(batsmanDirection, Vector3.up);
            Vector3 throwPosition = StrikerBatsman.CricketPlayer.transform.position - (batsmanDirection.normalized * cStrikerOffset);
            throwPosition += left.normalized * cStrikerOffset;
            throwPosition.y = 0;
            CricketBall.MoveBallToPosition(throwPosition, EBallThrowType.Middle, EBallMoveType.Parabola);
            // Two independent waiters: landing triggers the reactions, and stopping ends the
            // state.
            CommonRoot.ExecuteCoroutine(CricketBall.WaitForBallState(EBallState.OnGround, OnBallFall));
            CommonRoot.ExecuteCoroutine(CricketBall.WaitForBallState(EBallState.OnStop, FinishState));
        }

        private void OnBallFall()
        {
            WicketKeeper.EnableWaitPass(false);
            StrikerBatsman.SetPlayerEmotion(EPlayerEmotionType.Win, true);
        }

        private void FinishState()
        {
            EnableFieldersWaitForBall(false);
            // Outside replays the animation receives EndAction and finishes the state; replays
            // pause 0.75 seconds, stop the striker and then end.
            if (StateTransitionType != EStateTransitionType.Replay)
            {
                SpecialImagesController.AnimateSpecialMoment(GamePlayController.SpecialMoment, EndAction);
                return;
            }
            CommonRoot.ExecuteCoroutine(EndState());
        }
        
        #endregion
        
        
        #region Coroutines

        private IEnumerator EndState()
        {
            yield return new WaitForSeconds(cTimeToEndState);
            StrikerBatsman.StopPlayer();
            EndAction.Invoke();
        }

        #endregion
    }
}
