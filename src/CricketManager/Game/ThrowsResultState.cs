/*
 * Closes a throw by showing the umpire's signal. It works out which side won from the special
 * moment and sets players' emotions accordingly. It then frames the second umpire in a close
 * depth-of-field shot, plays the transition image unless the game has ended, and hands on through
 * EndAction.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game
{
    public class ThrowsResultState : SpecialMomentRootState
    {
        private const float cTimeToEndMatch = 3f;
        private const float cTimeToShowImageTransition = 0.2f;
        private const float cStateDuration = 4.07f;
        private const float cCameraFovUmpireFov = 4f;
        private const float cCameraPlayerOffsetY = 1.2f;
        
        /// <summary>
        /// True only for Winner, Boundary6 and Boundary4. It is reset on each Initialize, so every
        /// other moment counts as a bowling win.
        /// </summary>
        private bool _isBattingWin;

        #region Overrides

        public override void Initialize(params object[] args)
        {
            base.Initialize(args);
            _isBattingWin = false;
            switch (GamePlayController.SpecialMoment)
            {
                case ESpecialMoments.Winner:
                case ESpecialMoments.Boundary6:
                case ESpecialMoments.Boundary4:
                    _isBattingWin = true;
                    break;
                case ESpecialMoments.CatchOut:
                    _isBattingWin = false;
                    break;
            }

            // Smooth arrivals keep the previous state's camera and positions; any other transition
            // type resets the field of view to 60 and places players for the winning side.
            if (StateTransitionType != EStateTransitionType.SmoothTransition)
            {
                SetInitialParameters();
            }
            
            CommonRoot.ExecuteCoroutine(ShowUmpire());
        }
        
        public override float GetStateDuration()
        {
            return cStateDuration;
        }
        
        #endregion
        
        #region Methods

        private void SetInitialParameters()
        {
            InGameCamera.SetCameraFov(60);
            SetFieldPlayersPosition(_isBattingWin ? EWinSide.Batting : EWinSide.Bowling);
        }
        
        #endregion
        
        #region Coroutines
        
        private IEnumerator ShowUmpire()
        {
            // Emotions run as a separate coroutine, playing alongside the umpire shot instead of
            // delaying it.
            CommonRoot.ExecuteCoroutine(EnablePlayerEmotions());
            var umpire = InningsData.PlayersData.SecondUmpire;
            var cameraPivot = umpire.CricketPlayer.transform.position;
            // The pivot keeps the umpire's ground position but uses a fixed height of 1.2,
            // independent of the umpire's transform height.
            cameraPivot.y = cCameraPlayerOffsetY;
            InGameCamera.SetCameraPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.Umpire).position, cameraPivot);
            InGameCamera.SetCameraFov(cCameraFovUmpireFov);
            InGameCamera.EnableDepthOfField(true, umpire.CricketPlayer.transform);
            umpire.CricketPlayer.transform.LookAt(InGameCamera.CurrentPosition);
            umpire.ShowUmpireSignal(GamePlayController.SpecialMoment);
            yield return new WaitForSeconds(cTimeToEndMatch);
            // No transition image is shown once the game has ended. Waits total 3.2 seconds, and
            // EndAction is skipped if it is null.
            if (GamePlayController.SpecialMoment != ESpecialMoments.GameEnd) 
                SpecialImagesController.AnimateTransitionImage();
            yield return new WaitForSeconds(cTimeToShowImageTransition);
            EndAction?.Invoke();
        }

        private IEnumerator EnablePlayerEmotions()
        {
           // Each side gets the opposite emotion. Fielders join one every 0.1 seconds, and nothing
           // here switches the emotions off.
           EPlayerEmotionType battingEmotionType = _isBattingWin ? EPlayerEmotionType.Win : EPlayerEmotionType.Lost;
           EPlayerEmotionType bowlingEmotionType = _isBattingWin ? EPlayerEmotionType.Lost : EPlayerEmotionType.Win;
           Bowler.SetPlayerEmotion(bowlingEmotionType, true);
           Batsman.SetPlayerEmotion(battingEmotionType, true);
           StrikerBatsman.SetPlayerEmotion(battingEmotionType, true);
           foreach (var player in InningsData.PlayersData.FieldPlayers)
           {
               yield return new WaitForSeconds(0.1f);
               player.SetPlayerEmotion(bowlingEmotionType, true);
           }
        }
        
        #endregion
    }
}
