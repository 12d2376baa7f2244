/*
 * Sets up the game menu level when it starts. It scales the canvas to the screen, tells
 * GameMenuState the scene has started and gives the state this level's camera. Scenes exposes the
 * state's UI scene list.
 */
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class GameMenuBehaviour : UnityLevelBehaviour<GameMenuState,AppRoot>
    {
        private const int cBatsmanIdleAnimationIndex = 2;

        [SerializeField]
        private CanvasScaler _canvasScaler;
        [SerializeField]
        private Camera _camera;

        public override void OnStart()
        {
            base.OnStart();
            float heightRatio = Screen.height / ParentState.ReferenceScreenSize.y;
            float widthRatio = Screen.width / ParentState.ReferenceScreenSize.x;
            // Taking the larger ratio fills the screen along its tighter side. With ratios of 1.5
            // in height and 1.2 in width, the scale is 1.5.
            float scaleFactor = Mathf.Max(heightRatio, widthRatio);
            _canvasScaler.scaleFactor = scaleFactor;
            ParentState.OnSceneStarted();

            ParentState.LevelOverlayCamera = _camera;
        }

        public override string[] Scenes
        {
            get
            {
                // This list is set in GameMenuState.OnPush.
                return ParentState.StateUIScenes;
            }
        }
    }
}
