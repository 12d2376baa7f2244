using System.Linq;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649

namespace CricketManager.Game
{
    /// <summary>
    /// TrainingRootBehaviour provides methods called by UI.
    /// </summary>
    public class TrainingRootBehaviour : UnityLevelBehaviour<TrainingRootState, AppRoot>
    {
        #region Inspector Variables

        /// <summary>
        /// This level camera.
        /// </summary>
        [SerializeField]
        private Camera _camera;

        #endregion

        #region Public Methods

        /// <summary>
        /// An override of MonoBehaviour method - called when component is starting.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            // The serialized camera is replaced by the first camera found among the children, so
            // the inspector value is not used.
            _camera = GetComponentInChildren<Camera>();
            // The scale is set before the state starts switching scenes, so the first screen is
            // laid out at its final size.
            AdaptCanvas();
            ParentState.OnSceneStarted();

            ParentState.LevelOverlayCamera = _camera;
        }      

        /// <summary>
        /// Updates canvas scale for this level.
        /// </summary>
        private void AdaptCanvas()
        {
            var canvasScaler = gameObject.GetComponentInChildren<CanvasScaler>();

            // The larger of the two ratios is used, so the canvas fills the screen on the tighter
            // axis. For a 2160x1080 screen against a 1920x1080 reference, the factors are 1.0 and
            // 1.125, and the scale is 1.125.
            var heightFactor = Screen.height / ParentState.ReferenceScreenSize.y;
            var widthFactor = Screen.width / ParentState.ReferenceScreenSize.x;
            var scaleFactorValue = Mathf.Max(heightFactor, widthFactor);
            canvasScaler.scaleFactor = scaleFactorValue;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Scenes that can be activated by this substate.
        /// </summary>
        public override string[] Scenes
        {
            get
            {
                return ParentState.StateUiScenes;
            }
        }

        #endregion
    }
}
