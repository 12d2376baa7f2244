// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
// Art assets keep their values only; nothing is drawn or played.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int _width, _height;
        internal Texture() { }
        public virtual int width { get { return _width; } set { _width = value; } }
        public virtual int height { get { return _height; } set { _height = value; } }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, DXT1 = 10, DXT5 = 12, PVRTC_RGBA4 = 33 }

    // The pixels are not decoded: a loaded image keeps its file bytes and its size.
    public class Texture2D : Texture
    {
        private byte[] _data;

        public Texture2D(int width, int height) { _width = width; _height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        // Takes the size from a PNG header; other data loads with its size unchanged.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            _data = data;
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                _width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                _height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }

        public byte[] EncodeToPNG() { return _data ?? new byte[0]; }
    }

    public sealed class Cubemap : Texture
    {
        internal Cubemap() { }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public sealed class Shader : Object
    {
        private Shader() { }

        // Every shader name is found: a blank shader of that name.
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public class TextAsset : Object
    {
        private readonly string _text;
        public TextAsset() : this(string.Empty) { }
        public TextAsset(string text) { _text = text ?? string.Empty; }
        public string text { get { return _text; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(_text); } }
        public override string ToString() { return _text; }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get { return 0f; } }
    }
}
