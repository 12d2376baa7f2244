/*
 * Scene behaviour for the start menu. On start it scales the UI canvas to the screen against a
 * 2048x1536 reference, tells the parent state the scene has started and hands it the overlay
 * camera. Its list of UI scenes is taken from the parent state.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    public class StartMenuSceneBehaviour : UnityLevelBehaviour<StartMenuSceneState, AppRoot>
    {
        #region Fields

        [SerializeField]
        private Camera _camera;

        private readonly Vector2 _referenceResolution = new Vector2(2048, 1536);

        #endregion

        #region Behaviour Implementation

        public override void OnStart()
        {
            base.OnStart();
            AdaptCanvas();

            ParentState.OnSceneStarted();
            ParentState.LevelOverlayCamera = _camera;
        }

        /// <summary>
        /// Scale is the larger of the two axis ratios, so the canvas fills the wider dimension.
        /// Screen 1024x768 gives 0.5 and 0.5, so 0.5. Screen 2048x1152 gives a height ratio of 0.75
        /// and a width ratio of 1.0, so 1.0.
        /// </summary>
        private void AdaptCanvas()
        {
            var scaler = gameObject.GetComponentInChildren<CanvasScaler>();

            float scaleHeight = Screen.height / _referenceResolution.y;
            float scaleWidth = Screen.width / _referenceResolution.x;

            float scaleFactor = Mathf.Max(scaleHeight, scaleWidth);
            scaler.scaleFactor = scaleFactor;
        }

        #endregion

        #region Properies

        public override string[] Scenes
        {
            get { return ParentState.StateUiScenes; }
        }

        #endregion
    }
}
