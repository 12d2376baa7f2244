/*
 * Runs the stadium scene. On start it builds a touch camera controller around the main camera,
 * with a slower rotation speed on Windows, and it exposes its serialized spawn, pivot and level
 * points to the state. MoveCamera flies the camera along a curved path to a stadium section's
 * viewpoint and then re-centres touch control on that section's pivot. CanControlCamera gates both
 * new flights and the per-frame camera update, so input is held off while a flight runs.
 */
using System.Collections;
using PrineFen.Foundation.Unity;
using UnityEngine;
using Object = System.Object;

namespace CricketManager.Game
{
    public class StadiumRootBehaviour : UnityLevelBehaviour<StadiumRootState, AppRoot>
    {
        /// <summary>
        /// 5 on the Windows editor and player, 40 on every other platform.
        /// </summary>
        private const float cCameraPcRotationSpeed = 5.0f;
        private const float cCameraMobileRotationSpeed = 40.0f;
        private const float cCameraMinFov = 20.0f;
        private const float cCameraMaxFov = 40.0f;
        /// <summary>
        /// Passed to the touch movement with the Y limit ahead of the X limit.
        /// </summary>
        private const float cCameraMaxAngleX = 10.0f;
        private const float cCameraMaxAngleY = 5.0f;
        private const string cStadiumMeshesAssetPath = "meshes/prefabs/buildings/stadium";

        [Header("Camera stuff")]
        [SerializeField]
        private Camera _mainCamera;
        [SerializeField]
        private Transform _hospitalPoint;
        [SerializeField]
        private Transform _trainingPoint;
        [SerializeField]
        private Transform _stadiumPoint;
        /// <summary>
        /// Maps seconds since the flight began to the blend between the start and end pose. The
        /// flight stops once one second has passed, so only about the curve's first second is used.
        /// </summary>
        [SerializeField]
        private AnimationCurve _flyAnimationCurve;
        
        [Header("Building levels")]
        [SerializeField]
        private Transform _stadiumSpawnPoint;
        [SerializeField]
        private Transform _hospitalSpawnPoint;
        [SerializeField]
        private Transform _trainingSpawnPoint;
        [SerializeField]
        private Color _upgradeColor;

        [Header("Pivot points")]
        [SerializeField]
        private Transform _stadiumPivotPoint;
        [SerializeField]
        private Transform _hospitalPivotPoint;
        [SerializeField]
        private Transform _trainingPivotPoint;
        [SerializeField]
        private Transform _environmentPivot;
        
        [Header("Building levels points")]
        [SerializeField]
        private Transform[] _stadiumLevelPoints;
        [SerializeField]
        private Transform[] _hospitalLevelPoints;
        [SerializeField]
        private Transform _trainingLevelPoint;
        [SerializeField]
        private GameObject _stadiumGround;
        private CameraTouchMovement _cameraTouchMovement;
        private CameraControl _cameraControl;
        private BezierCurve _cameraBezierCurve;
        
        
        public override string[] Scenes { get { return ParentState.StateUiScenes; } }
        public Transform StadiumSpawnPoint { get { return _stadiumSpawnPoint; } }
        public Transform HospitalSpawnPoint { get { return _hospitalSpawnPoint; } }
        public Transform TrainingSpawnPoint { get { return _trainingSpawnPoint; } }
        public GameObject StadiumGround { get { return _stadiumGround; } }
        public Color UpgradeColor { get { return _upgradeColor; } }
        public Transform[] StadiumLevelPoints { get { return _stadiumLevelPoints; } }
        public Transform[] HospitalLevelPoints { get { return _hospitalLevelPoints; } }
        public Transform TrainingLevelPoint { get { return _trainingLevelPoint; } }
        public Camera Camera { get {return _mainCamera;}}
        /// <summary>
        /// Shared gate: while false, Update does not drive the camera and MoveCamera ignores
        /// requests.
        /// </summary>
        public bool CanControlCamera { get; set; }
        public Transform EnvironmentPivot {
            get { return _environmentPivot; }
        }


