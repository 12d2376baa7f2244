/*
 * Pools resource GameObjects per type id under an inactive "Pool" object. GetResource reuses the
 * first child of that type's container when one exists. Otherwise it asks the factory for a new
 * object and gives it a fresh id. In both cases it calls Reset and ResetToDefaults before
 * returning. Releasing a reusable, numbered resource reparents it into its type's container, which
 * is created on first release and both hides the resource and makes it available again. Other
 * resources are destroyed. ClearResourcePool throws away the whole pool and starts an empty one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Represents unity resource manager.
    /// </summary>
    internal class UnityResourceManager : UnityServiceManager, IUnityResourceManager
    {
        /// <summary>
        /// Maps a type id to the container whose children are the idle instances of that type; a
        /// container stays in the map even when it is empty.
        /// </summary>
        private readonly Dictionary<int, Transform> _unusedResources = new Dictionary<int, Transform>();

        /// <summary>
        /// Pre-incremented, so the first id is 1; an id of 0 marks a resource this manager never
        /// numbered.
        /// </summary>
        private int _resourceIdCounter;

        #region Inspector

        /// <summary>
        /// Kept inactive so every pooled child is hidden and inactive in the hierarchy while idle.
        /// </summary>
        [SerializeField, ReadOnlyField]
        private Transform _resourcePoolRoot;

        #endregion //Inspector

        private IUnityResourceFactory _resourceFactory;

        public IUnityResourceFactory ResourceFactory
        {
            get { return _resourceFactory; }
            set { _resourceFactory = value; }
        }

        #region IResourceManager Members

        public IUnityResource GetResource(int resourceTypeId)
        {
            UnityResourceBehaviour resourceGo;

            Transform resourceTransform;
            if (GetResourceInternal(resourceTypeId, out resourceTransform))
            {
                resourceGo = resourceTransform.GetComponent<UnityResourceBehaviour>();
                // Reset reattaches this manager and clears the disposed state so the reused
                // instance can be released again.
                resourceGo.Reset(this);
            }
            else
            {
                // no resources available: create new

                if (_resourceFactory != null)
                {
                    // create new
                    var go = _resourceFactory.CreateResource(resourceTypeId);
                    // Factory objects without a UnityResourceBehaviour get one added, so the
                    // component is always present on what GetResource returns.
                    resourceGo = go.GetComponent<UnityResourceBehaviour>();
                    if (resourceGo == null)
                    {
                        resourceGo = go.AddComponent<UnityResourceBehaviour>();
                    }
                    resourceGo.Reset(this);
                    resourceGo.Id = GetNextResourceId();
                    resourceGo.TypeId = resourceTypeId;
                    // For example, TypeName "Resource" with id 3 gives the object name
                    // "Resource3".
                    resourceGo.name = resourceGo.TypeName + resourceGo.Id;
                }
                else
                {
                    // With no factory, an empty pool for the type is an error rather than a null
                    // result.
                    throw new InvalidOperationException("Cannot create resource of type " + resourceTypeId);
                }
            }

            resourceGo.ResetToDefaults();
            return resourceGo;
        }

        public T GetResource<T>(int resourceTypeId) where T : IUnityResource
        {
            // The cast throws InvalidCastException when the pooled or created instance does not
            // implement T.
            return (T) GetResource(resourceTypeId);
        }

        public void ReleaseResource(IUnityResource resource)
        {
            if (resource != null)
            {
                ReleaseResourceInternal(resource);
            }
        }

        public void ClearResourcePool()
        {
            // Destroying the root removes every idle instance with it. Destroy takes effect at the
            // end of the frame, but the map is cleared at once and a fresh root replaces it.
            Destroy(_resourcePoolRoot.gameObject);
            _unusedResources.Clear();
            InitializeResourcePool();
        }

        #endregion //IResourceManager Members

        #region INamedContext

        public override string Name
        {
            get { return "ResourceManager"; }
        }

        #endregion //INamedContext

        #region Unity Monovehaviour Messages

        private void Awake()
        {
            // Creates the pool root when the component awakes, since releases reparent into
            // containers under it.
            InitializeResourcePool();
        }

        #endregion //Unity Monovehaviour Messages

        #region Other Stuff

        private bool GetResourceInternal(int resourceTypeId, out Transform resourceTransform)
        {
            // try to recycle existing resource
            Transform container;
            if (_unusedResources.TryGetValue(resourceTypeId, out container))
            {
                if (container.childCount > 0)
                {
                    // Taking the first child reuses the instance. It is detached from the
                    // container so it leaves the pool; the caller may reparent it through
                    // ParentTransform.
                    resourceTransform = container.GetChild(0);
                    // Leaving the inactive pool root lets the object render again if its own
                    // GameObject is active.
                    resourceTransform.SetParent(null, false);
                    return true;
                }
            }

            resourceTransform = null;
            return false;
        }

        private void ReleaseResourceInternal(IUnityResource resource)
        {
            int resourceId = resource.TypeId;

            // The map key is the type id, so every instance of one type shares a single container.
            if (resource.IsReusable && resource.Id > 0)
            {
                Transform container;
                if (!_unusedResources.TryGetValue(resourceId, out container))
                {
                    container = new GameObject(resource.TypeName + resource.TypeId).transform;
                    container.SetParent(_resourcePoolRoot, false);
                    _unusedResources.Add(resourceId, container);
                }

                // Being a child of the container is the only record that the instance is free;
                // GetResourceInternal finds it through childCount.
                resource.ParentTransform = container;
            }
            else
            {
                Destroy(resource.RootTransform.gameObject);
            }
        }

        private void InitializeResourcePool()
        {
            // Parented under the manager without keeping world position, and deactivated so
            // everything pooled beneath it is hidden.
            _resourcePoolRoot = new GameObject("Pool").transform;
            _resourcePoolRoot.SetParent(transform, false);
            _resourcePoolRoot.gameObject.SetActive(false);
        }

        private int GetNextResourceId()
        {
            return ++_resourceIdCounter;
        }

        #endregion //Other Stuff
    }
}
