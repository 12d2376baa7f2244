/*
 * Bundles the canvas, its scaler, an animation controller, a sounds controller and the screen size
 * into one setup argument. Values are stored exactly as passed, without checks, and nothing
 * outside the class can reassign them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public class InitScrollingData
    {
        public InitScrollingData(Canvas canvas, CanvasScaler scaler, IUiAnimationAlternative animController, ISoundsController soundsController, Vector2 screenSize)
        {
            AnimationController = animController;
            ScreenScaler = scaler;
            ScreenCanvas = canvas;
            ScreenSize = screenSize;
            SoundsController = soundsController;
        }

        public Canvas ScreenCanvas { get; private set; }
        public CanvasScaler ScreenScaler { get; private set; }
        public IUiAnimationAlternative AnimationController { get; private set; }
        public ISoundsController SoundsController { get; private set; }
        public Vector2 ScreenSize { get; private set; }
    }
}
