/*
 * Plays the short scene after a delivery's special moment. Initialize sorts the moment into a
 * winning side: a boundary counts for the batting side, a bowled, caught or caught-behind
 * dismissal counts for the fielding side, and every other moment counts as neutral. Neutral
 * moments run a sad walk-off for the striker. The other two cases frame a player with a close
 * camera. Each path waits a fixed time and then calls EndAction if one is set, which ends the
 * state.
 */
namespace CricketManager.Game
{
	using System.Collections;
	using UnityEngine;

	public class BatsmanResultState : SpecialMomentRootState
	{
		private const float cTimeForBatsmanOut = 6f;
		private const float cTimeToEndMatch = 3f;
		private const float cCameraFov3 = 3f;
		private const float cCameraStartFov = 20f;
		private const float cPlayerCenter = 0.75f;

		private readonly Vector3 _batsmanCameraOffset = new Vector3(0, 1.5f, 0);

		public override void Initialize(params object[] args)
		{
			base.Initialize(args);

			// Moments not named in the switch, such as Runs or Stumped, keep Neutral and so lead
			// to the walk-off.
			var winSide = EWinSide.Neutral;

			switch (GamePlayController.SpecialMoment)
			{
				case ESpecialMoments.Boundary6:
				case ESpecialMoments.Boundary4:
					winSide = EWinSide.Batting;
					break;
				case ESpecialMoments.Bowled:
				case ESpecialMoments.Caught:
				case ESpecialMoments.BatsmanHitCaughtBehind:
					winSide = EWinSide.Fielding;
					break;
			}

			// The starting field of view and the fielders' positions are set before either
			// coroutine starts, so both paths begin from the same layout.
			SetInitialParameters(winSide);

			if (winSide == EWinSide.Neutral)
			{
				CommonRoot.ExecuteCoroutine(BatsmanWalkSad());
			}
			else
			{
				// The flag passed here is true for a Fielding win and false for a Batting win;
				// SelectSideToShow branches on that value under its parameter name.
				CommonRoot.ExecuteCoroutine(SelectSideToShow(winSide == EWinSide.Fielding));
			}
		}

		private void SetInitialParameters(EWinSide winSide)
		{
			InGameCamera.SetCameraFov(cCameraStartFov);
			SetFieldPlayersPosition(winSide);
		}

		private IEnumerator BatsmanWalkSad()
		{
			StrikerBatsman.ResetPlayer();
			// The striker is snapped back to the start position before turning, so the walk toward
			// BatsmanWalkPoint always starts from the crease.
			StrikerBatsman.CricketPlayer.transform.position = StrikerBatsman.StartPosition.Position;
			var walkPoint = InningsData.BatsmanWalkPoint.position;
			StrikerBatsman.CricketPlayer.transform.LookAt(walkPoint);

			// The camera coroutine runs alongside this one, so the camera moves while the batsman
			// walks and the 6-second wait still counts from here.
			CommonRoot.ExecuteCoroutine(AnimateFarCamera());

			Batsman.SetPlayerEmotion(EPlayerEmotionType.Sad, true);
			StrikerBatsman.MoveToPosition(InningsData.BatsmanWalkPoint.position, Player.EPlayerMoveType.Catcher);

			yield return new WaitForSeconds(cTimeForBatsmanOut);
			if (EndAction != null)
			{
				EndAction();
			}
		}

		private IEnumerator AnimateFarCamera()
		{
			var cameraPivot = StrikerBatsman.CricketPlayer.transform.position;
			// The pivot keeps the batsman's x and z but uses a height of 0.75, roughly his middle,
			// so the directional wicket camera aims at his body rather than his feet.
			cameraPivot.y = cPlayerCenter;
			InGameCamera.SetCameraPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.WicketCameraDirectional).position, cameraPivot);
			// Zeroing x and z leaves only the vertical 0.75 in the vector, which LookAtObject
			// receives as a height above the tracked transform.
			cameraPivot.x = 0;
			cameraPivot.z = 0;
			InGameCamera.LookAtObject(ECameraLookType.LookAtTransform, StrikerBatsman.CricketPlayer.transform, cameraPivot);
			yield return new WaitForSeconds(1.0f);

