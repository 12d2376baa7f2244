/*
 * Serializable pairing of a camera type and a transform, set in the Unity inspector; code can read
 * both through getters but cannot set them.
 */
namespace CricketManager.Game
{
    using UnityEngine;

    [System.Serializable]
    public class StadiumCameraInfo
    {
        [SerializeField]
        private EStadiumCameraTypes _cameraType;

        [SerializeField]
        private Transform _cameraPoint;

        public EStadiumCameraTypes CameraType
        {
            get { return _cameraType; }
        }

        public Transform CameraPoint
        {
            get { return _cameraPoint; }
        }
    }
}