        public override void OnStart()
        {
            base.OnStart();
            ParentState.OnSceneStarted(null);
            ParentState.LevelOverlayCamera = _mainCamera;
            
            _cameraControl = new CameraControl(_mainCamera);
            float cameraRotationSpeed = Application.platform == RuntimePlatform.WindowsEditor ||
                                        Application.platform == RuntimePlatform.WindowsPlayer ?
                cCameraPcRotationSpeed : cCameraMobileRotationSpeed;
            _cameraTouchMovement = CameraMovementFabric.CreateTouchMovement(_mainCamera, cCameraMaxAngleY, cCameraMaxAngleX,
                cameraRotationSpeed, cCameraMinFov, cCameraMaxFov);
            _cameraControl.SetMovement(_cameraTouchMovement);
            _cameraTouchMovement.SetCameraPivot(_stadiumPivotPoint.position);
            _cameraBezierCurve = new BezierCurve();

            CanControlCamera = true;
        }
        
        public void MoveCamera(EStadiumSection stadiumSection, System.Action callback = null)
        {
            // A request made during a flight is dropped, and its callback is never invoked.
            if (!CanControlCamera)
            {
                return;
            }
            
            _cameraTouchMovement.CanControlCamera = false;
            var endPoint = _stadiumPoint;
            var sectionPivot = _stadiumPivotPoint.position;
            // Any section other than Training and Hospital keeps the stadium viewpoint and pivot.
            switch (stadiumSection)
            {
                case EStadiumSection.Training:
                    endPoint = _trainingPoint;
                    sectionPivot = _trainingPivotPoint.position;
                    break;
                case EStadiumSection.Hospital:
                    endPoint = _hospitalPoint;
                    sectionPivot = _hospitalPivotPoint.position;
                    break;
            }
            StartCoroutine(ProcessCameraMovement(sectionPivot,
                endPoint.position, callback));
        }
        
        private IEnumerator ProcessCameraMovement(Vector3 sectionPivot,
            Vector3 endPoint, System.Action callback = null)
        {
            // Runs before the first yield, so the gate is already false when MoveCamera returns.
            CanControlCamera = false;

            float lerpDelta = 0.0f;
            float startTime = Time.time;
            var startRotation = _mainCamera.transform.rotation;
            // The end rotation looks from the end point toward the section's pivot.
            var endDirection = sectionPivot - endPoint;
            var endRotation = Quaternion.LookRotation(endDirection.normalized);
            
            var startPos = _mainCamera.transform.position;
            
            var moveDirection = endPoint - startPos;
            var halfDistance = Vector3.Distance(endPoint, startPos) * 0.5f;
            var middlePoint = startPos + (moveDirection.normalized * halfDistance);
            var crossDirection = Vector3.Cross(moveDirection, Vector3.up);
            // The control point sits two units sideways from the midpoint, along the horizontal
            // perpendicular. For a move from (0,0,0) to (10,0,0) the cross product is (0,0,10), so
            // the control point is (5,0,2). For a purely vertical or zero move the cross product
            // is zero, its normalized form is zero, and the path becomes a straight line.
            var bezierPoint = middlePoint +
                (crossDirection.normalized * 2.0f);
            while (lerpDelta < 1.0f)
            {
                // This is elapsed seconds, not a 0 to 1 fraction. The last frame can pass 1.0, and
                // the pose is taken from the curve at that time with no separate snap to endPoint.
                lerpDelta = Time.time - startTime;
                var lerpTime = _flyAnimationCurve.Evaluate(lerpDelta);
                _mainCamera.transform.position = _cameraBezierCurve.
                    GetsBezierPoint(startPos, bezierPoint, endPoint, lerpTime);
                _mainCamera.transform.rotation =
                    Quaternion.Slerp(startRotation, endRotation, lerpTime);
                yield return 0;
            }

            // The callback runs while CanControlCamera is still false, so a MoveCamera call made
            // from inside it returns at once.
            if (callback != null)
            {
                callback();
            }
            
            _cameraTouchMovement.SetCameraPivot(sectionPivot);
            CanControlCamera = true;
            _cameraTouchMovement.CanControlCamera = true;
        }
        
        private void Update()
        {
            // The null check skips frames before OnStart has built the controller.
            if (_cameraControl != null && CanControlCamera)
            {
                _cameraControl.Update();
            }
           
        }
    }
}