			// The field of view starts animating one second after the camera is placed, which
			// gives a short still shot before the zoom.
			InGameCamera.AnimateCameraFov(InningsData.CameraFovAnimationCurve, 0.5f, null);
			InGameCamera.EnableDepthOfField(true, StrikerBatsman.CricketPlayer.transform);
		}

		private IEnumerator SelectSideToShow(bool neutral)
		{
			if (!neutral)
			{
				// Random.value lies in [0, 1], so each branch has about a half chance.
				if (Random.value > 0.5f)
				{
					ShowBattingTeam();
				}
				else
				{
					ShowFieldingTeam();
				}
			}
			else
			{
				// In this branch the striker gets the close batsman camera and an idle animation,
				// with no emotion set.
				SetBatsmanCamera();
				StrikerBatsman.SetIdleAnimation(-1);
			}

			yield return new WaitForSeconds(cTimeToEndMatch);
			// Depth of field is switched off before EndAction, so the next state does not keep the
			// blur focused on this scene's player.
			InGameCamera.EnableDepthOfField(false);
			if (EndAction != null)
			{
				EndAction();
			}
		}

		private void SetBatsmanCamera()
		{
			var pivotPoint = StrikerBatsman.CricketPlayer.transform.position;
			// Only the y of the offset is used: the pivot sits 1.5 above the batsman at his own x
			// and z.
			pivotPoint.y = _batsmanCameraOffset.y;
			InGameCamera.SetCameraPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.BatsmanCamera).position, pivotPoint);
			InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, StrikerBatsman.CricketPlayer.transform);
			InGameCamera.SetCameraFov(cCameraFov3);
			InGameCamera.EnableDepthOfField(true, StrikerBatsman.CricketPlayer.transform);
		}

		private void ShowBattingTeam()
		{
			SetBatsmanCamera();
			if (Random.value > 0.5f)
			{
				StrikerBatsman.SetPlayerEmotion(EPlayerEmotionType.Happy, true);
			}
			else
			{
				// This branch moves the striker toward Batsman's position with the CatcherHook
				// move instead of playing the Happy emotion.
				StrikerBatsman.MoveToPosition(Batsman.CricketPlayer.transform.position, Player.EPlayerMoveType.CatcherHook);
			}
		}

		private void ShowFieldingTeam()
		{
			StrikerBatsman.SetPlayerEmotion(EPlayerEmotionType.Happy, true);
			if (Random.value > 0.5f)
			{
				InGameCamera.SetCameraPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.BatsmanCamera).position, GamePlayController.CatcherPlayer.CricketPlayer.transform.position);
				InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, GamePlayController.CatcherPlayer.CricketPlayer.transform);
				// The field of view is computed from the chosen fielder's position, so fielders at
				// different distances from the camera point are framed at a comparable size.
				var category = InGameCamera.CalculateCameraFov(GamePlayController.CatcherPlayer.CricketPlayer.transform.position);
				InGameCamera.SetCameraFov(category);
				InGameCamera.EnableDepthOfField(true, GamePlayController.CatcherPlayer.CricketPlayer.transform);
				GamePlayController.CatcherPlayer.MoveToPosition(FieldCenter, Player.EPlayerMoveType.Catcher);
			}
			else
			{
				InGameCamera.SetCameraPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.BatsmanCamera).position, WicketKeeper.CricketPlayer.transform.position);
				InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, WicketKeeper.CricketPlayer.transform);
				var category = InGameCamera.CalculateCameraFov(WicketKeeper.CricketPlayer.transform.position);
				InGameCamera.SetCameraFov(category);
				InGameCamera.EnableDepthOfField(true, WicketKeeper.CricketPlayer.transform);
				WicketKeeper.MoveToPosition(FieldCenter, Player.EPlayerMoveType.Catcher);
			}
		}
	}
}
