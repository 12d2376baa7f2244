/*
 * Holds one camera pose: position, rotation and field of view. CameraMovement copies this pose
 * onto a Unity camera. UpdateCamera sets all three values together, and outside callers can only
 * change them through it or a subclass.
 */
namespace CricketManager.Game
{
	using UnityEngine;
	public class CameraInterpolator
	{
		public Vector3 Position
		{
			get;
			protected set;
		}

		public Quaternion Rotation
		{
			get;
			protected set;
		}

		public float Fov
		{
			get;
			protected set;
		}

		public float Speed
		{
			get;
			set;
		}

		public void UpdateCamera(Vector3 position, Quaternion rotation, float fov)
		{
			Fov = fov;
			Position = position;
			Rotation = rotation;
		}
	}
}
