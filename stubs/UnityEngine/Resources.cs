// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;

namespace UnityEngine
{
    // There are no assets: Load returns null, except for art types and data assets, which get a blank
    // placeholder named after the path.
    public static class Resources
    {
        public static Object Load(string path) { return null; }

        public static Object Load(string path, Type systemTypeInstance)
        {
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
            if (placeholder != null) placeholder.name = path;
            return placeholder;
        }

        public static T Load<T>(string path)
        {
            return (T)(object)Load(path, typeof(T));
        }

        public static AsyncOperation UnloadUnusedAssets() { return AsyncOperation.Done(); }

        public static void UnloadAsset(Object assetToUnload) { }
    }
}
