// Stand-in for the Unity engine (UnityEngine.UI): only the members the project uses.
// Graphics keep their values; nothing is drawn. Rebuild(CanvasUpdate.PreRender) builds the
// graphic's mesh into a VertexHelper (OnPopulateMesh, then the mesh effects on its object), as
// the canvas would before drawing; nothing calls it on its own.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5
    }

    public interface ICanvasElement
    {
        Transform transform { get; }
        void Rebuild(CanvasUpdate executing);
        void LayoutComplete();
        void GraphicUpdateComplete();
        bool IsDestroyed();
    }

    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        public virtual Color color { get; set; } = Color.white;
        private Material _material;
        private static Material _defaultMaterial;

        // As in Unity: without a material of its own, the shared default UI material.
        public virtual Material material { get { return _material ?? defaultMaterial; } set { _material = value; } }
        public virtual Material defaultMaterial { get { return _defaultMaterial ?? (_defaultMaterial = new Material(Shader.Find("UI/Default"))); } }
        public virtual Material materialForRendering { get { return material; } }
        public virtual Texture mainTexture { get { return null; } }
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public virtual void SetNativeSize() { }
        /// <summary>
        /// These dirty markers do nothing in this stub, whereas Unity queues the graphic for a
        /// canvas rebuild; here the mesh changes only when Rebuild is called.
        /// </summary>
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetVerticesDirty() { }

        /// <summary>
        /// Sets color at once and ignores duration, time scale and useAlpha, unlike Unity, which
        /// tweens the CanvasRenderer's colour and leaves color unchanged.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }
        /// <summary>
        /// Does nothing, unlike Unity, which fades the CanvasRenderer's alpha over the duration.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }

        public virtual void Rebuild(CanvasUpdate update)
        {
            if (update != CanvasUpdate.PreRender) return;
            VertexHelper vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (IMeshModifier modifier in GetComponents<IMeshModifier>())
            {
                Behaviour b = modifier as Behaviour;
                if (b == null || b.enabled) modifier.ModifyMesh(vh);
            }
            LastMesh = vh;
        }

        // The mesh built by the last Rebuild (the stand-in's own: Unity hands it to the renderer).
        internal VertexHelper LastMesh { get; private set; }

        public virtual void LayoutComplete() { }
        public virtual void GraphicUpdateComplete() { }

        // One quad over the rect, in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        private Sprite _overrideSprite;

        public Sprite sprite { get; set; }

        public Sprite overrideSprite
        {
            get { return _overrideSprite != null ? _overrideSprite : sprite; }
            set { _overrideSprite = value; }
        }

        public override Texture mainTexture { get { return overrideSprite != null ? overrideSprite.texture : null; } }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public bool fillCenter { get; set; } = true;
        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
        public bool fillClockwise { get; set; } = true;
        public int fillOrigin { get; set; }
        public float fillAmount { get; set; } = 1f;

        // The sprite's size in pixels (0 without a sprite).
        public virtual float preferredWidth { get { return overrideSprite == null ? 0f : overrideSprite.rect.width; } }
        public virtual float preferredHeight { get { return overrideSprite == null ? 0f : overrideSprite.rect.height; } }

        // A blank placeholder, as a scene would give it: an image with its (blank) art.
        internal override void OnPlaceholder()
        {
            if (sprite == null) sprite = (Sprite)Resources.Blank(typeof(Sprite), name);
        }

        public override void SetNativeSize()
        {
            if (overrideSprite != null)
                rectTransform.sizeDelta = new Vector2(overrideSprite.rect.width, overrideSprite.rect.height);
        }

        /// <summary>
        /// Builds only the base quad, whatever the type, fill settings or sprite, unlike Unity,
        /// which builds sliced, tiled and filled meshes with sprite UVs.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            base.OnPopulateMesh(toFill);
        }
    }

    public class GraphicRaycaster : BaseRaycaster
    {
    }
}
