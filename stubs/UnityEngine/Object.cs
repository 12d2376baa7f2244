// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Base of everything the engine owns. A destroyed object compares equal to null (Unity's rule).
    public class Object
    {
        /// <summary>
        /// Tracks a destroyed flag so that equality, the bool conversion, Destroy, Instantiate and
        /// the Find methods treat destroyed and null objects alike, with actual removal and copying
        /// handed to Lifecycle and Cloner.
        /// </summary>
        private static int _lastInstanceId;
        private int _instanceId = --_lastInstanceId;
        private string _name = string.Empty;
        internal bool _destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return _name; }
        internal virtual void SetName(string value) { _name = value ?? string.Empty; }

        public int GetInstanceID() { return _instanceId; }

        public override int GetHashCode() { return _instanceId; }

        public override bool Equals(object other)
        {
            Object obj = other as Object;
            if (other != null && obj == null && !(other is Object))
                return false;
            return CompareBaseObjects(this, obj);
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", name, GetType().FullName);
        }

        private static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o._destroyed;
        }

        private static bool CompareBaseObjects(Object a, Object b)
        {
            bool aAlive = IsAlive(a), bAlive = IsAlive(b);
            if (!aAlive && !bAlive) return true;
            if (!aAlive || !bAlive) return false;
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) { return CompareBaseObjects(a, b); }
        public static bool operator !=(Object a, Object b) { return !CompareBaseObjects(a, b); }
        public static implicit operator bool(Object o) { return IsAlive(o); }

        // Makes a shallow copy of a non-scene object (an asset); used by Instantiate.
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy._instanceId = --_lastInstanceId;
            return copy;
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
                Lifecycle.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

        /// <summary>
        /// allowDestroyingAssets is ignored here, whereas Unity refuses to destroy an asset unless
        /// it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsAlive(obj))
                Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (c != null) go = c.gameObject;
            // Any GameObject gets the flag here, root or not, while Unity honours
            // DontDestroyOnLoad only for root objects and warns otherwise.
            if (go != null) go._dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original)
        {
            return (T)(object)Instantiate((Object)(object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation)
        {
            return (T)(object)Instantiate((Object)(object)original, position, rotation);
        }

        public static Object Instantiate(Object original)
        {
            if (!IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            if (!IsAlive(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original, position, rotation);
        }

        public static T FindObjectOfType<T>()
        {
            object found = FindObjectOfType(typeof(T));
            return found == null ? default(T) : (T)found;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in FindActive(type, true))
                return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>()
        {
            List<T> result = new List<T>();
            foreach (Object o in FindActive(typeof(T), false))
                result.Add((T)(object)o);
            return result.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(FindActive(type, false)).ToArray();
        }

        private static IEnumerable<Object> FindActive(Type type, bool first)
        {
            foreach (GameObject go in Lifecycle.GameObjects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; if (first) yield break; }
                foreach (Component c in go._components.ToArray())
                {
                    if (!c._destroyed && type.IsInstanceOfType(c)) { yield return c; if (first) yield break; }
                }
            }
        }
    }
}
