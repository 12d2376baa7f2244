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

    // A texture keeps its pixels in memory: LoadImage decodes PNG files (8-bit, not interlaced;
    // other data keeps its bytes and leaves the pixels as they were), SetPixels/GetPixel* work on
    // them, and EncodeToPNG writes them (or gives back the loaded file while it is unchanged).
    public class Texture2D : Texture
    {
        private byte[] _data;
        private Color32[] _pixels;

        public Texture2D(int width, int height) { _width = width; _height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
        /// <summary>
        /// This is always 1, where Unity reports the real mip level count of a texture created with
        /// mipmaps.
        /// </summary>
        public int mipmapCount { get { return 1; } }

        private Color32[] Pixels
        {
            get
            {
                int count = System.Math.Max(0, _width) * System.Math.Max(0, _height);
                if (_pixels == null || _pixels.Length != count) _pixels = new Color32[count];
                return _pixels;
            }
        }

        private void Changed() { _data = null; }

        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        /// <summary>
        /// This returns true for any non-empty data, even bytes it cannot decode, whereas Unity
        /// returns false when the data is not a PNG or JPG image. markNonReadable is ignored here,
        /// while in Unity it makes later pixel reads fail.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            int w, h;
            Color32[] decoded;
            if (PngCodec.TryDecode(data, out w, out h, out decoded))
            {
                _width = w;
                _height = h;
                _pixels = decoded;
            }
            else if (PngCodec.TryReadSize(data, out w, out h))
            {
                _width = w;
                _height = h;
                _pixels = null;
            }
            _data = data;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            if (_data != null && PngCodec.IsPng(_data)) return _data;
            return PngCodec.Encode(_width, _height, Pixels);
        }

        /// <summary>
        /// Apply does nothing here, where Unity uploads the changed pixels to the GPU.
        /// makeNoLongerReadable is also ignored, while in Unity it drops the readable copy so that
        /// later pixel calls fail.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height)
        {
            _width = width;
            _height = height;
            _pixels = null;
            Changed();
            return true;
        }

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            this.format = format;
            return Resize(width, height);
        }

        private int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % _width) + _width) % _width;
                y = ((y % _height) + _height) % _height;
            }
            else
            {
                x = Mathf.Clamp(x, 0, _width - 1);
                y = Mathf.Clamp(y, 0, _height - 1);
            }
            return y * _width + x;
        }

        public Color GetPixel(int x, int y)
        {
            if (_width <= 0 || _height <= 0) return new Color(0f, 0f, 0f, 0f);
            return Pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= _width || y >= _height) return;
            Pixels[y * _width + x] = color;
            Changed();
        }

        // Bilinear sample at (u, v) in 0..1 (texel centres at (i + 0.5) / size).
        public Color GetPixelBilinear(float u, float v)
        {
            if (_width <= 0 || _height <= 0) return new Color(0f, 0f, 0f, 0f);
            float x = u * _width - 0.5f;
            float y = v * _height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            Color c00 = GetPixel(x0, y0), c10 = GetPixel(x0 + 1, y0);
            Color c01 = GetPixel(x0, y0 + 1), c11 = GetPixel(x0 + 1, y0 + 1);
            return Color.Lerp(Color.Lerp(c00, c10, fx), Color.Lerp(c01, c11, fx), fy);
        }

        public Color[] GetPixels()
        {
            Color32[] source = Pixels;
            Color[] result = new Color[source.Length];
            for (int i = 0; i < source.Length; i++) result[i] = source[i];
            return result;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = GetPixel(x + i, y + j);
            return result;
        }

        public Color32[] GetPixels32() { return (Color32[])Pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors == null) throw new System.ArgumentNullException("colors");
            Color32[] target = Pixels;
            if (colors.Length < target.Length) throw new System.ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < target.Length; i++) target[i] = colors[i];
            Changed();
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null) throw new System.ArgumentNullException("colors");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    SetPixel(x + i, y + j, colors[j * blockWidth + i]);
            Changed();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors == null) throw new System.ArgumentNullException("colors");
            Color32[] target = Pixels;
            if (colors.Length < target.Length) throw new System.ArgumentException("Array size must be at least width*height");
            System.Array.Copy(colors, target, target.Length);
            Changed();
        }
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
        private static readonly System.Collections.Generic.Dictionary<string, object> Globals = new System.Collections.Generic.Dictionary<string, object>();

        private Shader() { }

        // Every shader name is found: a blank shader of that name.
        public static Shader Find(string name) { return new Shader { name = name }; }

        /// <summary>
        /// This is always true, unlike Unity, which reports whether the shader can run on the
        /// current graphics hardware.
        /// </summary>
        public bool isSupported { get { return true; } }

        public static int PropertyToID(string name) { return Animator.StringToHash(name); }

        // Global values are kept (nothing reads them but the project).
        public static void SetGlobalFloat(string name, float value) { Globals[name] = value; }
        public static void SetGlobalInt(string name, int value) { Globals[name] = (float)value; }
        public static void SetGlobalColor(string name, Color value) { Globals[name] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { Globals[name] = value; }
        public static void SetGlobalTexture(string name, Texture value) { Globals[name] = value; }

        public static float GetGlobalFloat(string name)
        {
            object v;
            return Globals.TryGetValue(name, out v) && v is float ? (float)v : 0f;
        }

        public static Texture GetGlobalTexture(string name)
        {
            object v;
            return Globals.TryGetValue(name, out v) ? v as Texture : null;
        }
    }

    // A material keeps its shader and property values; nothing is drawn with it.
    public class Material : Object
    {
        private System.Collections.Generic.Dictionary<string, object> _values = new System.Collections.Generic.Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (System.Collections.Generic.KeyValuePair<string, object> p in source._values) _values[p.Key] = p.Value;
            renderQueue = source.renderQueue;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public string[] shaderKeywords { get; set; } = new string[0];

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        private T Get<T>(string key, T fallback)
        {
            object v;
            return key != null && _values.TryGetValue(key, out v) && v is T ? (T)v : fallback;
        }

        /// <summary>
        /// This is true only for names given a value through a setter on this material. Unity
        /// instead asks the shader whether it declares the property.
        /// </summary>
        public bool HasProperty(string name) { return name != null && _values.ContainsKey(name); }

        public void SetColor(string name, Color value) { _values[name] = value; }
        public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f)); }
        public void SetFloat(string name, float value) { _values[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetInt(string name, int value) { _values[name] = (float)value; }
        public int GetInt(string name) { return (int)Get(name, 0f); }
        public void SetVector(string name, Vector4 value) { _values[name] = value; }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public void SetTexture(string name, Texture value) { _values[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 value) { _values[name + "_ST.offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }
        public void SetTextureScale(string name, Vector2 value) { _values[name + "_ST.scale"] = value; }
        public Vector2 GetTextureScale(string name) { return Get(name + "_ST.scale", Vector2.one); }
        /// <summary>
        /// Both methods do nothing, so shaderKeywords never changes. In Unity they add the keyword
        /// to that list or remove it.
        /// </summary>
        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
        // Instantiate: the copy gets its own property values.
        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy._values = new System.Collections.Generic.Dictionary<string, object>(_values);
            return copy;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (System.Collections.Generic.KeyValuePair<string, object> p in mat._values) _values[p.Key] = p.Value;
        }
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
        /// <summary>
        /// This is always 0, where Unity gives the clip's length in seconds.
        /// </summary>
        public float length { get { return 0f; } }
    }
}
