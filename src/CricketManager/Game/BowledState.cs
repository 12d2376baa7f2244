/*
 * Plays out a bowled dismissal: after the throw the ball bounces straight at the first wicket,
 * breaks it, and is knocked away, then players and camera react before EndAction hands control on.
 * Initialize waits for the throw and calls HitWicket, which starts BrokeWicket. That coroutine
 * waits for the ball to arrive and then starts EndThrow, which takes one path for replays and
 * another for live play. GetStateDuration reports a fixed length rather than measuring the
 * sequence.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public class BowledState : SpecialMomentRootState
    {
        //======================================================================================
        // Const fields
        //======================================================================================
        private const float cBowlerCameraFov = 4f;
        /// <summary>
        /// Delay before each fielder's emotion change, so ten fielders take 2.5 s to all switch.
        /// </summary>
        private const float cTimeToEnableEmotion = 0.25f;
        /// <summary>
        /// Height on the stumps that the ball aims at.
        /// </summary>
        private const float cWicketOffsetY = 0.5f;
        private const float cStateDuration = 3.40103f;
        private const float cTimeToFinishState = 2f;
        /// <summary>
        /// Pause before the cut to the bowler outside replays.
        /// </summary>
        private const float cTimeToShowBowler = 1f;
        
        //======================================================================================
        // Unity callbacks
        //======================================================================================
        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            
            SetHitInitialParameters();

            // In replays the camera and depth of field follow the ball from the start.
            if (StateTransitionType == EStateTransitionType.Replay)
            {
                InGameCamera.LookAtObject(ECameraLookType.LookAtBall, CricketBall.BallTransform, Vector3.zero);
                InGameCamera.EnableDepthOfField(true, CricketBall.BallTransform);
            }
            
            CommonRoot.ExecuteCoroutine(WaitForThrow(HitWicket));
        }

        public override float GetStateDuration()
        {
            return cStateDuration;
        }
        
        //======================================================================================
        // Private methods
        //======================================================================================
        private void HitWicket()
        {
            var wicketTransform = WicketKeeper.Wicket[0].transform;
            var wicketPosition = wicketTransform.position;
            // The target is the first wicket object with its height replaced by 0.5 units.
            wicketPosition.y = cWicketOffsetY;

            StrikerBatsman.CalculateHitPoint(EBatsmanDirectionType.ByeArea, CricketBall);

            CricketBall.MoveBallToPosition(wicketPosition, EBallThrowType.Bounce, EBallMoveType.Simple);

            // BrokeWicket starts now but idles until the ball finishes its move.
            CommonRoot.ExecuteCoroutine(BrokeWicket());

            Batsman.StopPlayer();
        }
        
        private IEnumerator BrokeWicket()
        {
            // Polls each frame until the ball reaches the wicket position.
            while (CricketBall.MoveProgress < 1f)
                yield return 0;

            EnableFieldersWaitForBall(false);
            WicketKeeper.EnableWaitPass(false);
            WicketKeeper.DestroyWicket();
            CameraHelper.SetCameraForStumpedState(StateTransitionType == EStateTransitionType.Replay, 
                CricketBall.BallTransform);
            CommonRoot.ExecuteCoroutine(EndThrow());
            
            var ballDirection = FieldCenter - WicketKeeper.Wicket[0].transform.position;
            // The knock direction points from the wicket toward FieldCenter, with a unit upward
            // part added before scaling by 2. For example, a flat direction of (1,0,0) becomes
            // (2,2,0), which lifts the ball at 45 degrees.
            var forceDirection = ballDirection.normalized + Vector3.up;
            CricketBall.AddForce(forceDirection * 2f);
        }
        
        private IEnumerator EndThrow()
        {
            WicketKeeper.SetPlayerEmotion(EPlayerEmotionType.Aggressive, true);
            StrikerBatsman.SetPlayerEmotion(EPlayerEmotionType.NotOut, true);
            CommonRoot.ExecuteCoroutine(EnableFieldersEmotion(true));

            Bowler.MoveToPosition(WicketKeeper.CricketPlayer.transform.position, Player.EPlayerMoveType.Walk);

            // Live play cuts to the bowler and plays the special-moment animation, with EndAction
            // as its callback; replays wait 2 s, clear the fielders' emotions and end.
            if (StateTransitionType != EStateTransitionType.Replay)
            {
                yield return new WaitForSeconds(cTimeToShowBowler);
                
                var stadiumPoint = CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.Bowler);
                InGameCamera.SetCameraPosition(stadiumPoint.position, Bowler.CricketPlayer.transform.position);
                InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, Bowler.CricketPlayer.transform);
                InGameCamera.SetCameraFov(cBowlerCameraFov);
                InGameCamera.EnableDepthOfField(true, Bowler.CricketPlayer.transform);

                CommonRoot.ExecuteCoroutine(EnableFieldersEmotion(false));

                SpecialImagesController.AnimateSpecialMoment(GamePlayController.SpecialMoment, EndAction);
                yield break;
            }
            
            yield return new WaitForSeconds(cTimeToFinishState);
            CommonRoot.ExecuteCoroutine(EnableFieldersEmotion(false));
            EndAction();
        }

        private IEnumerator EnableFieldersEmotion(bool enable)
        {
            foreach (var fieldPlayer in InningsData.PlayersData.FieldPlayers)
            {
                // The wait comes before each change, so even the first fielder changes after 0.25
                // s.
                yield return new WaitForSeconds(cTimeToEnableEmotion);
                
                fieldPlayer.SetPlayerEmotion(EPlayerEmotionType.Neutral, enable);
            }
        }
    }
}
