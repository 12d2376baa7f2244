// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;

namespace UnityEngine
{
    // There are no assets: Load gives a blank placeholder of the type asked, named after the path
    // (a prefab, art, a data asset), or null for other types.
    public static class Resources
    {
        public static Object Load(string path) { return null; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return Blank(systemTypeInstance, path);
        }

        internal static Object Blank(Type systemTypeInstance, string path)
        {
            if (systemTypeInstance == typeof(GameObject))
                return LevelLoader.BlankPrefab(AssetName(path));
            Object placeholder = null;
            if (systemTypeInstance == typeof(Sprite))
                placeholder = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
            else if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
                placeholder = new Texture2D(1, 1);
            else if (systemTypeInstance == typeof(Material))
                placeholder = new Material(Shader.Find("Standard"));
            else if (systemTypeInstance == typeof(AudioClip))
                placeholder = new AudioClip();
            else if (typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) && !systemTypeInstance.IsAbstract)
                placeholder = LevelLoader.BlankAsset(systemTypeInstance);
            if (placeholder != null) placeholder.name = AssetName(path);
            return placeholder;
        }

        // An asset is named without its folders, as in Unity.
        private static string AssetName(string path)
        {
            return path == null ? string.Empty : path.Substring(path.LastIndexOf('/') + 1);
        }

        public static T Load<T>(string path)
        {
            return (T)(object)Load(path, typeof(T));
        }

        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }

        public static void UnloadAsset(Object assetToUnload) { }
    }
}
