/*
 * Plays out a caught dismissal: the delivery bounces to the striker's hit point and is struck to a
 * catch point chosen by the catcher. After the catch, the catcher throws the ball up and the state
 * ends through EndAction. Each step hands on to the next through a callback: WaitForThrow calls
 * MoveBall, the ball's Ground state calls HitBall, the catcher's CatchBall calls CatcherCatchBall,
 * and the catcher's ThrowBall starts EndState. The catcher and the list of chasing fielders come
 * from GamePlayController and are used by both the catch and the stop steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
    public class CaughtState : SpecialMomentRootState
    {
        //======================================================================================
        // Const fields
        //======================================================================================
        private const float cTimeToEndState = 3f;
        /// <summary>
        /// Fixed length reported by GetStateDuration.
        /// </summary>
        private const float cStateDuration = 7.86f;
        private const float cBallThrowHeight = 4f;
        private const float cTimeToChangeCameraView = 0.25f;
        private const float cTimeToMoveBatsman = 1f;
        private const float cTimeToShowFielder = 2f;
        /// <summary>
        /// Used both as a look-at parameter and as the depth-of-field offset for the ball and the
        /// catcher.
        /// </summary>
        private const float cPlayerDofOffset = 10f;

        //======================================================================================
        // Readonly fields
        //======================================================================================
        private readonly Vector3 _playerCameraOffset = new Vector3(0f, 1.5f, 0f);
        
        //======================================================================================
        // Private fields
        //======================================================================================
        private FieldPlayer _catcherPlayer;
        /// <summary>
        /// Holds the controller's own list object, not a copy, so a change made on either side is
        /// seen by both.
        /// </summary>
        private List<FieldPlayer> _playersToCatchBall;
        
        //======================================================================================
        // Unity callbacks
        //======================================================================================
        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            
            SetHitInitialParameters();

            CommonRoot.ExecuteCoroutine(WaitForThrow(MoveBall));
            
            _catcherPlayer = GamePlayController.CatcherPlayer;
            _playersToCatchBall = GamePlayController.PlayersToCatchBall;

            InGameCamera.EnableDepthOfField(StateTransitionType == EStateTransitionType.Replay, CricketBall.BallTransform, cPlayerDofOffset, null);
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
            // The delivery target comes from the batting result's direction with no fallback, and
            // HitBall waits for the ball to ground.
            var endPoint = StrikerBatsman.CalculateHitPoint(DataController.ThrowBallResult.BattingResult.Direction, CricketBall);
            CricketBall.MoveBallToPosition(endPoint, EBallThrowType.Bounce, EBallMoveType.Simple);
            CommonRoot.ExecuteCoroutine(CricketBall.WaitForBallState(EBallState.Ground, HitBall));
        }
        
        private void HitBall()
        {
            // The catcher computes the catch point from the catch type, the current ball position
            // and the ball speed, and the ball is thrown there.
            var catchPoint = _catcherPlayer.CalculateThrowPoint(GamePlayController.FielderCatchType, CricketBall.BallTransform, CricketBall.BallSpeed);
            CricketBall.MoveBallToPosition(catchPoint, EBallThrowType.Throw, EBallMoveType.Simple);
            
            // Tracking starts right after the ball is sent, while the camera and batsmen changes
            // wait on their own coroutines.
            TrackBallPosition();
            CommonRoot.ExecuteCoroutine(ChangeCameraView());
            CommonRoot.ExecuteCoroutine(StartMoveBatsmans());
            WicketKeeper.EnableWaitPass(false);
        }

        private IEnumerator ChangeCameraView()
        {
            yield return new WaitForSeconds(cTimeToChangeCameraView);
            
            // The camera is framed using the ball's move time toward the catcher's transform.
            CameraHelper.SetCameraForCaughtState(StateTransitionType == EStateTransitionType.Replay, CricketBall.MoveTime, GamePlayController.CatcherPlayer.CricketPlayer.transform);
        }

        private IEnumerator StartMoveBatsmans()
        {
            yield return new WaitForSeconds(cTimeToMoveBatsman);
            
            // The batsmen start after 1 s with a fixed run value of 0.5 rather than one taken from
            // the batting result.
            StrikerBatsman.StartRun(InningsData.StrikerRunPoints[0].position, InningsData.StrikerRunPoints[1].position, 
                0.5f, Batsman);
            Batsman.StartRun(InningsData.NonStrikerRunPoints[0].position, InningsData.NonStrikerRunPoints[1].position, 
                0.5f, StrikerBatsman);
        }

        private void TrackBallPosition()
        {
            EnableFieldersWaitForBall(false);
            
            // The catcher leaves the general waiting mode and gets CatcherCatchBall as the
            // callback for a completed catch.
            _catcherPlayer.SetWaitForBall(false);
            _catcherPlayer.CatchBall(CricketBall, FieldPlayer.EPlayerBallPickupType.Catch, GamePlayController.FielderCatchType, CatcherCatchBall);

            // The other fielders chase the ball's transform while it flies.
            foreach (var player in _playersToCatchBall)
                player.MoveToPosition(CricketBall.BallTransform, Player.EPlayerMoveType.Run);
        }

        private void StopPlayers()
        {
            // Halts the chasers and gives each a neutral emotion once the catch is made.
            foreach (var player in _playersToCatchBall)
            {
                player.StopPlayer();
                player.SetPlayerEmotion(EPlayerEmotionType.Neutral, true);
            }
        }

        private void CatcherCatchBall()
        {
            StopPlayers();
            InGameCamera.StopZooming();
            InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, _catcherPlayer.CricketPlayer.transform, Vector3.zero, cPlayerDofOffset);
            // EndState starts only after the catcher's straight throw completes.
            _catcherPlayer.ThrowBall(FieldPlayer.EPlayerThrowType.Straight, () => CommonRoot.ExecuteCoroutine(EndState()));
        }
        
        private void ThrowBallInAir()
        {
            var throwPoint = CricketBall.BallTransform.position;
            // The target is 4 units straight above the ball's current position.
            throwPoint.y += cBallThrowHeight;
            
            CricketBall.MoveBallToPosition(throwPoint, EBallThrowType.High, EBallMoveType.Vertical);
            
            _catcherPlayer.SetPlayerEmotion(EPlayerEmotionType.Neutral, true);
        }
        
        private IEnumerator EndState()
        {
            // Restores normal time before the waits below, because WaitForSeconds counts scaled
            // time.
            Time.timeScale = 1f;
            ThrowBallInAir();

            // Live play shows the catcher running to FieldCenter and ends after the special-moment
            // animation; replays wait 3 s and end directly.
            if (StateTransitionType != EStateTransitionType.Replay)
            {
                yield return new WaitForSeconds(cTimeToShowFielder);
            
                _catcherPlayer.SetPlayerEmotion(EPlayerEmotionType.Neutral, false);
                _catcherPlayer.MoveToPosition(FieldCenter, Player.EPlayerMoveType.Run);
                // The catcher's emotion is switched back on once the move to FieldCenter finishes.
                _catcherPlayer.WaitForMove(() => _catcherPlayer.SetPlayerEmotion(EPlayerEmotionType.Neutral, true));

                // The camera is placed behind the catcher using the replay placement helper for a
                // caught moment.
                var cameraPoint = CameraHelper.CalculateCameraPositionForReplay(
                    _catcherPlayer.CricketPlayer.transform.position, ESpecialMoments.Caught,
                    CameraHelper.ECameraFaceDirectionType.Back);
                InGameCamera.SetCameraPosition(cameraPoint, _catcherPlayer.CricketPlayer.transform.position);
                InGameCamera.LookAtObject(ECameraLookType.LookAtTransform, _catcherPlayer.CricketPlayer.transform, _playerCameraOffset, cPlayerDofOffset);
                InGameCamera.SetCameraFov(InGameCamera.CalculateCameraFov(_catcherPlayer.CricketPlayer.transform.position) + cTimeToShowFielder);
                InGameCamera.EnableDepthOfField(true, _catcherPlayer.CricketPlayer.transform);
            
                Bowler.MoveToPosition(WicketKeeper.CricketPlayer.transform.position, Player.EPlayerMoveType.Walk);
                
                InGameCamera.EnableDepthOfField(false);
                
                SpecialImagesController.AnimateSpecialMoment(GamePlayController.SpecialMoment, EndAction);
                
                yield break;
            }

            yield return new WaitForSeconds(cTimeToEndState);
            
            InGameCamera.EnableDepthOfField(false);

            EndAction();
        }
    }         
}
