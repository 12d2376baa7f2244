/*
 * Each Update advances the current CameraMovement and writes its position, rotation and field of
 * view to the camera. With no movement set, Update leaves the camera unchanged.
 */
namespace CricketManager.Game
{
	using System;
	using UnityEngine;
	public class CameraControl
	{
		public CameraControl(Camera camera)
		{
			if (camera == null)
			{
				throw new ArgumentNullException("camera");
			}
			_camera = camera;
		}

		public void SetMovement(CameraMovement cameraMovement)
		{
			// Replaces any earlier movement. Null stops updates.
			_cameraTransitionMovement = cameraMovement;
		}

		public void Update()
		{
			if (_cameraTransitionMovement != null)
			{
				_cameraTransitionMovement.Update();
				_cameraTransitionMovement.SetCameraParams(_camera);
			}
		}

		private readonly Camera _camera;
		private CameraMovement _cameraTransitionMovement;
	}
}
