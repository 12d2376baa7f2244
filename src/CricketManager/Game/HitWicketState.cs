/*
 * Plays out a hit-wicket dismissal: the striker hits the delivery toward a point 40 units from the
 * field centre while the wicket is broken on a timer. MoveBall starts two things at once: the
 * ball-to-ground wait that leads to HitBall, and the HitWicket timer. In replays HitWicket itself
 * calls EndAction after the keeper's celebration. Otherwise, HitBall waits for the struck ball to
 * land, and FinishState ends the state through the special-moment animation.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public class HitWicketState : SpecialMomentRootState
    {
        //======================================================================================
        // Const fields
        //======================================================================================
        private const float cDistanceToHitBall = 40f;
        private const float cTimeToEndState = 1f;
        private const float cStateDuration = 3.79f;
        private const float cTimeToChangeCameraView = 0.25f;

        //======================================================================================
        // Unity callbacks
        //======================================================================================
        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            
            SetHitInitialParameters();
            
            // Replays and switch transitions stand the striker on the hit-wicket point with the
            // default rotation before the throw.
            if (StateTransitionType == EStateTransitionType.Replay || StateTransitionType == EStateTransitionType.SwitchTransition)
            {
                StrikerBatsman.CricketPlayer.transform.position = InningsData.BatsmanHitWicketPoint1.position;
                SetDefaultPlayerRotation(StrikerBatsman.CricketPlayer);
            }
            
            CommonRoot.ExecuteCoroutine(WaitForThrow(MoveBall));
            
            // Depth of field on the wicketkeeper, only in replays.
            InGameCamera.EnableDepthOfField(StateTransitionType == EStateTransitionType.Replay, 
                WicketKeeper.CricketPlayer.transform);
        }

        public override float GetStateDuration()
        {
            return cStateDuration;
        }

        //======================================================================================
        // Private methods
        //======================================================================================
        private void MoveBall()
        {
            // Endpoint of the delivery, taken from the batting result's direction.
            var endPoint = StrikerBatsman.CalculateHitPoint(DataController.ThrowBallResult.BattingResult.Direction, CricketBall);
            
            StrikerBatsman.CalculateHitPoint(EBatsmanDirectionType.ByeArea, CricketBall);
            
            CricketBall.MoveBallToPosition(endPoint, EBallThrowType.Bounce, EBallMoveType.Simple);
            CommonRoot.ExecuteCoroutine(CricketBall.WaitForBallState(EBallState.Ground, HitBall));

            Batsman.StopPlayer();
            
            CommonRoot.ExecuteCoroutine(HitWicket());
        }

        private IEnumerator HitWicket()
        {
            // The wicket breaks 1.2 s after the delivery is sent, whenever HitBall runs.
            yield return new WaitForSeconds(1.2f);
            
            EnableFieldersWaitForBall(false);
            WicketKeeper.DestroyWicket();
            WicketKeeper.EnableWaitPass(false);
            
            StrikerBatsman.SetPlayerEmotion(EPlayerEmotionType.NotOut, true);
            // Fielders react one at a time, 0.1 s apart, with the wait coming before each change.
            foreach (var player in InningsData.PlayersData.FieldPlayers)
            {
                yield return new WaitForSeconds(0.1f);
                player.SetPlayerEmotion(EPlayerEmotionType.Neutral, true);
            }
                
            
            // Live play stops here; its ending comes from FinishState.
            if (StateTransitionType != EStateTransitionType.Replay) yield break;
            
            WicketKeeper.SetPlayerEmotion(EPlayerEmotionType.Aggressive, true);
            
            yield return new WaitForSeconds(cTimeToEndState);
            
            EndAction();
        }
        
        private void HitBall()
        {
            // There is no ByeArea fallback here, so the result's direction must be present in
            // BatsmanDirections.
            var hitDirection = BatsmanDirections[DataController.ThrowBallResult.BattingResult.Direction];
            // For example, a normalized direction of (0,0,1) puts the ball at FieldCenter plus
            // (0,0,40) on the ground.
            var hitPoint = FieldCenter + hitDirection.normalized * cDistanceToHitBall;
            hitPoint.y = 0f;
            
            CricketBall.MoveBallToPosition(hitPoint, EBallThrowType.Throw, EBallMoveType.Drag);

            StartCoroutine(MoveBatsman());

            if (StateTransitionType != EStateTransitionType.Replay)
                StartCoroutine(CricketBall.WaitForBallState(EBallState.Ground, () => StartCoroutine(FinishState())));
        }

        private IEnumerator MoveBatsman()
        {
            yield return new WaitForSeconds(cTimeToChangeCameraView);
            
            if (StateTransitionType != EStateTransitionType.Replay)
                CameraHelper.PlaceCameraInHitPosition();
        }

        private IEnumerator FinishState()
        {
            // The keeper celebration coroutine runs to completion before the 1 s pause and the
            // animation.
            yield return StartCoroutine(ShowHappyWicketKeeper(StateTransitionType != EStateTransitionType.Replay));
            
            yield return new WaitForSeconds(cTimeToEndState);
            
            SpecialImagesController.AnimateSpecialMoment(GamePlayController.SpecialMoment, EndAction);
        }
    }            
}
