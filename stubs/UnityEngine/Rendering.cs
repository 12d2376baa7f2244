// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
// Nothing is rendered: renderers, meshes, render textures and particle systems keep their values;
// Graphics.Blit draws nothing; global shader values are kept.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, Default = 7, RFloat = 14, RHalf = 15 }

    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];
        private bool _enabled = true;
        private bool _instanced;

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        /// <summary>
        /// Always false here, unlike Unity, which reports true once any camera renders the object.
        /// </summary>
        public bool isVisible { get { return false; } }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// A zero-size box at the transform's position here, unlike Unity, which encloses the
        /// rendered geometry in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set { _materials = value == null ? new Material[0] : new[] { value }; _instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_materials.Clone(); }
            set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); _instanced = false; }
        }

        // As in Unity, reading material (or materials) gives this renderer its own copies first.
        public Material material
        {
            get
            {
                Instance();
                return _materials.Length > 0 ? _materials[0] : null;
            }
            set
            {
                _materials = value == null ? new Material[0] : new[] { value };
                _instanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                Instance();
                return (Material[])_materials.Clone();
            }
            set
            {
                _materials = value == null ? new Material[0] : (Material[])value.Clone();
                _instanced = true;
            }
        }

        private void Instance()
        {
            if (_instanced) return;
            _instanced = true;
            for (int i = 0; i < _materials.Length; i++)
                if (_materials[i] != null)
                    _materials[i] = new Material(_materials[i]) { name = _materials[i].name + " (Instance)" };
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
    }

    public class MeshFilter : Component
    {
        private Mesh _mesh;

        public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }

        /// <summary>
        /// The getter hands back the shared mesh itself and makes a new empty one only when there
        /// is none. Unity instead gives this filter its own copy of the shared mesh on first read.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (_mesh == null) _mesh = new Mesh();
                return _mesh;
            }
            set { _mesh = value; }
        }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];

        public Mesh() { }

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
        public int vertexCount { get { return _vertices.Length; } }
        /// <summary>
        /// From normals through triangles, this stub keeps and returns the very arrays it is given,
        /// so editing an array read from it changes the mesh. Unity copies these arrays both on get
        /// and on set.
        /// </summary>
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector4[] tangents { get; set; } = new Vector4[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public int[] triangles { get; set; } = new int[0];
        public Bounds bounds { get; set; }

        public void Clear()
        {
            _vertices = new Vector3[0];
            normals = new Vector3[0];
            tangents = new Vector4[0];
            uv = new Vector2[0];
            uv2 = new Vector2[0];
            colors = new Color[0];
            colors32 = new Color32[0];
            triangles = new int[0];
        }

        /// <summary>
        /// These do nothing here, unlike Unity, which computes the bounds from the vertices and the
        /// normals from the triangles.
        /// </summary>
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) : this()
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            _width = width;
            _height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public bool isPowerOfTwo { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool created { get; private set; }

        public static RenderTexture active { get; set; }

        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
        public bool IsCreated() { return created; }
        public void DiscardContents() { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
        public static void Blit(Texture source, Material mat, int pass) { }
    }

    public class ParticleSystem : Component
    {
        private bool _playing;

        public bool isPlaying { get { return _playing; } }
        public bool isStopped { get { return !_playing; } }
        public bool isPaused { get { return false; } }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; } = true;
        public float duration { get { return 5f; } }
        public float time { get; set; }
        /// <summary>
        /// No particles ever exist here: Emit adds none, and IsAlive follows only the play flag.
        /// Unity counts live particles.
        /// </summary>
        public int particleCount { get { return 0; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { _playing = true; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { _playing = false; }
        /// <summary>
        /// Pausing simply stops here, so isPaused stays false and isStopped turns true. In Unity a
        /// paused system reports isPaused true and isStopped false.
        /// </summary>
        public void Pause() { _playing = false; }
        public void Clear() { }
        public void Simulate(float t) { }
        public void Emit(int count) { }
        public bool IsAlive() { return _playing; }
    }
}
