/*
 * Shows a 3D stadium for the stadium sub-scene. Each start calls FadeObject on the shared
 * background with 0, hides the input-lock panel and plays the appear sound. The first start also
 * builds a touch-orbit camera around the stadium pivot and loads stadium prefabs level by level,
 * plus the environment, behind the splash screen. Update drives the camera only while control is
 * enabled. FinishScene disables control, calls FadeObject with 1 and invokes the callback at once.
 */
using System;
using System.Collections;
using PrineFen.Foundation;
using UnityEngine;

namespace CricketManager.Game
{
	public class InformationStadiumBehaviour : CricketSceneBehaviour
	{
        /// <summary>
        /// The PC or mobile speed is picked by platform in ProcessSceneStart.
        /// </summary>
        private const float cCameraPcRotationSpeed = 5f;
        private const float cCameraMobileRotationSpeed = 40f;
        private const float cCameraMinFov = 20f;
        private const float cCameraMaxFov = 40f;
        private const float cCameraMaxAngleX = 10f;
        private const float cCameraMaxAngleY = 5f;

        private const float cBackgroundAnimationTime = 0.25f;

        /// <summary>
        /// Stadium level from which the separate ground object is hidden.
        /// </summary>
        private const int cStadiumLevel8 = 8;

        private const string cStadiumMeshesAssetPath = "meshes/prefabs/buildings/stadium";
        private const string cStadiumEnvironmentName = "Cr_Env_fix4";
        /// <summary>
        /// For example, level 3 yields "Stadium_lvl_3".
        /// </summary>
        private const string cStadiumPrefabNameFormat = "Stadium_lvl_{0}";

        [SerializeField] private GameObject _fadingPanel;

        [SerializeField] private Camera _mainCamera;

        [SerializeField] private Transform _stadiumPivotPoint;
        [SerializeField] private Transform _stadiumRootPoint;
        [SerializeField] private Transform _environmentPivot;

        [Header("Level objects")]
        [SerializeField] private GameObject _stadiumGround;

        /// <summary>
        /// Set in ProcessSceneStart, so FinishScene relies on an earlier start having run.
        /// </summary>
        private InformationStadiumState _parentSubState;

        private CameraTouchMovement _cameraTouchMovement;
        private CameraControl _cameraControl;

        private bool _canControlCamera;
        /// <summary>
        /// Keeps the camera and stadium from being built again when the user returns to this scene.
        /// </summary>
        private bool _sceneStarted;

        public override void FinishScene(Action callback)
        {
            _canControlCamera = false;
            // The callback is not tied to the fade; EndScene invokes it immediately.
            _parentSubState.UiAnimationControllerV2.FadeObject(_parentSubState.BackgroundImage, cBackgroundAnimationTime, 1f, true, null);
            EndScene(callback);
        }

        protected override void ProcessSceneStart(Action callback)
        {
            base.ProcessSceneStart(callback);
            _parentSubState = GetParentState<InformationStadiumState>();

            EnableInputLock(false);
            _parentSubState.UiAnimationControllerV2.FadeObject(_parentSubState.BackgroundImage, cBackgroundAnimationTime, 0f, null);
            _parentSubState.SoundController.PlayWindowAppearSound();
            if (!_sceneStarted)
            {
                _sceneStarted = true;

                // Windows editor and player get 5, every other platform 40; a macOS editor
                // therefore uses 40.
                float rotationSpeed = (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) ? 
                    cCameraPcRotationSpeed : 
                    cCameraMobileRotationSpeed;
                _cameraControl = new CameraControl(_mainCamera);
                _cameraTouchMovement = CameraMovementFabric.CreateTouchMovement(_mainCamera, cCameraMaxAngleY, cCameraMaxAngleX, rotationSpeed, cCameraMinFov, cCameraMaxFov);
                _cameraControl.SetMovement(_cameraTouchMovement);
                _cameraTouchMovement.SetCameraPivot(_stadiumPivotPoint.position);
                // The stadium built is the level from NonUserStadiumInfo.
                StartCoroutine(SetupStadium(_parentSubState.UserGameDataController.UserFinance.NonUserStadiumInfo.Level));
            }
            _canControlCamera = true;
        }

        private void EndScene(Action callback = null)
        {
            if (callback != null)
                callback();
        }

        /// <summary>
        /// True shows the panel as last sibling so it is drawn over and blocks the UI; false hides
        /// it and moves it to first sibling.
        /// </summary>
        private void EnableInputLock(bool enable)
        {
            _fadingPanel.SetActive(enable);
            if (enable)
                _fadingPanel.transform.SetAsLastSibling();
            else
                _fadingPanel.transform.SetAsFirstSibling();
        }

        private IEnumerator SetupStadium(int stadiumLevel)
        {
            _parentSubState.SplashScreen.ShowLevelSplashScreen(null);
            // Clamped to 1–13: level 0 builds one prefab, level 20 builds thirteen.
            stadiumLevel = Mathf.Clamp(stadiumLevel, 1, 13);

            // Levels are cumulative and loaded one after another: level 3 instantiates
            // Stadium_lvl_1, _2 and _3 under the root.
            for (int i = 0; i < stadiumLevel; i++)
            {
                var loadOperation = _parentSubState.ResourcesManager.LoadOperation<GameObject>();
                int stadiumIndex = i + 1;
                string stadiumName = string.Format(cStadiumPrefabNameFormat, stadiumIndex);

                yield return StartCoroutine(loadOperation.GetAsset(cStadiumMeshesAssetPath, stadiumName));

                // A prefab that fails to load is skipped and the loop continues.
                if (loadOperation.LoadedAsset != null)
                {
                    GameObject newStadiumObject = GameObject.Instantiate(loadOperation.LoadedAsset);
                    newStadiumObject.transform.parent = _stadiumRootPoint;
                    newStadiumObject.transform.localPosition = Vector3.zero;
                    newStadiumObject.transform.localEulerAngles = Vector3.zero;
                    newStadiumObject.transform.localScale = Vector3.one;
                }
            }

            // Levels 1–7 keep the ground object; level 8 and above hide it.
            _stadiumGround.SetActive(stadiumLevel < cStadiumLevel8);

            var loadMainLevelOperation = _parentSubState.ResourcesManager.LoadOperation<GameObject>();
            yield return StartCoroutine(loadMainLevelOperation.GetAsset(cStadiumMeshesAssetPath, cStadiumEnvironmentName));

            SetupEnvironment(loadMainLevelOperation.LoadedAsset);
            _parentSubState.SplashScreen.HideLevelSplashScreen();
        }

        private void Update()
        {
            if (_cameraControl != null && _canControlCamera)
                _cameraControl.Update();            
        }

        private void SetupEnvironment(GameObject prefab)
        {
            // Local transform is reset after parenting so the environment sits exactly on its
            // pivot.
            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            go.transform.SetParent(_environmentPivot);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.localEulerAngles = Vector3.zero;
        }
    }
}
