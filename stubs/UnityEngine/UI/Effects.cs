// Stand-in for the Unity engine (UnityEngine.UI): only the members the project uses.
// Mesh effects change a graphic's mesh when Graphic.Rebuild builds it; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Enabling or disabling an effect here leaves the graphic's vertices as they are, unlike
    /// Unity, whose BaseMeshEffect marks them dirty from OnEnable and OnDisable so that the mesh is
    /// rebuilt.
    /// </summary>
    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        private Graphic _graphic;

        protected Graphic graphic
        {
            get
            {
                if (_graphic == null) _graphic = GetComponent<Graphic>();
                return _graphic;
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    // Adds a copy of the mesh behind it, offset by effectDistance and tinted with effectColor.
    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        /// <summary>
        /// The distance is stored as given, unlike Unity, which clamps each component to ±600.
        /// </summary>
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            List<UIVertex> stream = new List<UIVertex>();
            vh.GetUIVertexStream(stream);
            List<UIVertex> result = new List<UIVertex>(stream.Count * 2);
            AddCopy(stream, result, effectDistance);
            result.AddRange(stream);
            vh.Clear();
            vh.AddUIVertexTriangleStream(result);
        }

        protected void AddCopy(List<UIVertex> source, List<UIVertex> result, Vector2 offset)
        {
            foreach (UIVertex v in source)
            {
                UIVertex copy = v;
                copy.position = v.position + new Vector3(offset.x, offset.y, 0f);
                Color32 c = effectColor;
                if (useGraphicAlpha) c.a = (byte)(c.a * v.color.a / 255);
                copy.color = c;
                result.Add(copy);
            }
        }
    }

    // A shadow in the four diagonal directions.
    public class Outline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            List<UIVertex> stream = new List<UIVertex>();
            vh.GetUIVertexStream(stream);
            List<UIVertex> result = new List<UIVertex>(stream.Count * 5);
            Vector2 d = effectDistance;
            AddCopy(stream, result, new Vector2(d.x, d.y));
            AddCopy(stream, result, new Vector2(d.x, -d.y));
            AddCopy(stream, result, new Vector2(-d.x, d.y));
            AddCopy(stream, result, new Vector2(-d.x, -d.y));
            result.AddRange(stream);
            vh.Clear();
            vh.AddUIVertexTriangleStream(result);
        }
    }

    public class Mask : UIBehaviour
    {
        public bool showMaskGraphic { get; set; } = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public virtual bool MaskEnabled() { return IsActive(); }
    }

    public class RectMask2D : UIBehaviour
    {
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Rect canvasRect { get { return rectTransform.rect; } }
    }
}
