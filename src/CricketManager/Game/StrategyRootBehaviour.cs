/*
 * Sizes two canvases against the parent state's reference screen size, hands its child camera to
 * that state, and forwards button clicks to it. Once the state has waited for its UI scenes, the
 * state calls StartScene.
 */
using UnityEngine;
using UnityEngine.UI;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
	public class StrategyRootBehaviour : UnityLevelBehaviour<StrategyRootState, AppRoot>
	{
		[SerializeField]
		private GameObject _fadingPanel;
		
		[SerializeField]
		private CanvasScaler _canvasScaler;
		
		[SerializeField]
		private CanvasScaler _backgroundCanvasScaler;
		
		[SerializeField]
		private GameObject _backButton;
		
		private Camera _camera;
		
		public override string[] Scenes
		{
			get
			{
				return ParentState.StateUIScenes;
			}
		}
		
		private int _currentSceneIndex = -1;
		
		public override void OnStart ()
		{
			base.OnStart();			
			
			float scale = Screen.height / ParentState.ReferenceScreenSize.y;
			float widthScale = Screen.width / ParentState.ReferenceScreenSize.x;
			
			// The UI canvas takes the smaller ratio so it fits on screen, and the background takes
			// the larger so it covers it. For example, a 1920×1080 reference on a 2560×1080 screen
			// gives ratios 1 and about 1.33.
			_canvasScaler.scaleFactor = Mathf.Min(scale, widthScale);
			_backgroundCanvasScaler.scaleFactor = Mathf.Max(scale, widthScale);
			
			_camera = GetComponentInChildren<Camera>();
			
			ParentState.OnSceneStarted(StartScene);
			
			ParentState.LevelOverlayCamera = _camera;
		}
		
		#region Button Methods
		
		/// <summary>
		/// The index points into ParentState.StateUIScenes, so it must be within that array's
		/// range.
		/// </summary>
		public void OnToggleClicked(int index)
		{
			_currentSceneIndex = index;
			
			ParentState.SoundController.PlayButtonClickSound();
			
			ParentState.SwitchToScene(_currentSceneIndex);
		}
		
		public void OnBackButtonClicked()
		{
			ParentState.SoundController.PlayButtonClickSound();
			
			EndScene();
		}
		
		#endregion
		
		public void StartScene()
		{
		}
		
		void EndScene()
		{
		}
	}
}
