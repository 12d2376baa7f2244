/*
 * Sets up a delivery: it puts the ball in the bowler's hand, places the bowler and the striker for
 * the coming special moment, and starts the throw. A switch or replay transition resets all
 * players and the wickets, then throws at once. A smooth transition first moves the camera to the
 * game's opening point and throws once that move is finished. Except for a stumping, the striker's
 * hit is also issued during Initialize. For a stumping, the hit waits until the striker has walked
 * out to the stumped point.
 */
namespace CricketManager.Game
{
	using System.Collections;
	using UnityEngine;

	public class BowlerThrowBallState : SpecialMomentRootState
	{
		private const string cAnimatorIdleTree = "Idle Tree";
		private const float cStateDuration = 3.14048f;
		private const float cStandardCameraMoveSpeed = 1f;
		private const float cCameraFov20 = 20f;
		private const float cCameraFov6 = 6f;

		public override void Initialize(params object[] args)
		{
			base.Initialize(args);
			InGameCamera.AssignParameters(CricketBall, Bowler.CricketPlayer);
			// Sets the controller's state index to -1 for this state.
			GamePlayController.CurrentStateIndex = -1;
			InGameCamera.ResetDepthOfField(false);
			// The ball is parented to the bowler's ball point before any throw, so both the
			// immediate throw and the delayed one start from his hand.
			CricketBall.SetParent(Bowler.BallPoint);

			switch (StateTransitionType)
			{
				case EStateTransitionType.SwitchTransition:
				case EStateTransitionType.Replay:
					SetInitialParameters();
					InstantiateWickets();
					ThrowBall();
					break;
				case EStateTransitionType.SmoothTransition:
					CommonRoot.ExecuteCoroutine(WaitCamera());
					break;
			}
			// Bowled and Caught both map to EHitDismissalState.Bowled, and every other moment maps
			// to NoBall. OnStrikerMoveToStumpedPosition repeats this test because that path hits
			// later.
			var hitType = GamePlayController.SpecialMoment == ESpecialMoments.Bowled ||
			              GamePlayController.SpecialMoment == ESpecialMoments.Caught ? EHitDismissalState.Bowled : EHitDismissalState.NoBall;
			SetPlayerPosition(Bowler.CricketPlayer, InningsData.BowlerStartPosition);
			CheckSpecialMoment();
			// For Stumped, the hit is left to OnStrikerMoveToStumpedPosition, which runs once the
			// striker's move into the stumped point has finished.
			if (GamePlayController.SpecialMoment != ESpecialMoments.Stumped)
			{
				StrikerBatsman.HitBall(DataController.ThrowBallResult.BattingResult.Direction, CricketBall, hitType);
				CommonRoot.ExecuteCoroutine(RotateStrikerToInitialPosition());
			}
		}

		public override float GetStateDuration()
		{
			return cStateDuration;
		}

		private void CheckSpecialMoment()
		{
			// Fielders are told to go for the ball before the striker is placed, whatever the
			// moment is.
			GamePlayController.SetFieldPlayersToCatchBall();
			switch (GamePlayController.SpecialMoment)
			{
				case ESpecialMoments.Runs:
				// Runs and any moment without its own case use the normal striker start position.
				default:
					SetPlayerPosition(StrikerBatsman.CricketPlayer, InningsData.StrikerBatsmanStartPosition);
					break;
				case ESpecialMoments.Stumped:
					CommonRoot.ExecuteCoroutine(MoveStrikerStumpedState());
					break;
				case ESpecialMoments.HitWicket:
					SetPlayerPosition(StrikerBatsman.CricketPlayer, InningsData.BatsmanHitWicketPoint1);
					break;
				case ESpecialMoments.LegBeforeWicket:
					SetPlayerPosition(StrikerBatsman.CricketPlayer, InningsData.BatsmanLbwPoint);
					break;
			}
		}

		private IEnumerator MoveStrikerStumpedState()
		{
			SetPlayerPosition(StrikerBatsman.CricketPlayer, InningsData.StumpedStartPoint);
			// The half-second pause after placing the striker at the stumped start point comes
			// before his move out of the crease.
			yield return new WaitForSeconds(0.5f);
			StrikerBatsman.MoveToPosition(InningsData.BatsmanStumpedPoint, Player.EPlayerMoveType.Stumped);
			// WaitForMove registers the callback that performs the delayed hit once the move has
			// finished.
			StrikerBatsman.WaitForMove(OnStrikerMoveToStumpedPosition);
		}

		private void OnStrikerMoveToStumpedPosition()
		{
			// The striker turns back toward the bowler as he plays the ball.
			CommonRoot.ExecuteCoroutine(StrikerBatsman.RotateToPosition(Bowler.CricketPlayer.transform.position));
			var hitType = GamePlayController.SpecialMoment == ESpecialMoments.Bowled ||
			              GamePlayController.SpecialMoment == ESpecialMoments.Caught ? EHitDismissalState.Bowled : EHitDismissalState.NoBall;
			StrikerBatsman.HitBall(DataController.ThrowBallResult.BattingResult.Direction, CricketBall, hitType);
		}

		private void SetPlayerPosition(GameObject player, Transform point)
		{
			// Rotation and position are copied from the marker transform, so the player takes both
			// the location and the facing of that point.
			player.transform.rotation = point.rotation;
			player.transform.position = point.position;
		}

		private IEnumerator WaitCamera()
		{
			// Moves to the InGameCameraBegin point with the arguments origin and 4, while the
			// field of view animates from its current value to 20 over 0.5.
			InGameCamera.MoveToPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.InGameCameraBegin).position, Vector3.zero, 4);
			InGameCamera.AnimateCameraFov(InningsData.InGameCamera.CameraFov, cCameraFov20, 0.5f);

			// Polls once per frame until the camera reports Finished; ThrowBall is not called
			// before then.
			while (!InGameCamera.Finished)
			{
				yield return 0;
			}

			ThrowBall();
		}

		private void ThrowBall()
		{
			SetFieldersWaitForBall();
			EnableFieldersWaitForBall(true);
			// Keeps the current look point while moving up to the throw-end point and narrows the
			// field of view to 6. Both use speed 1.
			InGameCamera.MoveToPosition(InningsData.CameraThrowPointUpEnd.position, InGameCamera.LookPoint, cStandardCameraMoveSpeed);
			InGameCamera.AnimateCameraFov(InGameCamera.CameraFov, cCameraFov6, cStandardCameraMoveSpeed);
			WicketKeeper.EnableWaitPass(true);
			// EndAction is passed to the bowler's throw, so the end of this state is tied to the
			// throw.
			Bowler.ThrowBall(InningsData.BowlerThrowPoint.position, EndAction);
			CommonRoot.ExecuteCoroutine(RotateStrikerToInitialPosition());
		}

		private void SetInitialParameters()
		{
			foreach (var player in InningsData.PlayersData.Players)
			{
				player.ResetPlayer();
				player.CricketPlayer.transform.position = player.StartPosition.Position;
				player.CricketPlayer.transform.rotation = player.StartPosition.Rotation;
				player.PlayerAnimator.Play(cAnimatorIdleTree,0,0);
			}
			// A reset starts the camera at the opening point, looking at the origin, with the
			// field of view at 6.
			InGameCamera.SetCameraPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.InGameCameraBegin).position, Vector3.zero);
			InGameCamera.SetCameraFov(cCameraFov6);
		}
	}
}
