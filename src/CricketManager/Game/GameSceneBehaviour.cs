using UnityEngine;
using PrineFen.Foundation.Unity;
using PrineFen.Foundation;

namespace CricketManager.Game
{
	/// <summary>
	/// <c>GameSceneBehaviour</c> represents the behaviour for GameScene (4_Game) in hierarchy, which instantiates and
	/// destroys the gamemode root  
	/// </summary>
	public class GameSceneBehaviour : UnityLevelBehaviour<GameSceneState, AppRoot> {
		/// <summary>
		/// _camera is the default unity camera object
		/// </summary>
		[SerializeField]
		private Camera _camera;

		/// <summary>
		/// StadiumPivotPoint refers to the transform of the stadium
		/// </summary>
		[SerializeField]
		private Transform _stadiumLevelsPivotPoint;

		[SerializeField]
		private Transform _cameraLookPointHolder;

		[Header("Innings data")]
		[SerializeField]
		private InningsResultData _inningsResultData;

		private IUiAnimation _uiAnimationController;
		private ISplashScreen _splashScreen;

		private float _skyboxAngle;
		private const float cMaxSkyboxAngle = 360f;
		private const string cSkyboxRotation = "_Rotation";
		private const float cSkyboxRotationSpeed = 0.5f;
		private const string cSkyboxBundleName = "texture/skybox";
		private const string cSkyboxAssetName = "Blue sky 2";
		private const float ResultAnimationTimerCoeficient = 0.1f;
		private const float ResultAnimationDelayCoeficient = 0.05f;

		#region Overriden methods

		/// <summary>
		/// Overridden method from UnityMonoBehaviour, which is called at Awake of the Unity gameobject.
		/// Sets up the component type.
		/// </summary>
		public override void OnStart() {
			base.OnStart();
			ParentState.SetCamera(_camera);
			_splashScreen = ParentState.SplashScreen;
			_uiAnimationController = ParentState.UiAnimationController;

			_uiAnimationController.SetDefaultTimers(ResultAnimationTimerCoeficient,
				ResultAnimationDelayCoeficient);
			// HideSplashCallback is also called directly right after this. Transitions and the
			// player list are set at once, and may be set again when the splash callback fires.
			_splashScreen.ShowLevelSplashScreen(HideSplashCallback, false);
			HideSplashCallback ();
			// The skybox material loads asynchronously. Until it arrives, Update leaves the
			// current skybox untouched.
			ParentState.ResourcesManager.GetAsset<Material> (cSkyboxBundleName, cSkyboxAssetName, OnSkyboxLoaded); 
		}

		/// <summary>
		/// Called when the back button is pressed
		/// </summary>
		public void OnBackButtonPressed() {
			ParentState.SoundsController.PlayButtonClickSound();
			ParentState.LoadGameMenuState();
		}

		#endregion

		public void Update ()
		{
			// At 0.5 degrees per second, a full turn of the skybox takes 720 seconds. The angle
			// wraps to 0 instead of subtracting 360, so the small remainder past 360 is dropped.
			_skyboxAngle += cSkyboxRotationSpeed * Time.deltaTime;
			if (_skyboxAngle >= cMaxSkyboxAngle) {
				_skyboxAngle = 0f;
			}
			if (RenderSettings.skybox != null) {
				// This changes the shared skybox material, not a copy, so the rotation also shows
				// anywhere else that material is used.
				RenderSettings.skybox.SetFloat (cSkyboxRotation, _skyboxAngle);
			} 
		}

		public override string[] Scenes {
			get {
				return ParentState.StateUiScenes;
			}
		}

		#region Camera

		/// <summary>
		/// DisposeGameModeRoot destroys the root game object of the current gamemode instantiated.
		/// Called from _camera.OutTransitionActions.
		/// </summary>
		public void DisposeGameModeRoot() {
			ParentState.DisposeGameModeRoot();
		}

		#endregion

		private void HideSplashCallback()
		{
			ParentState.SetTransitions (_camera, _cameraLookPointHolder, _inningsResultData);
			ParentState.SetListOfPlayers (_inningsResultData);
		}

		public Transform StadiumLevelsPivotPoint
		{
			get
			{
				return _stadiumLevelsPivotPoint;
			}
		}

		private void OnSkyboxLoaded (Material material)
		{
			RenderSettings.skybox = material;
		}
	}
}
