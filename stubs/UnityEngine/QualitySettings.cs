// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int _level;

        public static int GetQualityLevel() { return _level; }
        public static void SetQualityLevel(int index) { _level = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { _level = index; }
    }

    // Text layout without fonts: a glyph is half the font size wide.
    public class TextGenerator
    {
        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            return string.IsNullOrEmpty(str) ? 0f : str.Length * settings.fontSize * 0.5f;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            return settings.fontSize;
        }
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public Vector2 generationExtents;
    }
}
