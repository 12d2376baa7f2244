/*
 * Builds camera controllers, giving each its own new CameraInterpolator. The first touch variant
 * sets the interpolator speed from interpolationSpeed and takes position bounds. The orbiting
 * variant uses rotationSpeed both as the interpolator speed and as the orbit rate. The in-game
 * camera gets an interpolator with default settings.
 */
using UnityEngine;

namespace CricketManager.Game
{
	public static class CameraMovementFabric
	{
		private const float cCameraMinFov = 20.0f;
		private const float cCameraMaxFov = 60.0f;

		public static CameraTouchMovement CreateTouchMovement(float interpolationSpeed, Vector3 startPos, Vector3 endPos,
			Camera cam)
		{
			CameraInterpolator interpolator = new CameraInterpolator {Speed = interpolationSpeed};
			CameraTouchMovement touchMovement = new CameraTouchMovement(interpolator, startPos, endPos, cam);

			return touchMovement;
		}

		/// <summary>
		/// minFov and maxFov default to 20 and 60, the same values as CameraTouchMovement's own
		/// field defaults.
		/// </summary>
		public static CameraTouchMovement CreateTouchMovement(Camera cam, float maxAngleY, float maxAngleX,
			float rotationSpeed, float minFov = cCameraMinFov, float maxFov = cCameraMaxFov)
		{
			CameraInterpolator interpolator = new CameraInterpolator {Speed = rotationSpeed};
			CameraTouchMovement touchMovement =
				new CameraTouchMovement(interpolator, cam, maxAngleY, maxAngleX, rotationSpeed, minFov, maxFov);

			return touchMovement;
		}

		public static InGameCamera CreateInGameCamera(Camera cam, Camera nearWicketCamera, Transform lookPointHolder,
			ICommonRoot commonRoot)
		{
			CameraInterpolator cameraInterpolator = new CameraInterpolator();
			InGameCamera inGameCamera =
				new InGameCamera(cameraInterpolator, cam, nearWicketCamera, lookPointHolder, commonRoot);

			return inGameCamera;
		}
	}
}
