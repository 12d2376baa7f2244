/*
 * Runs the training scene state. On push it registers two sub-states keyed by scene name. When the
 * scene starts it polls until every UI scene can be looked up, then hides the splash screen,
 * fades, and switches to the training sub-scene. Each Update drives the camera when enabled and
 * turns a held single touch on a tent into a camera move. OnPush must run before OnSceneStarted,
 * because the scene list it sets is what the wait loop checks.
 */
using PrineFen.Foundation;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CricketManager.Game
{
	public class TrainingSceneState : CricketManagerState, ISubSceneSwitcher
	{
		private const string cTrainingSceneSceneName = "TrainingScene";
		private const string cTrainingSceneName = "Training";
		private const string cTrainingTentTag = "TrainingTent";
		private const float cCameraInterpolationSpeed = 0.3f;
		private const float cFadingAnimationTime = 2f;

		private Dictionary<string, KeyValuePair<Type, object[]>> _subStates;
		private string _currentUiScene;
		private ISplashScreen _splashScreen;

		private CameraTouchMovement _cameraTouchMovement;
		private CameraControl _cameraControl;
		private Camera _mainCamera;
		private bool _canControlCamera;

		/// <summary>
		/// Both vectors, with the 0.3 interpolation speed, are handed to the touch-movement factory
		/// in SetCameraControl.
		/// </summary>
		private readonly Vector3 _startVector = new Vector3(-30f, 25f, -95f);
		private readonly Vector3 _endVector = new Vector3(25f, 25f, -30f);

		public IUiAnimationAlternative UiAnimationController { get; private set; }

		public IUserSettings UserSettings { get; private set; }
		public string[] StateUiScenes { get; private set; }
		public override string Name { get { return cTrainingSceneName; } }
		public IPdaStateSwitcher ParentStateSwitcher { get; private set; }
		public IUserGameData UserGameDataController { get; private set; }
		public Camera LevelOverlayCamera { get; private set; }

		public TrainingSceneState()
		{
		}

		/// <summary>
		/// Call this before enabling camera control through SendParams, because tent selection
		/// raycasts from _mainCamera and Update only drives _cameraControl once it exists.
		/// </summary>
		public void SetCameraControl(Camera cam)
		{
			_mainCamera = cam;
			_cameraControl = new CameraControl(cam);
			_cameraTouchMovement = CameraMovementFabric.CreateTouchMovement(cCameraInterpolationSpeed, _startVector, _endVector, cam);
			_cameraControl.SetMovement(_cameraTouchMovement);
		}

		/// <summary>
		/// The first argument must be a bool; it gates both the camera update and tent selection.
		/// </summary>
		public void SendParams(params object[] objs)
		{
			_canControlCamera = (bool)objs[0];
		}

		/// <summary>
		/// Index 0 is the training scene and index 1 is Settings, matching the array built in
		/// OnPush.
		/// </summary>
		public void SwitchToScene(int sceneIndex) { SwitchToScene(StateUiScenes[sceneIndex]); }
		public void SwitchToPreviousScene() { }

		public void OnSceneStarted()
		{
			CheckScene(() =>
				{
					_splashScreen.HideLevelSplashScreen(
						() => ShowFadingScreenEffect(true, cFadingAnimationTime, () => SwitchToScene(cTrainingSceneSceneName)));
				});
		}

		public void SetGameMenuVariables(Camera mainCamera)
		{
			LevelOverlayCamera = mainCamera;
		}

		/// <summary>
		/// The blend factor grows by 1.5 × deltaTime each frame. At 60 fps that is about 0.025 per
		/// frame, so the move takes roughly 40 frames (about 0.67 s), followed by a one-second
		/// wait.
		/// </summary>
		public IEnumerator MoveCameraToObj(GameObject dummy, Camera mainCamera, string stateName)
		{
			var currDistanceValue = 0f;
			var endpoint = dummy.transform.position;
			var oldCameraPos = mainCamera.transform.position;
			var endPointRot = dummy.transform.rotation;
			var oldCameraRot = mainCamera.transform.rotation;

			while (currDistanceValue <= 1)
			{
				var cameraPos = Vector3.Lerp(oldCameraPos, endpoint, currDistanceValue);
				var currCameraRot = Quaternion.Lerp(oldCameraRot, endPointRot, currDistanceValue);
				mainCamera.transform.position = cameraPos;
				mainCamera.transform.rotation = currCameraRot;
				const float speed = 1.5f;
				currDistanceValue += speed * Time.deltaTime;
				yield return null;
			}
			yield return new WaitForSeconds(1f);
		}

		public void Update()
		{
			if (_canControlCamera && _cameraControl != null)
				_cameraControl.Update();

			CheckTrainingTentSelection();
		}

		#region init dependencies
		protected override void OnInitDependencies()
		{
			base.OnInitDependencies();
			ParentStateSwitcher = _stateManager;
			UserSettings = ResolveDependency<IUserSettings>();
			UserGameDataController = ResolveDependency<IUserGameData>();
			_splashScreen = ResolveDependency<ISplashScreen>();
			UiAnimationController = ResolveDependency<IUiAnimationAlternative>();
		}
		#endregion

		#region ISubSceneSwitcher implementation
		/// <summary>
		/// The sub-state argument arrays capture UiAnimationController now, so OnInitDependencies
		/// must already have resolved it.
		/// </summary>
		protected override void OnPush(object[] args)
		{
			base.OnPush(args);
			StateUiScenes = new[] { cTrainingSceneSceneName, "Settings" };

			_subStates = new Dictionary<string, KeyValuePair<Type, object[]>>();
			AddSubState("Settings", typeof(SettingsState), this, UiAnimationController, cTrainingSceneSceneName, string.Empty);
			AddSubState(cTrainingSceneSceneName, typeof(TrainingState), this, UiAnimationController);
		}

		public void SwitchToScene(string sceneName, params object[] args)
		{
			// Switching to the active scene again is ignored, so its sub-state is not re-entered.
			if (_currentUiScene == sceneName)
				return;

			// On the first switch no scene is active yet, so nothing is deactivated.
			if (!string.IsNullOrEmpty(_currentUiScene))
			{
				var currScreen = SceneManager.GetScene(_currentUiScene);
				currScreen.SetActive(false);
			}

			// Throws KeyNotFoundException for a scene name not registered in OnPush.
			_substateManager.SetState(_subStates[sceneName].Key, _subStates[sceneName].Value);

			var newScreen = SceneManager.GetScene(sceneName);
			newScreen.SetActive(true);
			_currentUiScene = sceneName;
		}
		#endregion

		private void CheckTrainingTentSelection()
		{
			// Only one-finger touches count. Requiring the Stationary phase means a drag, which
			// the camera movement handles, does not select a tent.
			if (Input.touchCount == 1)
			{
				var touch = Input.GetTouch(0);
				if (touch.phase != TouchPhase.Stationary) return;
				FindSelectedTent(touch.position);
			}
		}

		private void FindSelectedTent(Vector3 position)
		{
			if (!_canControlCamera) return;
			RaycastHit hit;
			var ray = _mainCamera.ScreenPointToRay(position);

			if (!Physics.Raycast(ray, out hit)) return;
			// The tag check applies only to the nearest collider hit, so anything in front of a
			// tent blocks its selection.
			if (hit.collider.gameObject.tag != cTrainingTentTag) return;

			StartCoroutine(_cameraTouchMovement.MoveCameraToSelectedPoint(hit.collider.transform.position));
		}

		private void AddSubState(string sceneName, Type stateType, params object[] args)
		{
			// Dictionary.Add throws if the same scene name is registered twice.
			_subStates.Add(sceneName, new KeyValuePair<Type, object[]>(stateType, args));
		}

		private void CheckScene(Action callback)
		{
			StartCoroutine(SceneLoadingWaiter(callback, StateUiScenes));
		}

		/// <summary>
		/// The loop yields at least once even when every scene is found at once, so the callback
		/// runs no earlier than the next frame.
		/// </summary>
		private IEnumerator SceneLoadingWaiter(Action callback, params string[] scenes)
		{
			var loaded = false;

			while (!loaded)
			{
				loaded = true;

				foreach (var s in scenes)
				{
					if (SceneManager.GetScene(s) == null)
					{
						loaded = false;
					}
				}

				yield return null;
			}

			callback();
		}
	}
}
