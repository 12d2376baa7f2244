using UnityEngine;
using Image = UnityEngine.UI.Image;

namespace CricketManager.Game
{
    /// <summary>
    /// Level behaviour for the login scene. On start it finds its camera, scales the child canvas
    /// to the screen, tells the parent state that the scene started and hands it the camera as the
    /// overlay camera.
    /// </summary>
    public class LoginSceneBehaviour : PrineFen.Foundation.Unity.UnityLevelBehaviour<LoginSceneState, AppRoot>
    {
        [SerializeField]
        private Camera _camera;

        public override void OnStart()
        {
            base.OnStart();

            _camera = GetComponentInChildren<Camera>();

            AdaptCanvas();
            ParentState.OnSceneStarted();
            ParentState.LevelOverlayCamera = _camera;
        }

        private void AdaptCanvas()
        {
            var scaler = gameObject.GetComponentInChildren<UnityEngine.UI.CanvasScaler>();
   
            // The scale factor is the larger screen-to-reference ratio. A 2560x1080 screen against
            // a 1920x1080 reference gives max(1.0, 1.333) = 1.333.
            var hRatio = Screen.height/ParentState.ReferenceScreenSize.y;
            var wRatio = Screen.width/ ParentState.ReferenceScreenSize.x;
            var ratio = Mathf.Max(hRatio, wRatio);

            scaler.scaleFactor = ratio;
        }

        /// <summary>
        /// The UI scenes to load come from the parent state's list.
        /// </summary>
        public override string[] Scenes
        {
            get { return ParentState.StateUiScenes; }
        }
    }
}
