/*
 * Places and aims the in-game camera for the different phases of a delivery: the throw, the hit,
 * the replays and the dismissal states. Stadium camera points are looked up by type in the innings
 * data's list, and the first entry is used when no point of that type exists. For run and boundary
 * replays, the point is instead chosen by how well its direction from the field origin lines up
 * with where the ball ended. Every placement goes through the shared InGameCamera from the innings
 * data.
 */
namespace CricketManager.Game
{
	using System;
    using UnityEngine;

    public class CameraHelper
    {
	    private const float cCameraFov6 = 6f;
	    private const float cCameraFov4 = 4f;
	    private const float cCameraFovCloseUpView = 2.5f;
	    private const float cCameraFov15 = 15f;
	    private const float cCameraFovStandardFov = 60;

	    public enum ECameraFaceDirectionType
        {
            Front,
            Cross,
            Back
        }

        private readonly Transform _cricketBall;
        private readonly InningsResultData _inningsData;
        private readonly ThrowAnimationData _animationData;
        /// <summary>
        /// Look offset above the first wicket used for the live stumped shot.
        /// </summary>
        private readonly Vector3 _wicketOffset = new Vector3(0, 0.75f, 0);
        /// <summary>
        /// Only its y, 1, is used: it sets the height of the look point on the wicket in hit
        /// replays.
        /// </summary>
        private readonly Vector3 _wicketLookOffset = new Vector3(0, 1,0);

        public CameraHelper(InningsResultData inningsResultData, ThrowAnimationData animationData)
        {
            _inningsData = inningsResultData;
            _cricketBall = _inningsData.PlayersData.Ball.BallTransform;
            _animationData = animationData;
        }

        public void SetCameraThrowInitialPosition(ECameraFollowThrowAnimationType followThrowAnimationType)
        {
            // The follow-type argument does not affect the result: the camera always goes to the
            // throw-end point looking at the striker.
            _inningsData.InGameCamera.SetCameraPosition(_inningsData.CameraThrowPointUpEnd.position, _inningsData.PlayersData.StrikerBatsman.CricketPlayer.transform.position);
        }

        public void SetCameraHitInitialPosition(ECameraFollowThrowAnimationType followThrowAnimationType)
        {
            var lookPoint = _inningsData.PlayersData.StrikerBatsman.CricketPlayer.transform.position;
            // The look target is the striker's ground position raised to 0.5, and the look point
            // moves there from the origin over 0.5.
            lookPoint.y = 0.5f;
            _inningsData.InGameCamera.MoveLookPoint(Vector3.zero, lookPoint, 0.5f);
            _inningsData.InGameCamera.AnimateCameraFov(cCameraFov6, 3f, 1.0f);
        }

