// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Finds message methods (Awake, Update, ...) by name, private ones and those of base classes too,
    // and calls them, logging what they throw.
    internal static class Messages
    {
        /// <summary>
        /// Builds a cached table once per behaviour type, mapping each message name to the most
        /// derived parameterless method, or to the bool overload for OnApplicationFocus and
        /// OnApplicationPause; Send invokes methods from that table.
        /// </summary>
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        /// <summary>
        /// Only these ten messages are ever dispatched, while Unity also sends others, such as
        /// FixedUpdate and the collision and trigger messages.
        /// </summary>
        private static readonly string[] Names =
        {
            "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy",
            "OnApplicationQuit", "OnApplicationFocus", "OnApplicationPause"
        };

        private static Dictionary<string, MethodInfo> For(Type type)
        {
            Dictionary<string, MethodInfo> table;
            if (Cache.TryGetValue(type, out table)) return table;
            table = new Dictionary<string, MethodInfo>();
            foreach (string name in Names)
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo found = null;
                    foreach (MethodInfo m in t.GetMethods(Declared))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 0 || (ps.Length == 1 && ps[0].ParameterType == typeof(bool) && name.StartsWith("OnApplication") && name != "OnApplicationQuit"))
                        {
                            if (found == null || ps.Length == 1) found = m;
                        }
                    }
                    if (found != null) { table[name] = found; break; }
                }
            }
            Cache[type] = table;
            return table;
        }

        public static bool Has(MonoBehaviour mb, string name)
        {
            return For(mb.GetType()).ContainsKey(name);
        }

        // Calls the message if the behaviour has it; an IEnumerator result (e.g. "IEnumerator Start") runs as a coroutine.
        public static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m;
            if (!For(mb.GetType()).TryGetValue(name, out m)) return;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                IEnumerator routine = result as IEnumerator;
                if (routine != null && mb.gameObject != null && mb.gameObject.activeInHierarchy)
                    CoroutineScheduler.Start(mb, routine, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
            }
        }

        public static MethodInfo FindCoroutineMethod(Type type, string name, bool withArgument)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Declared))
                    if (m.Name == name && !m.IsGenericMethodDefinition && typeof(IEnumerator).IsAssignableFrom(m.ReturnType)
                        && m.GetParameters().Length == (withArgument ? 1 : 0))
                        return m;
            return null;
        }
    }
}
