// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Application.LoadLevel*: there are no scene files. A load builds, in the next frame, a top-level
    // GameObject named after the scene carrying the project's "<name>Behaviour" MonoBehaviour (if any),
    // whose null serialized fields get blank placeholders, as the scene's data would have set them.
    // A placeholder object (and each clone of it) gives any project component asked of it, and a
    // serialized array or list holds BlankElements blank elements.
    internal static class LevelLoader
    {
        private const int MaxDepth = 4;
        internal const int BlankElements = 20;
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private sealed class Load
        {
            public string Name;
            public bool Additive;
            public AsyncOperation Operation;
        }

        private static readonly List<Load> Pending = new List<Load>();
        private static readonly List<AsyncOperation> Completed = new List<AsyncOperation>();
        private static Dictionary<string, Type> _viewTypes;

        public static string LoadedLevelName { get; private set; } = string.Empty;

        public static AsyncOperation Queue(string name, bool additive)
        {
            Load load = new Load { Name = name, Additive = additive, Operation = new AsyncOperation() };
            Pending.Add(load);
            return load.Operation;
        }

        public static void CompletePending()
        {
            Load[] loads = Pending.ToArray();
            Pending.Clear();
            foreach (Load load in loads)
            {
                if (!load.Additive)
                {
                    foreach (GameObject go in Lifecycle.GameObjects.ToArray())
                        if (!go._destroyed && go._transform._parent == null && !go._dontDestroyOnLoad)
                            Lifecycle.DestroyNow(go);
                    LoadedLevelName = load.Name;
                }
                try
                {
                    Build(load.Name);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                load.Operation._isDone = true;
                Completed.Add(load.Operation);
            }
        }

        // After the loaded scenes' Start: the coroutines waiting on their loads go on before
        // the scenes' first Update.
        public static void ResumeCompleted()
        {
            AsyncOperation[] operations = Completed.ToArray();
            Completed.Clear();
            foreach (AsyncOperation operation in operations)
                CoroutineScheduler.ResumeWaitingOn(operation);
        }

        public static void Reset()
        {
            Pending.Clear();
            Completed.Clear();
            LoadedLevelName = string.Empty;
        }

        // An object of the first scene, which Unity builds from the scene file before any script
        // runs: made inactive, given its components and their serialized fields' placeholders,
        // then activated when asked (under an inactive parent its Awake waits for the parent).
        internal static GameObject BuildSceneObject(string name, Transform parent, bool active, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go._activeSelf = false;
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Type type in components)
            {
                Component c = go.GetComponent(type) ?? go.AddComponent(type);
                if (c != null) FillFields(c, go, 0);
            }
            if (active) go.SetActive(true);
            return go;
        }

        // A data asset that is not there: a blank instance whose serialized fields are blank.
        internal static ScriptableObject BlankAsset(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            FillFields(asset, null, 0);
            return asset;
        }

        // The project component (or UI component) that a placeholder object is asked for and lacks:
        // a blank one, its serialized fields filled before it wakes. Null for other engine types.
        internal static Component AddBlank(GameObject go, Type type)
        {
            if (!IsBlankable(type) || go._destroyed)
                return null;
            if (IsEngineType(type))
            {
                Component control = go.AddComponent(type);
                if (control != null) control.OnPlaceholder();
                MarkPlaceholder(go);
                return control;
            }
            Component c = Lifecycle.Create(type);
            if (c == null) return null;
            Lifecycle.Attach(go, c);
            c.OnAttached();
            FillFields(c, go, 0);
            if (go.activeInHierarchy) Lifecycle.Refresh((MonoBehaviour)c);
            return c;
        }

        // The components that a placeholder object is asked for among its children and lacks:
        // BlankElements blank children carrying one each, as a serialized array holds them.
        internal static List<Component> AddBlankChildren(GameObject go, Type type)
        {
            List<Component> added = new List<Component>();
            for (int i = 0; i < BlankElements && IsBlankable(type); i++)
            {
                Component c = AddBlank(Child(go, type.Name), type);
                if (c != null) added.Add(c);
            }
            return added;
        }

        // The parts that a control's placeholder made for itself (a text, a scroll view's content)
        // are placeholders too.
        private static void MarkPlaceholder(GameObject go)
        {
            go._placeholder = true;
            foreach (Transform child in go._transform._children)
                MarkPlaceholder(child._gameObject);
        }

        private static bool IsBlankable(Type type)
        {
            // The UI's components, and the animator, agent, body and camera that a model's code drives, a control's trigger.
            bool ui = type == typeof(CanvasGroup) || type == typeof(Animator) || type == typeof(AI.NavMeshAgent) || type == typeof(Rigidbody) || type == typeof(Camera)
                || type == typeof(EventSystems.EventTrigger)
                || (type.Namespace == "UnityEngine.UI" && typeof(Component).IsAssignableFrom(type));
            return (ui || (typeof(MonoBehaviour).IsAssignableFrom(type) && !IsEngineType(type))) && !type.IsAbstract && !type.ContainsGenericParameters;
        }

        // A child that a placeholder object is asked for and lacks: a blank UI element.
        internal static GameObject BlankChild(GameObject go, string name)
        {
            GameObject child = Child(go, name);
            child.AddComponent<UI.Image>();
            return child;
        }

        // A prefab that is not there: a blank placeholder object outside the scene (under an
        // inactive holder, so it wakes only as a clone).
        internal static GameObject BlankPrefab(string name)
        {
            GameObject holder = GameObject.Find("/Blank prefabs") ?? Lifecycle.GameObjects.FirstOrDefault(g => !g._destroyed && g.name == "Blank prefabs" && g._transform._parent == null);
            if (holder == null)
            {
                holder = new GameObject("Blank prefabs");
                holder._activeSelf = false;
                holder._dontDestroyOnLoad = true;
            }
            GameObject prefab = Child(holder, name);
            prefab.AddComponent<UI.Image>();
            return prefab;
        }

        private static void Build(string sceneName)
        {
            GameObject root = new GameObject(sceneName);
            root._activeSelf = false;
            // What every scene of the game holds besides its view: its root is a UI canvas, and it
            // has a camera.
            root.AddComponent<Canvas>();
            root.AddComponent<UI.CanvasScaler>();
            root.AddComponent<UI.GraphicRaycaster>();
            root.GetComponent<Canvas>().OnPlaceholder();
            Type viewType = FindViewType(sceneName + "Behaviour");
            if (viewType != null)
            {
                Component view = root.AddComponent(viewType);
                if (view != null) FillFields(view, root, 0);
            }
            root.SetActive(true);
        }

        private static Type FindViewType(string typeName)
        {
            if (_viewTypes == null)
            {
                // The game's own assembly first, then those built on it (a test's views).
                _viewTypes = new Dictionary<string, Type>();
                Assembly game = typeof(LevelLoader).Assembly;
                List<Assembly> assemblies = new List<Assembly> { game };
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    if (a != game && a.GetReferencedAssemblies().Any(n => n.Name == game.GetName().Name))
                        assemblies.Add(a);
                foreach (Assembly a in assemblies)
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                        if (t != null && !t.IsAbstract && !t.IsGenericType && typeof(MonoBehaviour).IsAssignableFrom(t)
                            && !_viewTypes.ContainsKey(t.Name))
                            _viewTypes[t.Name] = t;
                }
            }
            Type found;
            return _viewTypes.TryGetValue(typeName, out found) ? found : null;
        }

        // Serialized fields: public ones without [NonSerialized] and any with [SerializeField],
        // declared on the type and its project base classes.
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && !IsEngineType(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    bool serialized = f.IsDefined(typeof(SerializeField), false)
                        || (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false));
                    if (serialized) yield return f;
                }
        }

        private static bool IsEngineType(Type t)
        {
            return t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine."));
        }

        // inRow: the fields of a row container, whose objects sit in its row object.
        private static void FillFields(object target, GameObject owner, int depth, bool inRow = false)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                // A collection that the scene would fill counts as unset while it is empty.
                object current = f.GetValue(target);
                if (current != null && !((current is Array || current is System.Collections.IList) && ((System.Collections.ICollection)current).Count == 0)) continue;
                object value = Placeholder(f.FieldType, f.Name, owner, depth, inRow);
                if (value != null) f.SetValue(target, value);
            }
        }

        private static object Placeholder(Type type, string fieldName, GameObject owner, int depth, bool inRow = false)
        {
            if (type == typeof(string)) return string.Empty;
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                // Elements that cannot be made blank leave it empty.
                object first = Placeholder(elementType, fieldName, owner, depth, inRow);
                Array elements = Array.CreateInstance(elementType, first != null || elementType.IsValueType ? BlankElements : 0);
                for (int i = 0; i < elements.Length; i++)
                    elements.SetValue(i == 0 ? first : Placeholder(elementType, fieldName, owner, depth, inRow), i);
                return type.IsArray ? elements : Activator.CreateInstance(type, elements);
            }
            if (type == typeof(AnimationCurve)) return new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
            if (type.IsAbstract || type.IsInterface || type.IsValueType) return null;
            if (owner == null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))) return null;
            // An object a view refers to is a UI element of its canvas: a blank image.
            if (type == typeof(GameObject))
            {
                GameObject element = Child(inRow ? owner : Holder(owner, fieldName), fieldName);
                element.AddComponent<UI.Image>();
                return element;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
                GameObject child = Child(inRow ? owner : Holder(owner, fieldName), fieldName);
                // The object wakes once its component's fields are filled.
                child._activeSelf = false;
                Component c = child.AddComponent(type);
                if (c != null) c.OnPlaceholder();
                MarkPlaceholder(child);
                if (c != null && typeof(MonoBehaviour).IsAssignableFrom(type) && !IsEngineType(type) && depth + 1 < MaxDepth)
                    FillFields(c, child, depth + 1);
                child.SetActive(true);
                return c;
            }
            if (typeof(Object).IsAssignableFrom(type)) return Resources.Blank(type, fieldName);
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null && depth + 1 < MaxDepth)
            {
                object instance = Activator.CreateInstance(type);
                // A row container: its first object is the row, and its other objects sit in the
                // row, as a scene's row holds them.
                FieldInfo row = owner == null ? null : SerializedFields(type).FirstOrDefault(f => f.FieldType == typeof(GameObject));
                if (row != null)
                {
                    GameObject rowObject = (GameObject)Placeholder(typeof(GameObject), row.Name, owner, depth + 1, inRow);
                    row.SetValue(instance, rowObject);
                    FillFields(instance, rowObject, depth + 1, true);
                }
                else
                    FillFields(instance, owner, depth + 1);
                return instance;
            }
            return null;
        }

        // Each field's object sits in a panel of its own, as a scene groups its elements, so that
        // code that shows or hides an element's parent touches that element only (but in a row).
        private static GameObject Holder(GameObject owner, string fieldName)
        {
            return Child(owner, fieldName + " panel");
        }

        private static GameObject Child(GameObject owner, string name)
        {
            // A scene's objects sit in its canvas, so they are UI objects.
            GameObject child = new GameObject(name, typeof(RectTransform));
            child._placeholder = true;
            child._transform._parent = owner._transform;
            owner._transform._children.Add(child._transform);
            return child;
        }
    }
}
