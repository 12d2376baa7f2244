// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        /// <summary>
        /// Gives null while the component has no GameObject, for example between its creation and
        /// its attachment; in Unity a live component always has a GameObject, so its transform is
        /// never null.
        /// </summary>
        public Transform transform { get { return _gameObject == null ? null : _gameObject._transform; } }

        /// <summary>
        /// Without a GameObject, the name is the component's own name from Object; once attached,
        /// reading and writing the name go to the GameObject, as in Unity.
        /// </summary>
        internal override string GetName() { return _gameObject == null ? base.GetName() : _gameObject.name; }
        internal override void SetName(string value) { if (_gameObject == null) base.SetName(value); else _gameObject.name = value; }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }

        // Called by AddComponent once the component is on its GameObject, before any message.
        internal virtual void OnAttached() { }

        // Called by the level loader on an engine component that it made as a blank placeholder for
        // a serialized field: fills in the references a scene would have given it (a ScrollRect's
        // content, an InputField's texts...).
        internal virtual void OnPlaceholder() { }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }

        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return _gameObject.GetComponentInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type) { return _gameObject.GetComponentsInChildren(type); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return _gameObject.GetComponentsInChildren(type, includeInactive); }

        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return _gameObject.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>() { return _gameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return _gameObject.GetComponentsInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && !_destroyed) Lifecycle.Refresh(mb);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Message state kept by the stand-in's frame loop.
        internal bool _awoken, _enableCalled, _started, _startQueued;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            return CoroutineScheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            System.Reflection.MethodInfo method = Messages.FindCoroutineMethod(GetType(), methodName, value != null);
            if (method == null)
            {
                Debug.LogError(string.Format("Coroutine '{0}' couldn't be started!", methodName));
                return null;
            }
            IEnumerator routine = (IEnumerator)method.Invoke(this, value != null ? new[] { value } : null);
            return CoroutineScheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { CoroutineScheduler.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { CoroutineScheduler.Stop(this, routine); }
        public void StopCoroutine(string methodName) { CoroutineScheduler.Stop(this, methodName); }
        public void StopAllCoroutines() { CoroutineScheduler.StopAll(this); }
    }
}
