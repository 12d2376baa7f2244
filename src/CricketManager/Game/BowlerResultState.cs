/*
 * Resets every player to their start pose and idle animation, then frames the bowler with a close
 * wicket camera and a sad emotion. After 3 seconds it calls EndAction, while GetStateDuration
 * reports 3.32 seconds.
 */
namespace CricketManager.Game
{
	using System.Collections;
	using UnityEngine;

	public class BowlerResultState : SpecialMomentRootState
	{
		private const string cAnimatorIdleTree = "Idle Tree";
		private const float cTimeToEndMatch = 3f;
		private const float cStateDuration = 3.32f;
		private const float cPlayerOffsetY = 1.75f;
		private const float cCameraFov = 3f;

		public override void Initialize(params object[] args)
		{
			base.Initialize(args);

			SetInitialParameters();
			CommonRoot.ExecuteCoroutine(ShowBowler());
		}

		public override float GetStateDuration()
		{
			return cStateDuration;
		}

		private void SetInitialParameters()
		{
			// A 60° field of view is applied first, and ShowBowler narrows it to 3 right away, in
			// the same frame.
			InGameCamera.SetCameraFov(60);
			foreach (var player in InningsData.PlayersData.Players)
			{
				player.ResetPlayer();
				// Restarting the idle tree at normalized time 0 drops any animation left over from
				// the previous state, so every player starts this state from the same pose.
				player.PlayerAnimator.Play(cAnimatorIdleTree, 0, 0);
				player.CricketPlayer.transform.position = player.StartPosition.Position;
				player.CricketPlayer.transform.rotation = player.StartPosition.Rotation;
			}
		}

		private IEnumerator ShowBowler()
		{
			var pivotPoint = Bowler.CricketPlayer.transform.position;
			// The pivot uses the bowler's x and z at a height of 1.75, so the camera aims near his
			// head.
			pivotPoint.y = cPlayerOffsetY;
			InGameCamera.SetCameraPosition(CameraHelper.GetStadiumCameraPoint(EStadiumCameraTypes.WicketCameraDirectional).position, pivotPoint);
			InGameCamera.LookAtObject(ECameraLookType.LookAtPlayer, Bowler.CricketPlayer.transform);
			InGameCamera.SetCameraFov(cCameraFov);
			InGameCamera.EnableDepthOfField(true, Bowler.CricketPlayer.transform);
			Bowler.SetPlayerEmotion(EPlayerEmotionType.Sad, true);

			yield return new WaitForSeconds(cTimeToEndMatch);
			if (EndAction != null)
			{
				EndAction();
			}
		}
	}
}