        public void SetCameraHitReplayInitialPosition(EReplayCameraType replayCameraType, ESpecialMoments specialMoment, Vector3 ballEndPosition)
        {
	        // Defaults used by any moment not handled below: the back wicket camera, the ball as
	        // target, and a field of view of 6.
	        var cameraPosition = GetStadiumCameraPoint(EStadiumCameraTypes.WicketCameraBack).position;
	        var lookPosition = _cricketBall.position;
			var cameraFov = cCameraFov6;

			switch (specialMoment)
            {
                case ESpecialMoments.Runs:
                case ESpecialMoments.Boundary6:
                case ESpecialMoments.Boundary4:
                    // Near-wicket replays pick the point that faces the ball's end position. The
                    // others pick a point whose direction is at right angles to it, for a side
                    // view.
                    var faceType = _animationData.IsReplayCameraNearWicket
                        ? ECameraFaceDirectionType.Front
                        : ECameraFaceDirectionType.Cross;
                    cameraPosition = CalculateCameraPositionForReplay(ballEndPosition, specialMoment, faceType);
                    break;
                case ESpecialMoments.Stumped:
	            case ESpecialMoments.HitWicket:
                    cameraPosition = _animationData.IsReplayCameraNearWicket
                        ? _inningsData.CameraWicketReplayPosition.position
                        : GetStadiumCameraPoint(EStadiumCameraTypes.WicketCameraDirectional).position;
                    // Stumpings and hit wickets aim at the first wicket at a height of 1. The
                    // near-wicket view uses a wide 60° field of view, and the far directional view
                    // uses a tight 2.5°.
                    lookPosition = _inningsData.PlayersData.WicketKeeper.Wicket[0].transform.position;
                    lookPosition.y = _wicketLookOffset.y;
                    _inningsData.InGameCamera.EnableNearWicketCamera(_animationData.IsReplayCameraNearWicket);
                    cameraFov = _animationData.IsReplayCameraNearWicket ? cCameraFovStandardFov : cCameraFovCloseUpView;
                    break;
	            case ESpecialMoments.LegBeforeWicket:
		            var cameraPoint = _animationData.IsReplayCameraNearWicket
			            ? EStadiumCameraTypes.WicketCameraBack
			            : EStadiumCameraTypes.WicketCameraDirectional;
		            cameraPosition = GetStadiumCameraPoint(cameraPoint).position;
		            cameraFov = _animationData.IsReplayCameraNearWicket ? cCameraFov6 : cCameraFov4;
		            break;
	            // Caught keeps the default field of view of 6 and only changes the camera point.
	            case ESpecialMoments.Caught:
		            var eventCamera = _animationData.IsReplayCameraNearWicket
			            ? EStadiumCameraTypes.WicketCameraBack
			            : EStadiumCameraTypes.HitDynamicBack;
		            cameraPosition = GetStadiumCameraPoint(eventCamera).position;
		            break;
	            case ESpecialMoments.Bowled:
		            var eventCameraTwelve = _animationData.IsReplayCameraNearWicket
			            ? EStadiumCameraTypes.HitDynamicBack
			            : EStadiumCameraTypes.HitDynamicLeft;
		            cameraPosition = GetStadiumCameraPoint(eventCameraTwelve).position;
		            cameraFov = cCameraFov4;
		            break;
	            case ESpecialMoments.BatsmanSixtyRunsHit:
		            var eventCameraSixty = _animationData.IsReplayCameraNearWicket
			            ? EStadiumCameraTypes.WicketCameraBack
			            : EStadiumCameraTypes.BatsmanCamera;
		            cameraPosition = GetStadiumCameraPoint(eventCameraSixty).position;
		            cameraFov = cCameraFov4;
		            break;
	            case ESpecialMoments.NoBall:
		            var noBallCamera = _animationData.IsReplayCameraNearWicket
			            ? EStadiumCameraTypes.WicketCameraBack
			            : EStadiumCameraTypes.WicketCameraDirectional;
					cameraPosition = GetStadiumCameraPoint(noBallCamera).position;
		            cameraFov = cCameraFov4;
					break;
            }

            // After the switch the camera always ends up tracking the ball transform, so the look
            // position here only sets the starting pivot.
            _inningsData.InGameCamera.SetCameraPosition(cameraPosition, lookPosition);
            _inningsData.InGameCamera.SetCameraFov(cameraFov);
            _inningsData.InGameCamera.LookAtObject(ECameraLookType.LookAtTransform, _cricketBall);
        }

        public void SetCameraForStumpedState(bool isReplay, Transform wicketTransform)
        {
            if (isReplay)
            {
                // In a replay only depth of field is changed, focused on the given wicket, and the
                // camera keeps its placement.
                _inningsData.InGameCamera.EnableDepthOfField(true, wicketTransform);
            }
            else
            {
                _inningsData.InGameCamera.LookAtObject(ECameraLookType.LookAtTransform, _inningsData.PlayersData.WicketKeeper.Wicket[0].transform, _wicketOffset);
            }
        }

