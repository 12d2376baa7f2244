/*
 * Plays a stumping. The striker is placed at the stumped point, and the bowled ball flies straight
 * to the wicket keeper, who breaks the wicket, walks back to the bowler and celebrates while the
 * bowler and fielders react in turn. Each step starts the next through catch, wicket-hit and move
 * callbacks. Replays add depth of field on the keeper and end without the special-moment
 * animation.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public class StumpedState : SpecialMomentRootState
    {
        private const float cTimeToEndThrow = 2f;
        private const float cStateDuration = 8.17f;
        
        #region Overrides

        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            SetHitInitialParameters();
            // Placed before WaitForThrow so the striker is already in position when the throw
            // begins.
            StrikerBatsman.CricketPlayer.transform.position = InningsData.BatsmanStumpedPoint.position;
            SetDefaultPlayerRotation(StrikerBatsman.CricketPlayer);
            CommonRoot.ExecuteCoroutine(WaitForThrow(StartState));
        }

        public override float GetStateDuration()
        {
            return cStateDuration;
        }
        
        #endregion
        
        
        #region Methods

        private void StartState()
        {
            // Aims at the keeper using the throw speed, not BallSpeed, and arms the keeper's catch
            // with HitWicket as its callback. Depth of field is on only in replays.
            var throwPosition = WicketKeeper.CalculateThrowPoint(GamePlayController.WicketKeeperCatchType, CricketBall.BallTransform, CricketBall.BallThrowSpeed);
            StrikerBatsman.CalculateHitPoint(EBatsmanDirectionType.StraightDrive, CricketBall);
            CricketBall.MoveBallToPosition(throwPosition, EBallThrowType.HighFast, EBallMoveType.Lineal);
            WicketKeeper.CatchBall(CricketBall, FieldPlayer.EPlayerBallPickupType.Idle, GamePlayController.WicketKeeperCatchType, HitWicket);
            InGameCamera.EnableDepthOfField(StateTransitionType == EStateTransitionType.Replay, WicketKeeper.CricketPlayer.transform);
        }
        
        private void HitWicket()
        {
            
            // The camera is framed on the first wicket object and differs in replay.
            CameraHelper.SetCameraForStumpedState(StateTransitionType == EStateTransitionType.Replay, WicketKeeper.Wicket[0].transform);
            WicketKeeper.EnableWaitPass(false);
            WicketKeeper.HitWicket(OnWicketHit);
        }
        
        private void OnWicketHit()
        {
            // The keeper celebrates only once the walk to the bowler completes, while the
            // striker's loss and the fielders' staggered reactions start at once.
            WicketKeeper.MoveToPosition(Bowler.CricketPlayer.transform.position, Player.EPlayerMoveType.ReturnToBowler);
            WicketKeeper.WaitForMove(() => WicketKeeper.SetPlayerEmotion(EPlayerEmotionType.Win, true));
            StrikerBatsman.SetPlayerEmotion(EPlayerEmotionType.Lost, true);
            
            CommonRoot.ExecuteCoroutine(EnableFieldersEmotion(true));
            CommonRoot.ExecuteCoroutine(EndThrow());
        }
        
        private IEnumerator EndThrow()
        {
            yield return StartCoroutine(ShowHappyWicketKeeper(StateTransitionType != EStateTransitionType.Replay));
            EnableFieldersWaitForBall(false);
            yield return new WaitForSeconds(cTimeToEndThrow);
            InGameCamera.EnableDepthOfField(false);
            CommonRoot.ExecuteCoroutine(EnableFieldersEmotion(false));
            WicketKeeper.StopPlayer();
            // Outside replays, the special-moment animation receives EndAction and ends the state
            // when it finishes; replays invoke EndAction directly.
            if (StateTransitionType != EStateTransitionType.Replay)
            {
                SpecialImagesController.AnimateSpecialMoment(GamePlayController.SpecialMoment, EndAction);
                yield break;
            }
            EndAction.Invoke();
        }

        private IEnumerator EnableFieldersEmotion(bool enable)
        {
            // The bowler reacts at once, then each fielder 0.1 seconds after the previous one, so
            // ten fielders take one second. It is called with false to switch the emotions off in
            // the same order.
            Bowler.SetPlayerEmotion(EPlayerEmotionType.Win, enable);
            foreach (var fieldplayer in InningsData.PlayersData.FieldPlayers)
            {
                yield return new WaitForSeconds(0.1f);
                fieldplayer.SetPlayerEmotion(EPlayerEmotionType.Win, enable);
            }
        }
        
        #endregion


        #region Getter / Setters

        /// <summary>
        /// Same value GetStateDuration returns, 8.17 seconds.
        /// </summary>
        public float Duration => cStateDuration;

        #endregion
    }
}
