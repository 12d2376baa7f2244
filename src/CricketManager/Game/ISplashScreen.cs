/*
 * Declares the contract for two overlays, a level splash and a scene splash, each with its own
 * show and hide methods and an active flag. It also declares a hint overlay whose texts are
 * supplied separately through InitializeHintText. Completion callbacks are optional throughout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CricketManager.Game
{
    public interface ISplashScreen
    {
        void Initialize(Canvas canvas, GameObject fadingPanel, Image image, RawImage background, Texture[] backgroundSprites, Text text, Image hintBg, Text hintText, IResourcesManager resourcesManager);

        void ShowHintScreen(bool enableBg);

        void ShowLevelSplashScreen(System.Action callback = null, bool showStadiumBg = false);

        /// <summary>
        /// Unlike the other show and hide calls, this one takes two optional callbacks, one named
        /// for before execution and one for after.
        /// </summary>
        void HideLevelSplashScreen(System.Action callbackBeforeExecution = null, System.Action callbackAfterExecution = null);

        void ShowSceneSplashScreen(string text = "", System.Action callback = null);

        void HideSceneSplashScreen(System.Action callback = null);

        void InitializeHintText(string[] hints);

        bool IsSceneSplashScreenActive { get; }

        bool IsLevelSplashScreenActive { get; }
    }
}
