// Small replacement for the TinyIoC library, holding only the members this project calls
// (TinyIoCContainer with Current, GetChildContainer, Register, Resolve and RegisterOptions).
// Written from the project's callers, not from the library's source.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TinyIoC
{
    /// <summary>Thrown when a type has no registration and cannot be built.</summary>
    public class TinyIoCResolutionException : Exception
    {
        public TinyIoCResolutionException(Type type)
            : base("Unable to resolve type: " + (type == null ? "(null)" : type.FullName)) { }
    }

    /// <summary>
    /// Container of type and instance registrations. A child container falls back to its parent
    /// for types it has no registration of its own for. All containers share one lock.
    /// </summary>
    public sealed class TinyIoCContainer
    {
        private static readonly object _lock = new object();
        private static readonly TinyIoCContainer _current = new TinyIoCContainer(null);
        // Types whose constructors are being checked or run, to stop dependency cycles. Only
        // touched under _lock, so one set serves every container.
        private static readonly HashSet<Type> _building = new HashSet<Type>();

        private readonly TinyIoCContainer _parent;
        private readonly Dictionary<Type, RegisterOptions> _registrations = new Dictionary<Type, RegisterOptions>();

        private TinyIoCContainer(TinyIoCContainer parent) { _parent = parent; }

        /// <summary>The process-wide root container.</summary>
        public static TinyIoCContainer Current { get { return _current; } }

        public TinyIoCContainer GetChildContainer() { return new TinyIoCContainer(this); }

        /// <summary>Type registration; singleton until AsMultiInstance() is called.</summary>
        public RegisterOptions Register(Type registerType, Type registerImplementation)
        {
            if (registerType == null) throw new ArgumentNullException("registerType");
            if (registerImplementation == null) throw new ArgumentNullException("registerImplementation");
            if (!registerType.IsAssignableFrom(registerImplementation))
                throw new ArgumentException(registerImplementation.FullName + " is not a " + registerType.FullName);
            return Add(registerType, new RegisterOptions(registerImplementation, null));
        }

        public RegisterOptions Register<TRegister, TImplementation>()
            where TRegister : class
            where TImplementation : class, TRegister
        {
            return Register(typeof(TRegister), typeof(TImplementation));
        }

        /// <summary>Instance registration; resolving returns this very instance.</summary>
        public RegisterOptions Register(Type registerType, object instance)
        {
            if (registerType == null) throw new ArgumentNullException("registerType");
            if (instance == null) throw new ArgumentNullException("instance");
            if (!registerType.IsInstanceOfType(instance))
                throw new ArgumentException(instance.GetType().FullName + " is not a " + registerType.FullName);
            return Add(registerType, new RegisterOptions(null, instance));
        }

        public RegisterOptions Register<TRegister>(TRegister instance) where TRegister : class
        {
            return Register(typeof(TRegister), (object)instance);
        }

        public object Resolve(Type resolveType)
        {
            if (resolveType == null) throw new ArgumentNullException("resolveType");
            lock (_lock)
            {
                RegisterOptions reg = Find(resolveType);
                if (reg != null && reg.Instance != null) return reg.Instance;
                object result = Build(reg != null ? reg.Implementation : resolveType);
                if (result == null) throw new TinyIoCResolutionException(resolveType);
                if (reg != null && reg.Singleton) reg.Instance = result;
                return result;
            }
        }

        public TResolveType Resolve<TResolveType>() where TResolveType : class
        {
            return (TResolveType)Resolve(typeof(TResolveType));
        }

        private RegisterOptions Add(Type registerType, RegisterOptions options)
        {
            lock (_lock) { _registrations[registerType] = options; }
            return options;
        }

        private RegisterOptions Find(Type type)
        {
            RegisterOptions reg = null;
            for (TinyIoCContainer c = this; c != null; c = c._parent)
                if (c._registrations.TryGetValue(type, out reg)) return reg;
            return null;
        }

        private bool CanResolve(Type type)
        {
            RegisterOptions reg = Find(type);
            if (reg != null && reg.Instance != null) return true;
            return FindConstructor(reg != null ? reg.Implementation : type) != null;
        }

        // The public constructor with the most parameters that can all be resolved, or null.
        private ConstructorInfo FindConstructor(Type type)
        {
            if (!type.IsClass || type.IsAbstract || type.IsArray || type.ContainsGenericParameters
                || !_building.Add(type))
                return null;
            try
            {
                return type.GetConstructors()
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            }
            finally { _building.Remove(type); }
        }

        // A new instance with its constructor arguments resolved from this container; null if
        // the type has no usable constructor.
        private object Build(Type type)
        {
            ConstructorInfo ctor = FindConstructor(type);
            if (ctor == null) return null;
            _building.Add(type);
            try { return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray()); }
            finally { _building.Remove(type); }
        }

        /// <summary>Lifetime options of one registration.</summary>
        public sealed class RegisterOptions
        {
            internal readonly Type Implementation; // null for instance registrations
            internal object Instance;              // the registered or cached singleton instance
            internal bool Singleton = true;

            internal RegisterOptions(Type implementation, object instance)
            {
                Implementation = implementation;
                Instance = instance;
            }

            public RegisterOptions AsSingleton()
            {
                lock (_lock) { Singleton = true; }
                return this;
            }

            /// <summary>A new instance on every resolve; not allowed for instance registrations.</summary>
            public RegisterOptions AsMultiInstance()
            {
                lock (_lock)
                {
                    if (Implementation == null)
                        throw new InvalidOperationException("An instance registration cannot be multi-instance");
                    Singleton = false;
                    Instance = null;
                }
                return this;
            }
        }
    }
}
