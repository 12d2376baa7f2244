/*
 * Plays out a no-ball: the ball is thrown along the bowler-to-striker line and stops short of the
 * striker, who reacts before the state ends. Initialize chooses camera behaviour by transition
 * type, then waits for the throw before ThrowNoBall sends the ball and starts EndState. Replays
 * end quickly through EndAction. Live play waits for the ball and ends after the special-moment
 * animation.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public class NoBallState : SpecialMomentRootState
    {
        //======================================================================================
        // Const fields
        //======================================================================================
        private const float cCameraRotationSpeed = 1f;
        /// <summary>
        /// Faster camera rotation, used only in replays, where the camera follows the bowler.
        /// </summary>
        private const float cCameraReplayRotationSpeed = 6f;
        private const float cTimeToEndState = 2f;
        private const float cTimeToEndReplay = 1f;
        /// <summary>
        /// How far short of the striker the ball ends.
        /// </summary>
        private const float cBallOffset = 3f;
        private const float cStateDuration = 1.83f;
        private const float cPlayerDofOffset = 5f;
        
        //======================================================================================
        // Unity callbacks
        //======================================================================================
        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            
            SetHitInitialParameters();

            // Replays use 6 and live play uses 1; the value is passed to LookAtObject in either
            // branch.
            var rotationSpeed = StateTransitionType == EStateTransitionType.Replay ? 
                cCameraReplayRotationSpeed : cCameraRotationSpeed;
            
            if (StateTransitionType == EStateTransitionType.Replay)
            {
                InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, Bowler.CricketPlayer.transform, Vector3.zero, rotationSpeed);
                InGameCamera.EnableDepthOfField(true, Bowler.CricketPlayer.transform, cPlayerDofOffset);
            }
            else
            {
                InGameCamera.LookAtObject(ECameraLookType.LookAtTransform, CricketBall.BallTransform, Vector3.zero, rotationSpeed);
            }
            
            CommonRoot.ExecuteCoroutine(WaitForThrow(ThrowNoBall));
        }

        public override float GetStateDuration()
        {
            return cStateDuration;
        }

        //======================================================================================
        // Private methods
        //======================================================================================
        private void ThrowNoBall()
        {
            Batsman.StopPlayer();
            Bowler.StopPlayer();
            
            var throwDirection = StrikerBatsman.CricketPlayer.transform.position - Bowler.CricketPlayer.transform.position;
            // The ball stops 3 units before the striker on the bowler-striker line. For example, a
            // bowler at (0,0,0) and a striker at (0,0,20) give (0,0,17).
            var endPoint = StrikerBatsman.CricketPlayer.transform.position - throwDirection.normalized * cBallOffset;
            
            EnableFieldersWaitForBall(false);
            
            CricketBall.MoveBallToPosition(endPoint, EBallThrowType.Throw, EBallMoveType.Drag);

            CommonRoot.ExecuteCoroutine(EndState());
        }
        
        private IEnumerator EndState()
        {
            // Replays react at once without waiting for the ball and end after 1 s.
            if (StateTransitionType == EStateTransitionType.Replay)
            {
                StrikerBatsman.SetPlayerEmotion(EPlayerEmotionType.Neutral, true);
            
                yield return new WaitForSeconds(cTimeToEndReplay);
                
                StrikerBatsman.StopPlayer();
                
                EndAction();
            }
            else
            {
                // Live play waits for the throw to complete, then allows 2 s of reaction, then
                // plays the animation whose callback is EndAction.
                while (CricketBall.MoveProgress < 1f)
                    yield return 0f;

                StrikerBatsman.SetPlayerEmotion(EPlayerEmotionType.Neutral, true);
            
                yield return new WaitForSeconds(cTimeToEndState);

                StrikerBatsman.StopPlayer();
                
                SpecialImagesController.AnimateSpecialMoment(GamePlayController.SpecialMoment, EndAction);
            }
        }
    }                
}