        public void PlaceCameraInHitPosition()
        {
            _inningsData.InGameCamera.SetCameraPosition(GetStadiumCameraPoint(EStadiumCameraTypes.WicketCameraBack).position, _cricketBall.position);
            _inningsData.InGameCamera.SetCameraFov(cCameraFov15);
            _inningsData.InGameCamera.LookAtObject(ECameraLookType.LookAtBall, _cricketBall);
        }

        public void SetCameraForBoundaryState(Vector3 ballDestination, bool isReplay = false)
        {
            if (isReplay)
            {
                // Replays frame both the ball and its destination. Live play uses the fixed
                // back-camera hit shot.
                _inningsData.InGameCamera.ZoomBetweenTwoObjects(_cricketBall, ballDestination);
            }
            else
                PlaceCameraInHitPosition();
        }

        public void SetCameraForCaughtState(bool isReplay, float ballMoveTime, Transform fieldPlayer)
        {
            if (isReplay)
            {
                _inningsData.InGameCamera.ZoomBetweenTwoObjects(_cricketBall, fieldPlayer);
                _inningsData.InGameCamera.EnableDepthOfField(true, _cricketBall);
            }
            else
                PlaceCameraInHitPosition();
        }

        /// <summary>
        /// Returns the stadium camera point whose ground direction from the origin, turned by
        /// faceType, best matches the ground direction from the origin to lookPosition. Example:
        /// the ball ends at (30, 0, 0), so the look direction is (1, 0, 0). With Cross, a point at
        /// (0, 10, -50) has direction (0, 0, -1), which crosses with up to (1, 0, 0). That gives a
        /// dot product of 1, so the point wins if its height passes the filter.
        /// </summary>
        public Vector3 CalculateCameraPositionForReplay(Vector3 lookPosition, ESpecialMoments specialMoment, ECameraFaceDirectionType faceType)
        {
            var result = Vector3.zero;
            lookPosition.y = 0;

            var lookRotationPoint = lookPosition - Vector3.zero;
            lookRotationPoint = lookRotationPoint.normalized;
            // The best score starts at 0, so only points with a positive dot product can win. If
            // none qualifies, or the ball ends exactly at the origin, the result is Vector3.zero.
            var sumMax = 0f;

            // Boundary replays accept only points higher than 5. Runs replays accept only points
            // lower than 5.
            Func<float, bool> checkHeight = cameraHeight => cameraHeight > 5f;
            switch (specialMoment)
            {
                case ESpecialMoments.Runs:
                    checkHeight = cameraHeight => cameraHeight < 5f;
                    break;
            }

            foreach (var stadiumCameraInfo in _inningsData.StadiumCameraPoints)
            {
                var tempPosition = stadiumCameraInfo.CameraPoint.position;
                tempPosition.y = 0f;

                var initialFacingDirection = tempPosition - Vector3.zero;
                switch (faceType)
                {
                    case ECameraFaceDirectionType.Cross:
                        // Crossing with up turns the flat direction 90° in the ground plane.
                        initialFacingDirection = Vector3.Cross(initialFacingDirection, Vector3.up);
                        break;
                    case ECameraFaceDirectionType.Back:
                        initialFacingDirection = -initialFacingDirection;
                        break;
                }

                var finalSum = Vector3.Dot(initialFacingDirection.normalized, lookRotationPoint);
                if (finalSum > sumMax && checkHeight(stadiumCameraInfo.CameraPoint.position.y))
                {
                    sumMax = finalSum;
                    result = stadiumCameraInfo.CameraPoint.position;
                }
            }
            return result;
        }

        public Transform GetStadiumCameraPoint(EStadiumCameraTypes cameraType)
        {
            foreach (var cameraInfo in _inningsData.StadiumCameraPoints)
            {
                if (cameraInfo.CameraType == cameraType)
                {
                    return cameraInfo.CameraPoint;
                }
            }

            // When no point has the requested type, the first entry in the list is returned.
            return _inningsData.StadiumCameraPoints[0].CameraPoint;
        }
    }
}
