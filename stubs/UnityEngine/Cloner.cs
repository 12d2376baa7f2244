// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Object.Instantiate: copies a hierarchy (names, active flags, transforms) and each component's
    // fields, pointing references into the original hierarchy at the copy.
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component == null)
            {
                Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            GameObject source = go ?? component._gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            if (position.HasValue) copy._transform.position = position.Value;
            if (rotation.HasValue) copy._transform.rotation = rotation.Value;
            copy._activeSelf = source._activeSelf;
            if (copy._activeSelf) Lifecycle.Propagate(copy);
            return go != null ? (Object)copy : map[component];
        }

        // Builds the copy's objects inactive and without messages.
        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            if (source._transform is RectTransform)
            {
                Lifecycle.MakeRect(copy);
                CopyFields(source._transform, copy._transform, map);
            }
            copy._activeSelf = parent != null && source._activeSelf;
            copy.tag = source.tag;
            copy._placeholder = source._placeholder;
            copy.layer = source.layer;
            copy._transform.CopyFrom(source._transform);
            if (parent != null)
            {
                copy._transform._parent = parent;
                parent._children.Add(copy._transform);
            }
            map[source] = copy;
            map[source._transform] = copy._transform;
            foreach (Component c in source._components)
            {
                if (c is Transform) continue;
                Component cc = Lifecycle.Create(c.GetType());
                if (cc == null) continue;
                Lifecycle.Attach(copy, cc);
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)cc).enabled = b.enabled;
                map[c] = cc;
            }
            foreach (Transform child in source._transform._children)
                CopyTree(child._gameObject, copy._transform, map);
            return copy;
        }

        // Copies the fields declared below the engine's core classes, except [NonSerialized] ones (which
        // keep the values the copy's constructor gave them, as in Unity); collections are copied too.
        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            // Every declared field below the core classes is copied here unless it is
            // [NonSerialized], including private fields without [SerializeField], dictionaries and
            // delegates, unlike Unity, which copies only the fields it serializes: public or
            // [SerializeField] fields of serializable types.
            for (Type t = from.GetType(); t != null && !IsCore(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        private static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : value;
            }
            // Unity's serialization copies these: an event keeps only its persistent (scene) listeners,
            // which the stand-in has none of, and the engine's serializable classes (a layout group's
            // RectOffset, an EventTrigger's entries) are copied by value.
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType(), true);
            if (value != null && IsEngineSerializable(value.GetType()))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                for (Type t = value.GetType(); t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Declared))
                        f.SetValue(copy, Remap(f.GetValue(value), map));
                return copy;
            }
            Array array = value as Array;
            if (array != null && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other reference, including a [Serializable] class declared outside the
            // UnityEngine namespaces, ends up shared between the original and the copy in this
            // stub, unlike Unity, which gives the copy its own instance of a serializable class.
            return value;
        }

        private static bool IsEngineSerializable(Type t)
        {
            return t.IsClass && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")
                && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return o.GetInstanceID(); }
        }
    }
}
