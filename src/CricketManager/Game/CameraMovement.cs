/*
 * Base for camera movements run by CameraControl, which calls Update and then SetCameraParams once
 * per frame. The base Update does nothing, so a movement only changes the camera when it updates
 * its interpolator. SetCameraParams copies the interpolator's position, rotation and field of view
 * onto the camera, and subclasses set Finished.
 */
namespace CricketManager.Game
{
    using UnityEngine;

    public abstract class CameraMovement
    {
        public CameraMovement(CameraInterpolator interpolator)
        {
            Interpolator = interpolator;
        }
        
        public virtual void Update()
        {
        }

        public void SetCameraParams(Camera camera)
        {
	        camera.transform.position = Interpolator.Position;
	        camera.transform.rotation = Interpolator.Rotation;
			camera.fieldOfView = Interpolator.Fov;
        }

        protected CameraInterpolator Interpolator { get; set; }
        public bool Finished { get; protected set; }

    }
}
