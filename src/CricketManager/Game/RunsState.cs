/*
 * Plays out scored runs after the batsman hits the ball. Both batsmen run the scored number of
 * runs while the ball goes to a fielder, who returns it to the wicket keeper directly or through a
 * relay fielder; the keeper breaking the wicket ends the state. Control passes from step to step
 * through ball, catch, throw and move callbacks rather than within one method. CatcherPlayer
 * always holds whoever currently has the ball, and _zoneTime carries the timing budget between the
 * multi-run steps. Long hits get a timed sequence of camera cuts.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public class RunsState : RunsBaseState
    {
        /// <summary>
        /// Narrow field of view applied each time SwitchCameraPivot cuts to the overhead Top3
        /// point.
        /// </summary>
        private const float cHitUpPositionCameraFov = 6f;
        
        /// <summary>
        /// Timing budget derived from the runs scored. Only the multi-run path sets it, and only
        /// the relay steps reached from that path read it.
        /// </summary>
        private float _zoneTime;

        #region Overrides

        /// <summary>
        /// Starts fielding and running together: SimulateRunState sends the ball toward a fielder
        /// while StartMoveBatsman runs as a coroutine, so neither waits for the other.
        /// </summary>
        protected override void OnHitBall()
        {
            base.OnHitBall();
            
            SimulateRunState();
            CommonRoot.ExecuteCoroutine(StartMoveBatsman());
        }
        
        protected override void OnCameraViewChanged()
        {
            SetCameraForRunsState();
        }

        #endregion

        #region Private Methods

        private void SetCameraForRunsState()
        {
            // Hits landing more than 30 units from the field centre get the three-cut sequence.
            // Shorter ones keep a single view that looks at the centre and zooms between the ball
            // and the centre.
            var ballDestinationDistance = Vector3.Distance(FieldCenter, CricketBall.Destination);
            if (ballDestinationDistance > 30)
            {
                CommonRoot.ExecuteCoroutine(SwitchCameraPivot());
                return;
            }
            InGameCamera.LookAtPosition(FieldCenter, default, 10);
            InGameCamera.ZoomBetweenTwoObjects(CricketBall.BallTransform, FieldCenter);
        }
        
        private IEnumerator SwitchCameraPivot()
        {
            // Splits the flight into equal steps. With MoveTime 2.2, each wait is 1 second, so the
            // cuts land at 1, 2 and 3 seconds; the three waits total 1.5 × (MoveTime − 0.2).
            float waitTime = (CricketBall.MoveTime - 0.2f) * 0.5f;
            yield return new WaitForSeconds(waitTime);
            InGameCamera.SetCameraPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.Top3).position, FieldCenter);
            InGameCamera.StopZooming();
            InGameCamera.SetCameraFov(cHitUpPositionCameraFov);
            
            yield return new WaitForSeconds(waitTime);
            // Middle cut: a view from behind that tracks the fielder taking the ball, restarting
            // the zoom that the overhead shot stopped.
            InGameCamera.SetCameraPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.Behind2).position, CatcherPlayer.CricketPlayer.transform.position);
            InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, CatcherPlayer.CricketPlayer.transform, cameraRotationSpeed: 1f);
            InGameCamera.ZoomBetweenTwoObjects(CricketBall.BallTransform, FieldCenter);

            yield return new WaitForSeconds(waitTime);
            InGameCamera.SetCameraPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.Top3).position, FieldCenter);
            InGameCamera.StopZooming();
            InGameCamera.SetCameraFov(cHitUpPositionCameraFov);
        }

        private void SimulateRunState()
        {
            int strikerRunsCount = DataController.ThrowBallResult.BattingResult.Runs;
            // With one run or none, the fielder already in CatcherPlayer collects the ball through
            // a short coroutine. With two or more, the fielder nearest the computed landing point
            // is chosen and a relay may follow; the int count converts to the float overload.
            if (strikerRunsCount <= 1)
            {
                CommonRoot.ExecuteCoroutine(MoveBallToFieldPlayer());
                return;
            }
            MoveBallToFieldPlayer(strikerRunsCount);
        }

        private IEnumerator MoveBallToFieldPlayer()
        {
            // Stops the ball 2 units short of the catcher, on the side the ball comes from, with
            // height ignored. If the ball is directly above the catcher, the flattened direction
            // is zero and the target becomes the catcher's own position.
            Vector3 ballDirection = CricketBall.BallTransform.position - CatcherPlayer.CricketPlayer.transform.position;
            ballDirection.y = 0;
            Vector3 ballPos = CatcherPlayer.CricketPlayer.transform.position + (ballDirection.normalized * 2);
            ballPos.y = 0;
            CricketBall.MoveBallToPosition(ballPos, EBallThrowType.Middle, EBallMoveType.Lineal);
            // Polls once per frame until the ball arrives, so the pickup starts only after it has
            // stopped moving.
            while (CricketBall.MoveProgress < 1)
                yield return 0;
            CatcherPlayer.StopPlayer();
            CatcherPlayer.CatchBall(CricketBall, FieldPlayer.EPlayerBallPickupType.Move, GamePlayController.FielderCatchType, OnBallDelivered);
        }

        private void OnBallDelivered()
        {
            // Arms the keeper's catch before the throw, so the keeper is already waiting with
            // WicketKeeperSmashWicket as its callback when OnCatcherPickupBall releases the ball.
            WicketKeeper.CalculateThrowPoint(GamePlayController.WicketKeeperCatchType, CricketBall.BallTransform, CricketBall.BallSpeed);
            WicketKeeper.CatchBall(CricketBall, FieldPlayer.EPlayerBallPickupType.Idle, GamePlayController.WicketKeeperCatchType, WicketKeeperSmashWicket);
            OnCatcherPickupBall();
        }

        private void MoveBallToFieldPlayer(float strikerRunsCount)
        {
            // Worked example: run points 20 apart and 3 runs give movement 12 and _zoneTime 4. At
            // ball speed 10 the ball travels 40; at speed 20 it would be 80 and is capped.
            var runDistance = Vector3.Distance(InningsData.StrikerRunPoints[0].position, InningsData.StrikerRunPoints[1].position);
            var movementDistance = (runDistance * strikerRunsCount) / 5;
            _zoneTime = movementDistance / 3;
            var distanceTravel = _zoneTime * CricketBall.BallSpeed;
            // The lower bound is the value itself, so this only caps the travel at 60.
            distanceTravel = Mathf.Clamp(distanceTravel, distanceTravel, 60);

            // The ball starts at the striker and travels along the direction chosen in the batting
            // result, then is dropped to ground level.
            var ballEndPosition = StrikerBatsman.CricketPlayer.transform.position +
                                  (BatsmanDirections[DataController.ThrowBallResult.BattingResult.Direction] * distanceTravel);
            ballEndPosition.y = 0;
            
            //find closest FieldPlayer
            EnableFieldersWaitForBall(false);
            // Starts from the first fielder, so the list must not be empty. Strict less-than keeps
            // the earlier fielder on ties, and the winner replaces CatcherPlayer for every later
            // step.
            var closestDistance = Vector3.Distance(InningsData.PlayersData.FieldPlayers[0].CricketPlayer.transform.position, ballEndPosition);
            CatcherPlayer = InningsData.PlayersData.FieldPlayers[0];
            foreach (var fieldPlayer in InningsData.PlayersData.FieldPlayers)
            {
                var distance = Vector3.Distance(fieldPlayer.CricketPlayer.transform.position, ballEndPosition);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    CatcherPlayer = fieldPlayer;
                }
            }
            CricketBall.MoveBallToPosition(ballEndPosition, EBallThrowType.Middle, EBallMoveType.Lineal);
            CatcherPlayer.StopPlayer();
            
            CatcherPlayer.CatchBall(CricketBall, FieldPlayer.EPlayerBallPickupType.Move, GamePlayController.FielderCatchType, FieldPlayerPickupBall);
        }
        
        private void FieldPlayerPickupBall()
        {
            // Arms the keeper first, so both the direct and the relay branch end in the same catch
            // and wicket break.
            WicketKeeper.CalculateThrowPoint(GamePlayController.WicketKeeperCatchType, CricketBall.BallTransform, CricketBall.BallSpeed);
            WicketKeeper.CatchBall(CricketBall, FieldPlayer.EPlayerBallPickupType.Idle, GamePlayController.WicketKeeperCatchType, WicketKeeperSmashWicket);
            
            // The limit is twice _zoneTime, compared with the straight flight time to the keeper.
            // With _zoneTime 4 the limit is 8 seconds: a catcher 50 away at speed 10 needs 5, so
            // the relay branch runs, while one 100 away needs 10 and throws direct.
            var enoughZoneTime = _zoneTime * 2f;
            var catcherPosition = CatcherPlayer.CricketPlayer.transform.position;
            var wickerKeeperPosition = WicketKeeper.CricketPlayer.transform.position;
            var wicketKeeperDistance = Vector3.Distance(catcherPosition, wickerKeeperPosition);
            var ballMoveTime =  wicketKeeperDistance / CricketBall.BallSpeed;

            CatcherPlayer.StopPlayer();
            if (ballMoveTime > enoughZoneTime)
            {
                OnCatcherPickupBall();
                return;
            }
            ThrowBallToFieldPlayer(wicketKeeperDistance, ballMoveTime);
        }

        private void ThrowBallToFieldPlayer(float distanceToWicketKeeper, float ballMoveTime)
        {
            Vector3 catcherPosition = CatcherPlayer.CricketPlayer.transform.position;
            Vector3 wickerKeeperDirection = (WicketKeeper.CricketPlayer.transform.position - catcherPosition).normalized;
            //find FieldPlayer between CatcherPlayer and WicketKeeper
            FieldPlayer selectedPlayer = null;
            foreach (var fieldPlayer in InningsData.PlayersData.FieldPlayers)
            {
                if(fieldPlayer == CatcherPlayer)
                    continue;
                
                Vector3 fieldPlayerPosition = fieldPlayer.CricketPlayer.transform.position;
                Vector3 fieldPlayerDirection = fieldPlayerPosition  - catcherPosition;
                var fieldPlayerWicketKeeperDistance = Vector3.Distance(catcherPosition, fieldPlayerPosition);
                var directionDot = Vector3.Dot(fieldPlayerDirection.normalized, wickerKeeperDirection);

                // The distance is measured from the catcher. A fielder qualifies if it is nearer
                // than the keeper and within 60 degrees of the line to the keeper (dot above 0.5).
                // When several qualify, the last in list order wins, not the nearest; with none,
                // the keeper becomes the target.
                if (fieldPlayerWicketKeeperDistance < distanceToWicketKeeper && directionDot > .5f)
                {
                    selectedPlayer = fieldPlayer;
                }
            }
            if (selectedPlayer == null)
            {
                selectedPlayer = WicketKeeper;
            }
            

            //calculate player move position
            var fieldDistance = Vector3.Distance(selectedPlayer.CricketPlayer.transform.position, catcherPosition);
            // The passed-in flight time is replaced with the time to the selected player. The
            // catcher runs 5 units per spare second, clamped between zero and half the gap:
            // _zoneTime 4, gap 20 and speed 10 give 5 × 2 = 10, which equals the half-gap cap.
            ballMoveTime = fieldDistance / CricketBall.BallSpeed;
            var distanceFieldMove = 5 * (_zoneTime - ballMoveTime);
            distanceFieldMove = Mathf.Clamp(distanceFieldMove, 0,  fieldDistance / 2);
            var direction = (selectedPlayer.CricketPlayer.transform.position - catcherPosition).normalized;
            var newPosition = CatcherPlayer.CricketPlayer.transform.position + (direction * distanceFieldMove);
            CatcherPlayer.MoveToPosition(newPosition, Player.EPlayerMoveType.Run);
            // The throw waits until the run has finished.
            CatcherPlayer.WaitForMove(() => WaitForPlayerMovement(selectedPlayer));
        }

        private void WaitForPlayerMovement(FieldPlayer fieldPlayer)
        {
            CatcherPlayer.StopPlayer();
            CricketBall.StopBall();
            // The relay branch fires only when the receiver is a fielder other than the keeper;
            // otherwise the ball goes straight to the keeper.
            if (fieldPlayer != WicketKeeper)
            {
                CatcherPlayer.ThrowBall(FieldPlayer.EPlayerThrowType.FingerNail, () => ThrowToFieldPlayer(fieldPlayer));
                fieldPlayer.CatchBall(CricketBall, FieldPlayer.EPlayerBallPickupType.Idle, EPlayerCatchType.FingerNail, () => FieldPlayerCatchBall(fieldPlayer));
                return;
            }
            CatcherPlayer.ThrowBall(FieldPlayer.EPlayerThrowType.FingerNail, () => ThrowToFieldPlayer(WicketKeeper));
            WicketKeeper.CatchBall(CricketBall, FieldPlayer.EPlayerBallPickupType.Idle, EPlayerCatchType.FingerNail, WicketKeeperSmashWicket);
        }

        private void ThrowToFieldPlayer(FieldPlayer fieldPlayer)
        {
            // Flies the ball to the point the receiver computes for a finger-nail catch, and keeps
            // the camera on the ball, zooming between it and the receiver.
            var throwPosition = fieldPlayer.CalculateThrowPoint(EPlayerCatchType.FingerNail, CricketBall.BallTransform, CricketBall.BallSpeed);
            CricketBall.MoveBallToPosition(throwPosition, EBallThrowType.Middle, EBallMoveType.Lineal);
            InGameCamera.LookAtObject(ECameraLookType.LookAtTransform, CricketBall.BallTransform);
            InGameCamera.ZoomBetweenTwoObjects(CricketBall.BallTransform, fieldPlayer.CricketPlayer.transform);
        }

        private void FieldPlayerCatchBall(FieldPlayer fieldPlayer)
        {
            // The relay receiver becomes CatcherPlayer, so the final throw and the end-of-state
            // emotion apply to them.
            CatcherPlayer = fieldPlayer;
            var wickerKeeperPosition = WicketKeeper.CricketPlayer.transform.position;
            var distanceToWicketKeeper = Vector3.Distance(CatcherPlayer.CricketPlayer.transform.position, wickerKeeperPosition);
            var ballMoveTime =  distanceToWicketKeeper / CricketBall.BallSpeed;
            // Runs toward the keeper at 5 units per spare second, with half the gap as the minimum
            // and no upper limit. A gap of 20 at speed 10 takes 2 seconds; _zoneTime 1 then gives
            // −5, which is raised to 10.
            var distanceFieldMove = 5 * (_zoneTime - ballMoveTime);
            distanceFieldMove = Mathf.Clamp(distanceFieldMove, distanceToWicketKeeper / 2, distanceFieldMove);
            var direction = (wickerKeeperPosition - CatcherPlayer.CricketPlayer.transform.position).normalized;
            var newPosition = CatcherPlayer.CricketPlayer.transform.position + (direction * distanceFieldMove);
            // The keeper is armed before the run, so it is waiting when OnCatcherPickupBall
            // throws.
            WicketKeeper.CalculateThrowPoint(GamePlayController.WicketKeeperCatchType, CricketBall.BallTransform, CricketBall.BallSpeed);
            WicketKeeper.CatchBall(CricketBall, FieldPlayer.EPlayerBallPickupType.Idle, GamePlayController.WicketKeeperCatchType, WicketKeeperSmashWicket);
            CatcherPlayer.MoveToPosition(newPosition, Player.EPlayerMoveType.Run);
            CatcherPlayer.WaitForMove(OnCatcherPickupBall);
        }
        
        private void OnCatcherPickupBall()
        {
            // Every caller has already armed the keeper's catch, so this only releases a strong
            // throw; ThrowToWicketKeeper moves the ball when ThrowBall invokes its callback.
            CatcherPlayer.StopPlayer();
            CatcherPlayer.ThrowBall(FieldPlayer.EPlayerThrowType.Strong, ThrowToWicketKeeper);
        }
        
        private void ThrowToWicketKeeper()
        {
            var throwPosition = WicketKeeper.CalculateThrowPoint(GamePlayController.WicketKeeperCatchType, CricketBall.BallTransform, CricketBall.BallSpeed);
            CricketBall.MoveBallToPosition(throwPosition, EBallThrowType.Middle, EBallMoveType.Lineal);
        }

        private void WicketKeeperSmashWicket()
        {
            // Common end of every fielding path as the keeper's catch callback. The camera settles
            // on the keeper and the state ends with battingWin true after 0.5 seconds, so the
            // catcher shows the Lost emotion.
            InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, WicketKeeper.CricketPlayer.transform);
            InGameCamera.StopZooming();
            WicketKeeper.StopPlayer();
            CommonRoot.ExecuteCoroutine(EndState(true, 0.5f));
        }
        
        
        #endregion


        #region Coroutines

        private IEnumerator StartMoveBatsman()
        {
            yield return new WaitForSeconds(cTimeToMoveBatsman);
            // Both batsmen are reset, then each runs between its own pair of run points for the
            // same run count, with the other passed as partner.
            StrikerBatsman.ResetPlayer();
            Batsman.ResetPlayer();
            
            var strikerRunsCount = DataController.ThrowBallResult.BattingResult.Runs;
            var batsmanRunsCount = DataController.ThrowBallResult.BattingResult.Runs;
            StrikerBatsman.StartRun(InningsData.StrikerRunPoints[0].position, InningsData.StrikerRunPoints[1].position, strikerRunsCount, Batsman);
            Batsman.StartRun(InningsData.NonStrikerRunPoints[0].position, InningsData.NonStrikerRunPoints[1].position, batsmanRunsCount, StrikerBatsman);
        }
        
        private IEnumerator EndState(bool battingWin, float timeToEndState)
        {
            yield return new WaitForSeconds(1);
            // Restores normal time scale after the first wait. That wait runs in scaled time, so
            // it lasts longer in real time while a slower scale is active.
            Time.timeScale = 1;
            CatcherPlayer.SetPlayerEmotion(battingWin ? EPlayerEmotionType.Lost : EPlayerEmotionType.Win, true);
            yield return new WaitForSeconds(timeToEndState);
            EndAction.Invoke();
        }

        #endregion
    }
}
