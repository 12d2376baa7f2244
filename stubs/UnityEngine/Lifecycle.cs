// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // The live objects and Unity's activation rules: Awake once when first active in hierarchy,
    // OnEnable/OnDisable following active-in-hierarchy and enabled, Start queued for the next frame,
    // OnDestroy when destroyed (if Awake ran).
    internal static class Lifecycle
    {
        public static readonly List<GameObject> GameObjects = new List<GameObject>();
        public static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        public static readonly List<MonoBehaviour> PendingStart = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> PendingDestroy = new List<KeyValuePair<Object, float>>();

        public static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("AddComponent: " + type + " is not a Component type.");
            // A destroyed object gives null here, whereas Unity throws a
            // MissingReferenceException.
            if (go._destroyed) return null;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) MakeRect(go);
                return go._transform;
            }
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent asking for invalid type '" + type.Name + "'.");
                return null;
            }
            // Neither [RequireComponent] nor [DisallowMultipleComponent] is honoured here, while
            // Unity adds the required components first and refuses a second copy of a disallowed
            // one.
            if (NeedsRect(type)) MakeRect(go);
            Component c = Create(type);
            if (c == null) return null;
            Attach(go, c);
            c.OnAttached();
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && go.activeInHierarchy) Refresh(mb);
            return c;
        }

        // Makes the component object (its constructor runs) without sending any message.
        public static Component Create(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        public static void Attach(GameObject go, Component c)
        {
            c._gameObject = go;
            go._components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) Behaviours.Add(mb);
        }

        private static bool NeedsRect(Type type)
        {
            if (type == typeof(Canvas)) return true;
            if (!typeof(EventSystems.UIBehaviour).IsAssignableFrom(type)) return false;
            for (Type t = type; t != null; t = t.BaseType)
                if (t.Namespace == "UnityEngine.UI" || t.Namespace == "UnityEngine.EventSystems")
                    return t != typeof(EventSystems.EventSystem) && !typeof(EventSystems.BaseInputModule).IsAssignableFrom(t);
            return false;
        }

        // Replaces a GameObject's Transform by a RectTransform, keeping its place and values.
        public static void MakeRect(GameObject go)
        {
            Transform old = go._transform;
            if (old is RectTransform) return;
            RectTransform rt = new RectTransform();
            rt._gameObject = go;
            rt.CopyFrom(old);
            rt._parent = old._parent;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            foreach (Transform child in old._children)
            {
                child._parent = rt;
                rt._children.Add(child);
            }
            old._children.Clear();
            old._parent = null;
            old._destroyed = true;
            go._components[go._components.IndexOf(old)] = rt;
            go._transform = rt;
        }

        // Brings a behaviour's messages in line with its object's state.
        public static void Refresh(MonoBehaviour mb)
        {
            GameObject go = mb._gameObject;
            if (mb._destroyed || go == null || go._destroying) return;
            if (!go.activeInHierarchy)
            {
                if (mb._enableCalled) { mb._enableCalled = false; Messages.Send(mb, "OnDisable"); }
                CoroutineScheduler.StopAll(mb);
                return;
            }
            if (!mb._awoken)
            {
                mb._awoken = true;
                Messages.Send(mb, "Awake");
                if (mb._destroyed || !go.activeInHierarchy) return;
            }
            bool shouldEnable = mb.enabled;
            if (shouldEnable && !mb._enableCalled)
            {
                mb._enableCalled = true;
                if (!mb._started && !mb._startQueued) { mb._startQueued = true; PendingStart.Add(mb); }
                Messages.Send(mb, "OnEnable");
            }
            else if (!shouldEnable && mb._enableCalled)
            {
                mb._enableCalled = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        // Called when a GameObject's active-in-hierarchy state changed: updates it and its children.
        public static void Propagate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) Refresh(mb);
            }
            foreach (Transform child in go._transform._children.ToArray())
                if (child._gameObject._activeSelf) Propagate(child._gameObject);
        }

        public static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (GameObject go in GameObjects)
            {
                if (go._transform == t) return i;
                if (go._transform._parent == null) i++;
            }
            return -1;
        }

        public static void ScheduleDestroy(Object obj, float delay)
        {
            PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        // Runs the destroys that are due (called at the end of each frame).
        public static void ProcessPendingDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<KeyValuePair<Object, float>> due = PendingDestroy.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0) return;
                PendingDestroy.RemoveAll(p => p.Value <= Time.time);
                foreach (KeyValuePair<Object, float> p in due)
                    if (!p.Key._destroyed) DestroyNow(p.Key);
            }
        }

        public static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject;
            if (go != null) { DestroyGameObject(go); return; }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb._enableCalled) { mb._enableCalled = false; Messages.Send(mb, "OnDisable"); }
                    CoroutineScheduler.StopAll(mb);
                    if (mb._awoken) Messages.Send(mb, "OnDestroy");
                    Behaviours.Remove(mb);
                }
                if (c._gameObject != null) c._gameObject._components.Remove(c);
            }
            obj._destroyed = true;
        }

        private static void DestroyGameObject(GameObject root)
        {
            if (root._destroying || root._destroyed) return;
            List<GameObject> all = new List<GameObject>();
            Collect(root, all);
            foreach (GameObject g in all) g._destroying = true;
            foreach (GameObject g in all)
                foreach (Component c in g._components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    if (mb._enableCalled) { mb._enableCalled = false; Messages.Send(mb, "OnDisable"); }
                    CoroutineScheduler.StopAll(mb);
                }
            foreach (GameObject g in all)
                foreach (Component c in g._components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb._awoken && !mb._destroyed) Messages.Send(mb, "OnDestroy");
                }
            Transform parent = root._transform._parent;
            if (parent != null) parent._children.Remove(root._transform);
            root._transform._parent = null;
            foreach (GameObject g in all)
            {
                foreach (Component c in g._components)
                {
                    c._destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null) { Behaviours.Remove(mb); CoroutineScheduler.StopAll(mb); }
                }
                g._destroyed = true;
                GameObjects.Remove(g);
            }
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go._transform._children.ToArray())
                Collect(child._gameObject, all);
        }

        // Destroys every object now (for PlayerLoop.Reset).
        public static void DestroyAll()
        {
            for (int pass = 0; pass < 10 && GameObjects.Count > 0; pass++)
                foreach (GameObject go in GameObjects.ToArray())
                    if (!go._destroyed && go._transform._parent == null) DestroyGameObject(go);
            GameObjects.Clear();
            Behaviours.Clear();
            PendingStart.Clear();
            PendingDestroy.Clear();
        }
    }
}
