// The start, as the Unity player does it: this is the engine's part and no more. Unity builds the
// first scene from its file; there is no scene file here, so this builds the objects of the first
// scene that the game's code looks up, with blank placeholders for their serialized fields.
using System.Reflection;
using CricketManager.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class FirstScene
    {
        /// <summary>
        /// The app root with the children its code finds by type or name (the splash canvas, the
        /// no-internet canvas, the maintenance window; the analytics reference is its serialized
        /// field) and the scene's start loader. The app root wakes last, as the scene's root.
        /// </summary>
        public static AppRoot Load()
        {
            GameObject root = LevelLoader.BuildSceneObject("AppRoot", null, false, typeof(AppRoot));
            GameObject splash = LevelLoader.BuildSceneObject("SplashCanvas", root.transform, true,
                typeof(Canvas), typeof(CanvasScaler), typeof(CanvasGroup), typeof(SpriteHolder));
            // The splash's art: a plain and a stadium background.
            SetField(splash.GetComponent<SpriteHolder>(), "_bgTextures", new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) });
            LevelLoader.BuildSceneObject("NoInternetCanvas", root.transform, true, typeof(Canvas));
            LevelLoader.BuildSceneObject("MaintenanceWarningWindow", root.transform, false, typeof(MaintenanceWarningWindow));
            LevelLoader.BuildSceneObject("ApplicationStartLoader", null, true, typeof(ApplicationStartLoader));

            root.SetActive(true);
            return root.GetComponent<AppRoot>();
        }

        private const BindingFlags cFields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, cFields).SetValue(target, value);
        }
    }
}
