// Stand-in for the Unity engine (UnityEngine.UI): only the members the project uses.
// A UI mesh under construction: vertices and triangle indices, kept as lists.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector2 uv2;
        public Vector2 uv3;

        public static UIVertex simpleVert
        {
            get
            {
                return new UIVertex
                {
                    position = Vector3.zero,
                    normal = Vector3.back,
                    tangent = new Vector4(1f, 0f, 0f, -1f),
                    color = new Color32(255, 255, 255, 255)
                };
            }
        }
    }

    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public VertexHelper() { }

        public int currentVertCount { get { return _vertices.Count; } }
        public int currentIndexCount { get { return _indices.Count; } }

        public void Clear()
        {
            _vertices.Clear();
            _indices.Clear();
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = _vertices[i]; }

        public void SetUIVertex(UIVertex vertex, int i) { _vertices[i] = vertex; }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            UIVertex v = UIVertex.simpleVert;
            v.position = position;
            v.color = color;
            v.uv0 = uv0;
            _vertices.Add(v);
        }

        public void AddVert(UIVertex v) { _vertices.Add(v); }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            _indices.Add(idx0);
            _indices.Add(idx1);
            _indices.Add(idx2);
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = currentVertCount;
            for (int i = 0; i < 4; i++) AddVert(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        // The triangle list: one vertex per index.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            if (stream == null) return;
            stream.Clear();
            foreach (int i in _indices) stream.Add(_vertices[i]);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            int start = currentVertCount;
            for (int i = 0; i < verts.Count; i++)
            {
                _vertices.Add(verts[i]);
                _indices.Add(start + i);
            }
        }

        public void Dispose() { Clear(); }
    }

    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }
}
