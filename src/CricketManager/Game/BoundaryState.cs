/*
 * Plays out a boundary: after the throw the ball bounces to the striker's hit point, is struck
 * toward a ground point DistanceToHitBall from the field centre, and the camera, batsmen and
 * fielders react. Control passes along a chain of callbacks and coroutines run through CommonRoot.
 * Initialize waits for the throw and calls StartMoveBall, which sends the delivery, and HitBall
 * fires once the ball is grounded. EndState starts the closing camera shots and hands over through
 * EndAction. _playersToCatchBall is shared by the chase, end and Deinitialize steps so chasing
 * fielders can be halted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
    public class BoundaryState : SpecialMomentRootState
    {
        //======================================================================================
        // Const fields
        //======================================================================================
        private const float cBallMoveProgressToChangeCamera = 0.9f;
        private const float cTimeToHitBall = 1f;
        /// <summary>
        /// Field of view applied only when the state runs as a replay.
        /// </summary>
        private const float cCameraInitialFov = 6f;
        private const float cTimeToChangeCameraView = 0.25f;
        /// <summary>
        /// Used twice: as the pause between the camera change and the batsmen starting to run, and
        /// as the pause before the celebration animation outside replays.
        /// </summary>
        private const float cTimeToShowHappyBatsman = 1f;
        /// <summary>
        /// Narrow field of view for the striker close-up outside replays.
        /// </summary>
        private const float cCameraBatsmanFov = 1f;
        /// <summary>
        /// Depth-of-field offset around the ball, used only in replays.
        /// </summary>
        private const float cBallDofOffset = 5f;

        //======================================================================================
        // Readonly fields
        //======================================================================================
        private readonly Vector3 _batsmanCameraOffset = new Vector3(0f, 1.5f, 0f);
        
        //======================================================================================
        // Protected properties
        //======================================================================================
        protected float DistanceToHitBall { get; set; }

        //======================================================================================
        // Private fields
        //======================================================================================
        private List<FieldPlayer> _playersToCatchBall;
        
        //======================================================================================
        // Unity callbacks
        //======================================================================================
        public override void Initialize(params object[] args)
        {
            base.Initialize(args);

            SetHitInitialParameters();
            // A fresh list each time the state starts, so fielders from an earlier run of this
            // state are not carried into Deinitialize or the end sequence.
            _playersToCatchBall = new List<FieldPlayer>();
            if (StateTransitionType == EStateTransitionType.Replay)
                InGameCamera.SetCameraFov(cCameraInitialFov);
            
            Batsman.StopPlayer();
            // StartMoveBall is handed to WaitForThrow as a callback, so the rest of the hit chain
            // runs only when that coroutine invokes it.
            CommonRoot.ExecuteCoroutine(WaitForThrow(StartMoveBall));

            // Depth of field follows the ball only during replays; the false branch still passes
            // the ball transform and offset.
            InGameCamera.EnableDepthOfField(StateTransitionType == EStateTransitionType.Replay, CricketBall.BallTransform, 
                cBallDofOffset, null);
        }
        
        public override void Deinitialize()
        {
            base.Deinitialize();
            // Halts every fielder collected by FieldPlayersRunForBall; the list is empty if the
            // fielding result named no fielders or the ball was never struck.
            foreach (var player in _playersToCatchBall)
                player.StopPlayer();
        }
        
        //======================================================================================
        // Protected methods
        //======================================================================================
        protected virtual void MoveBall(Vector3 ballDirection, Vector3 ballEndPoint)
        {
            // The base behaviour only sends fielders after the ball; the direction and end point
            // are there for overrides.
            FieldPlayersRunForBall();
        }
        
        protected void EndState()
        {
            // Returns at once while ProcessEndState waits on the ball in the background.
            CommonRoot.ExecuteCoroutine(ProcessEndState());
        }

        /// <summary>
        /// Estimates the ball's travel time from the striker's start position to the hit point,
        /// using the ByeArea direction whatever the batting result is. For example, a hit point 50
        /// units from the start position with BallSpeed 25 gives 2 seconds; a BallSpeed of zero
        /// gives infinity, because this is float division.
        /// </summary>
        protected float CalculateStateDuration()
        {
            var hitDirection = BatsmanDirections[EBatsmanDirectionType.ByeArea];
            var hitPoint = FieldCenter + hitDirection.normalized * DistanceToHitBall;
            // Flattened to ground level so the distance ignores height.
            hitPoint.y = 0f;
            var length = Vector3.Distance(InningsData.StrikerBatsmanStartPosition.position, hitPoint);
            var time = length / CricketBall.BallSpeed;
            return time;
        }
        
        //======================================================================================
        // Private methods
        //======================================================================================
        private void StartMoveBall()
        {
            // Falls back to ByeArea when the batting result's direction has no entry in
            // BatsmanDirections, matching the fallback in HitBall.
            var batsmanDirection = EBatsmanDirectionType.ByeArea;
            if (BatsmanDirections.ContainsKey(DataController.ThrowBallResult.BattingResult.Direction))
                batsmanDirection = DataController.ThrowBallResult.BattingResult.Direction;
            
            // Target for the delivery, computed by the striker from the chosen direction and the
            // ball.
            var endPoint = StrikerBatsman.CalculateHitPoint(batsmanDirection, CricketBall);
            
            CricketBall.MoveBallToPosition(endPoint, EBallThrowType.Bounce, EBallMoveType.Simple);
            // HitBall is deferred until the ball reports EBallState.Ground.
            CommonRoot.ExecuteCoroutine(CricketBall.WaitForBallState(EBallState.Ground, HitBall));
        }
        
        private void HitBall()
        {
            // The keeper stops waiting for a pass because the ball is now struck away.
            WicketKeeper.EnableWaitPass(false);
            WicketKeeper.SetIdleAnimation();
            
            var hitDirection = BatsmanDirections[EBatsmanDirectionType.ByeArea];
            if (BatsmanDirections.ContainsKey(DataController.ThrowBallResult.BattingResult.Direction))
                hitDirection = BatsmanDirections[DataController.ThrowBallResult.BattingResult.Direction];

            // A ground point DistanceToHitBall out from FieldCenter along the chosen direction.
            // For example, the direction (3,0,4) normalizes to (0.6,0,0.8), so a distance of 50
            // gives FieldCenter plus (30,0,40), and then y is forced to 0.
            var hitPoint = FieldCenter + hitDirection.normalized * DistanceToHitBall;
            hitPoint.y = 0f;
            // The batsmen's movement coroutine starts before the virtual MoveBall, so both proceed
            // together.
            CommonRoot.ExecuteCoroutine(MoveBatsman());
            MoveBall(hitDirection, hitPoint);
        }
        
        private IEnumerator MoveBatsman()
        {
            // Waits 0.25 s before aiming the camera at the ball's destination.
            yield return new WaitForSeconds(cTimeToChangeCameraView);

            CameraHelper.SetCameraForBoundaryState(CricketBall.Destination, StateTransitionType == EStateTransitionType.Replay);

            yield return new WaitForSeconds(cTimeToShowHappyBatsman);
            // A further second later both batsmen start, each running between its two run points
            // for the result's run count and each given the other as its partner; both run-point
            // arrays need at least two entries.
            StrikerBatsman.StartRun(InningsData.StrikerRunPoints[0].position, InningsData.StrikerRunPoints[1].position, 
                DataController.ThrowBallResult.BattingResult.Runs, Batsman);
            Batsman.StartRun(InningsData.NonStrikerRunPoints[0].position, InningsData.NonStrikerRunPoints[1].position, 
                DataController.ThrowBallResult.BattingResult.Runs, StrikerBatsman);
        }

        private IEnumerator ProcessEndState()
        {
            // Polls every frame until the ball has covered 90 percent of its move, then switches
            // the camera to follow the ball and halts the chasing fielders.
            while (CricketBall.MoveProgress < cBallMoveProgressToChangeCamera)
                yield return 0;
            
            InGameCamera.StopZooming();
            InGameCamera.LookAtObject(ECameraLookType.LookAtTransform, CricketBall.BallTransform, Vector3.zero, 10f, true);

            foreach (var player in _playersToCatchBall)
            {
                player.SetWaitForBall(false);
                player.StopPlayer();
            }
            
            // A second wait, this time until the ball is grounded, before the final shot.
            while (CricketBall.BallState != EBallState.Ground)
                yield return 0;

            // Outside replays, a striker close-up and the special-moment animation follow; replays
            // end straight away.
            if (StateTransitionType != EStateTransitionType.Replay)
            {
                Batsman.StopPlayer();
                InGameCamera.SetCameraFov(cCameraBatsmanFov);
                var lookPoint = StrikerBatsman.CricketPlayer.transform.position;
                // The camera targets the striker at the fixed offset height rather than at ground
                // level.
                lookPoint.y = _batsmanCameraOffset.y;
                var stadiumPoint = CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.Batsman);
                InGameCamera.SetCameraPosition(stadiumPoint.position, lookPoint);
                InGameCamera.LookAtObject(ECameraLookType.LookAtTransform, StrikerBatsman.CricketPlayer.transform, _batsmanCameraOffset);
                InGameCamera.EnableDepthOfField(true, StrikerBatsman.CricketPlayer.transform, 0f, null);
                StrikerBatsman.ResetPlayer();
                
                // The striker walks toward the camera's ground position during the celebration.
                var batsmanWalkPoint = InGameCamera.CurrentPosition;
                batsmanWalkPoint.y = 0f;
                
                StrikerBatsman.MoveToPosition(batsmanWalkPoint, Player.EPlayerMoveType.Walk);

                yield return new WaitForSeconds(cTimeToShowHappyBatsman);
                
                // OnSpecialMomentAnimated turns off depth of field before EndAction, so the state
                // ends only when the animation reports completion.
                SpecialImagesController.AnimateSpecialMoment(GamePlayController.SpecialMoment, OnSpecialMomentAnimated);
            }
            else
                EndAction();
        }

        private void OnSpecialMomentAnimated()
        {
            InGameCamera.EnableDepthOfField(false);
            EndAction();
        }
        
        private void FieldPlayersRunForBall()
        {
            EnableFieldersWaitForBall(false);

            // When the fielding result lists no fielders, none move and the list stays empty.
            if (DataController.ThrowBallResult.FieldingResult.FieldersInRegion == null)
                return;
            
            // Each id is matched against all field players: a repeated id adds the same player
            // again, and an id with no match is skipped.
            foreach (var fielderId in DataController.ThrowBallResult.FieldingResult.FieldersInRegion)
                foreach (var fieldPlayer in InningsData.PlayersData.FieldPlayers)
                    if (fieldPlayer.PlayerId == fielderId)
                        _playersToCatchBall.Add(fieldPlayer);

            // Each collected fielder runs toward the ball's transform.
            foreach (var playerToCatch in _playersToCatchBall)
                playerToCatch.MoveToPosition(CricketBall.BallTransform, Player.EPlayerMoveType.Run);
        }
    }                       
}
