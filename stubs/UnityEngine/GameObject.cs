// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;
        internal bool _destroying;
        // A blank placeholder of the level loader (or a clone of one): it gives the project
        // component that the code asks of it, as the scene's object would have held it.
        internal bool _placeholder;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, null) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            Lifecycle.GameObjects.Add(this);
            if (components != null)
                foreach (Type t in components)
                    AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }

        public string tag
        {
            get { return _tag; }
            // Any tag is taken, and null or empty becomes Untagged, unlike Unity, which throws for
            // a tag that is not defined in the project.
            set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag) { return _tag == tag; }

        /// <summary>
        /// Any value is kept, unlike Unity, which takes only 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                    if (!t._gameObject._activeSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object is ignored here, whereas Unity throws a
            // MissingReferenceException.
            if (_activeSelf == value || _destroyed) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            bool after = activeInHierarchy;
            if (before != after)
                Lifecycle.Propagate(this);
        }

        public T AddComponent<T>()
        {
            return (T)(object)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Lifecycle.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            Component c = GetComponent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            return c != null || !_placeholder ? c : LevelLoader.AddBlank(this, type);
        }

        private Component FindComponent(Type type)
        {
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in _components)
                if (c is T) list.Add((T)(object)c);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component c = FindInChildren(type, includeInactive);
            return c != null || !_placeholder ? c : LevelLoader.AddBlank(this, type);
        }

        private Component FindInChildren(Type type, bool includeInactive)
        {
            Component c = FindComponent(type);
            if (c != null) return c;
            foreach (Transform child in _transform._children)
            {
                if (!includeInactive && !child._gameObject._activeSelf) continue;
                c = child._gameObject.FindInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive))
                list.Add((T)(object)c);
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            if (includeInactive || activeInHierarchy)
                CollectInChildren(type, includeInactive, list);
            if (list.Count == 0 && _placeholder && (includeInactive || activeInHierarchy))
                list.AddRange(LevelLoader.AddBlankChildren(this, type));
            return list.ToArray();
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform child in _transform._children)
                if (includeInactive || child._gameObject._activeSelf)
                    child._gameObject.CollectInChildren(type, includeInactive, list);
        }

        public T GetComponentInParent<T>()
        {
            Component c = GetComponentInParent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!t._gameObject.activeInHierarchy) continue;
                Component c = t._gameObject.FindComponent(type);
                if (c != null) return c;
            }
            return _placeholder && activeInHierarchy ? LevelLoader.AddBlank(this, type) : null;
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.activeInHierarchy) continue;
                foreach (Component c in t._gameObject._components)
                    if (c is T) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        // "/a" matches top-level objects only; "a/b" is a path that ends at the object; only active objects are found.
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Lifecycle.GameObjects)
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                Transform t = go._transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.name == parts[i]) { t = t._parent; i--; }
                if (i < 0 && (!rooted || t == null)) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Lifecycle.GameObjects)
                if (!go._destroyed && go.activeInHierarchy && go._tag == tag) return go;
            return null;
        }
    }
}
