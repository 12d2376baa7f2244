/*
 * Plays a run-out sequence after the ball is hit. The ball rolls to a point just short of the
 * catcher while the batsmen start running; the catcher picks it up and throws to the wicket
 * keeper. When the moment is Runs the sequence ends after the catch; otherwise the keeper turns to
 * the stumps and breaks the wicket, the fielders run to him and celebrate, and EndState fires
 * EndAction, through the special-moment image animation unless this is a replay.
 * _playersToCatchBall is filled in OnHitBall and used by the later callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
    public class RunOutState : RunsBaseState
    {
        private List<FieldPlayer> _playersToCatchBall;
        private const float cTimeToEndState = 1f;

        protected override void OnHitBall()
        {
            base.OnHitBall();
            _playersToCatchBall = GamePlayController.PlayersToCatchBall;
            
            // The ball aims at a ground point just short of the catcher, found by moving back
            // toward the ball from the catcher by 5 units for every second of flight. Example: a
            // distance of 20 with a BallSpeed of 15 gives a speed of 20, a move time of 1 second
            // and a stop point 5 units short of the catcher.
            var pickupDirection = CatcherPlayer.CricketPlayer.transform.position - CricketBall.BallTransform.position; 
            // Zeroing y keeps the offset horizontal so only ground position is used.
            pickupDirection.y = 0;
            var distance = Vector3.Distance(CatcherPlayer.CricketPlayer.transform.position, CricketBall.BallTransform.position);
            
            var ballSpeed = CricketBall.BallSpeed + 5f;
            var moveTime = distance / ballSpeed;
            var moveDistance = 5f * moveTime;
            var afterHandDistance = CatcherPlayer.CricketPlayer.transform.position - pickupDirection.normalized * moveDistance; 
            afterHandDistance.y = 0;
            CricketBall.MoveBallToPosition(afterHandDistance, EBallThrowType.Medium, EBallMoveType.Normal);

            TrackBallPosition();
            CommonRoot.ExecuteCoroutine(StartMoveBatsman(afterHandDistance));
        }

        protected override void OnCameraViewChanged()
        {
            CommonRoot.ExecuteCoroutine(SetCameraForRunoutState());
        }

        /// <summary>
        /// Waits the inherited batsman delay, then starts both batsmen running between their run
        /// points together.
        /// </summary>
        private IEnumerator StartMoveBatsman(Vector3 ballEndPoint)
        {
            yield return new WaitForSeconds(cTimeToMoveBatsman);
            StrikerBatsman.ResetPlayer();
            Batsman.ResetPlayer();
            
            // Both counts are replaced below by a value worked out from distances.
            float strikerRunsCount = DataController.ThrowBallResult.BattingResult.Runs;
            float batsmanRunsCount = DataController.ThrowBallResult.BattingResult.Runs;
            var distanceBetweenRunPoints =
                Vector3.Distance(InningsData.StrikerRunPoints[0].position, InningsData.StrikerRunPoints[1].position);
            var ballMoveDistance = Vector3.Distance(StrikerBatsman.CricketPlayer.transform.position, ballEndPoint);
            // The count comes from ball timing and run length. Example: run points 20 apart give
            // 20 / 5 = 4; the striker 30 from the ball end point at BallSpeed 15 gives 30 * 2 / 15
            // + 4 = 8 seconds; 8 / 4 = 2 is passed to both batsmen.
            var ballMoveTime = ballMoveDistance * 2 / CricketBall.BallSpeed;
            ballMoveTime += 4f;
            strikerRunsCount = distanceBetweenRunPoints / 5f;
            strikerRunsCount = ballMoveTime / strikerRunsCount;
            batsmanRunsCount = strikerRunsCount;
            // Each batsman is given the other as partner, so both StartRun calls are made with the
            // same count.
            StrikerBatsman.StartRun(InningsData.StrikerRunPoints[0].position, InningsData.StrikerRunPoints[1].position,
                strikerRunsCount, Batsman);
            Batsman.StartRun(InningsData.NonStrikerRunPoints[0].position, InningsData.NonStrikerRunPoints[1].position,
                batsmanRunsCount, StrikerBatsman);
        }

        private IEnumerator SetCameraForRunoutState()
        {
            // Waits each frame until the ball's move progress is at least 0.8 and not exactly 1,
            // then turns the camera to the catcher.
            while (CricketBall.MoveProgress < 0.8f || CricketBall.MoveProgress == 1f)
            {
                yield return 0;
            }
            InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, CatcherPlayer.CricketPlayer.transform, Vector3.zero, 1f);
        }

        /// <summary>
        /// Hands ball pickup to the catcher with OnCatcherPickupBall as callback, stops the keeper
        /// waiting, turns him to the ball's destination and sends every listed fielder running
        /// after the ball.
        /// </summary>
        private void TrackBallPosition()
        {
            EnableFieldersWaitForBall(false);
            CatcherPlayer.CatchBall(CricketBall, FieldPlayer.EPlayerBallPickupType.AfterHand, GamePlayController.FielderCatchType,
                OnCatcherPickupBall);
            
            WicketKeeper.SetWaitForBall(false);
            WicketKeeper.RotateToPoint(CricketBall.Destination);

            foreach (var fieldPlayer in _playersToCatchBall)
            {
                fieldPlayer.MoveToPosition(CricketBall.BallTransform, Player.EPlayerMoveType.Run);
            }
        }

        /// <summary>
        /// Once the catcher has the ball, the chasing fielders stop, the keeper is set to catch
        /// standing still, and the catcher throws with ThrowToWicketKeeper as the throw callback.
        /// </summary>
        private void OnCatcherPickupBall()
        {
            foreach (var fieldPlayer in _playersToCatchBall)
            {
                fieldPlayer.StopPlayer();
            }
            WicketKeeper.CalculateThrowPoint(GamePlayController.WicketKeeperCatchType, CricketBall.BallTransform, CricketBall.BallSpeed);
            // The keeper's catch callback is what starts the stump-breaking step.
            WicketKeeper.CatchBall(CricketBall, FieldPlayer.EPlayerBallPickupType.Stay, GamePlayController.WicketKeeperCatchType, () =>
            {
                Debug.Log("CatchBall");
                CommonRoot.ExecuteCoroutine(WicketKeeperSmashWicket());
            });
            CatcherPlayer.StopPlayer();
            CatcherPlayer.ThrowBall(FieldPlayer.EPlayerThrowType.Simple,ThrowToWicketKeeper);
        }

        private void ThrowToWicketKeeper()
        {
            Debug.Log("ThrowToWicketKeeper");
            // The throw target is recomputed at release, from the ball's position and speed at
            // that moment.
            var throwPosition = WicketKeeper.CalculateThrowPoint(GamePlayController.WicketKeeperCatchType, CricketBall.BallTransform, CricketBall.BallSpeed);
            CricketBall.MoveBallToPosition(throwPosition, EBallThrowType.Medium, EBallMoveType.Normal);
            InGameCamera.LookAtObject(ECameraLookType.LookAtTransform, CricketBall.BallTransform);
            InGameCamera.ZoomBetweenTwoObjects(CricketBall.BallTransform, WicketKeeper.CricketPlayer.transform);
        }

        /// <summary>
        /// Points the camera at the keeper, ends the zoom and stops him before breaking the wicket
        /// or ending early for Runs.
        /// </summary>
        private IEnumerator WicketKeeperSmashWicket()
        {
            InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, WicketKeeper.CricketPlayer.transform);
            InGameCamera.StopZooming();
            
            WicketKeeper.StopPlayer();
            // When the moment is Runs the sequence ends after the catch, without breaking the
            // stumps.
            if (GamePlayController.SpecialMoment == ESpecialMoments.Runs)
            {
                CommonRoot.ExecuteCoroutine(EndState(true, 0.5f));
                yield break;
            }
            // OnWicketHit is the callback that starts the ending for a wicket.
            WicketKeeper.HitWicket(OnWicketHit);
            var directionToWicket = WicketKeeper.Wicket[0].transform.position - WicketKeeper.CricketPlayer.transform.position;
            var startRotation = WicketKeeper.CricketPlayer.transform.rotation;
            var toRotation = Quaternion.LookRotation(directionToWicket);
            var starTime = Time.time;
            // Starting at 1 lets the loop run its first pass; each pass then rotates the keeper
            // toward the stumps, completing in half a second since the delta grows twice as fast
            // as time.
            var lerpDelta = 1f;

            while (lerpDelta <= 1f)
            {
                lerpDelta = (Time.time - starTime) * 2;
                WicketKeeper.CricketPlayer.transform.rotation = Quaternion.Lerp(startRotation, toRotation, lerpDelta);
                yield return 0;
            }
        }

        private void OnWicketHit()
        {
            // battingWin false makes the catcher celebrate rather than idle.
            CommonRoot.ExecuteCoroutine(EndState(false, cTimeToEndState));
            foreach (var player in _playersToCatchBall)
            {
                player.MoveToPosition(WicketKeeper.CricketPlayer.transform.position, Player.EPlayerMoveType.Run);
                // Each fielder celebrates only once it has reached the keeper.
                player.WaitForMove(() => player.SetPlayerEmotion(EPlayerEmotionType.Happy, true));
            }
        }

        private IEnumerator EndState(bool battingWin, float timeToEndState)
        {
            // The wicket is destroyed at the start of every ending, for Runs as well.
            WicketKeeper.DestroyWicket();
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(
                ShowHappyWicketKeeper(!(StateTransitionType == EStateTransitionType.Replay)));
            yield return new WaitForSeconds(1f);
            // Time scale is reset to normal here, before the closing emotion and wait.
            Time.timeScale = 1f;
            CatcherPlayer.SetPlayerEmotion(battingWin ? EPlayerEmotionType.Idle : EPlayerEmotionType.Happy, true);
            yield return new WaitForSeconds(timeToEndState);
            // Replays skip the special-moment image animation and call EndAction directly.
            if(StateTransitionType != EStateTransitionType.Replay)
            {
                SpecialImagesController.AnimateSpecialMoment(GamePlayController.SpecialMoment, EndAction);
            }
            else
            {
                EndAction();
            }
        }
    }
}
