using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CricketManager.Game
{
    /// <summary>
    /// The resources of the bundles that the server lists, as they were unzipped into the source
    /// folder: the folder named like the manifest holds the manifest (one bundle name a line) and a
    /// folder per bundle, whose files are its assets by name. Images load as textures, text as
    /// text assets and a prefab's file as its objects; other assets are the engine's resources of
    /// that name.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour, IResourcesManager
    {
        #region Constants
        private const string cServiceObjectName = "Asset bundle manager";
        private const string cPrefabHolderName = "Bundle prefabs";
        #endregion

        #region Variables
        private string _sourceUrl = string.Empty;
        private string _bundlesFolder = string.Empty;
        private readonly HashSet<string> _bundles = new HashSet<string>();
        private readonly Dictionary<string, Object> _loadedAssets = new Dictionary<string, Object>();
        private GameObject _prefabHolder;
        #endregion

        public static IResourcesManager CreateAssetBundleManager(GameObject root)
        {
            var managerObject = new GameObject(cServiceObjectName);
            managerObject.transform.SetParent(root.transform);
            return managerObject.AddComponent<AssetBundleManager>();
        }

        #region IResourcesManager
        public bool SimulateAssetBundleInEditor { get; set; }

        public void SetSourceAssetBundleURL(string absolutePath)
        {
            _sourceUrl = absolutePath;
        }

        public IEnumerator Initialize(string manifestAssetBundleName)
        {
            _bundlesFolder = Path.Combine(_sourceUrl, manifestAssetBundleName);
            string manifestPath = Path.Combine(_bundlesFolder, manifestAssetBundleName);

            _bundles.Clear();
            if (File.Exists(manifestPath))
            {
                foreach (string line in File.ReadAllLines(manifestPath))
                {
                    if (!string.IsNullOrEmpty(line.Trim()))
                        _bundles.Add(line.Trim());
                }
            }
            else
            {
                Debug.LogWarningFormat("[AssetBundleManager] No bundle manifest at '{0}'", manifestPath);
            }

            yield break;
        }

        public IResourceLoadOperation<T> LoadOperation<T>() where T : Object
        {
            return new AssetLoadOperation<T>(this);
        }

        /// <summary>
        /// The asset reaches the callback in the next frame, as a loaded asset would; null when it
        /// cannot be had.
        /// </summary>
        public void GetAsset<T>(string assetBundleName, string assetName, Action<T> onAssetLoaded) where T : Object
        {
            StartCoroutine(ProcessGetAsset(assetBundleName, assetName, onAssetLoaded));
        }

        public void Dispose()
        {
            _loadedAssets.Clear();
            Resources.UnloadUnusedAssets();
        }
        #endregion

        #region Private methods
        private IEnumerator ProcessGetAsset<T>(string assetBundleName, string assetName, Action<T> onAssetLoaded) where T : Object
        {
            yield return null;

            T asset = LoadAsset<T>(assetBundleName, assetName);
            if (onAssetLoaded != null)
                onAssetLoaded(asset);
        }

        private T LoadAsset<T>(string assetBundleName, string assetName) where T : Object
        {
            string key = assetBundleName + "/" + assetName + ":" + typeof(T).Name;
            Object loaded;
            if (_loadedAssets.TryGetValue(key, out loaded) && loaded != null)
                return loaded as T;

            T asset = null;
            string filePath = FindAssetFile(assetBundleName, assetName);
            if (filePath != null && typeof(T).IsAssignableFrom(typeof(Texture2D)))
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(File.ReadAllBytes(filePath));
                texture.name = assetName;
                asset = texture as T;
            }
            else if (filePath != null && typeof(T) == typeof(TextAsset))
            {
                asset = new TextAsset(File.ReadAllText(filePath)) { name = assetName } as T;
            }
            else if (filePath != null && typeof(T) == typeof(GameObject))
            {
                asset = BuildPrefab(File.ReadAllLines(filePath)) as T;
            }
            else
            {
                asset = Resources.Load<T>(assetBundleName + "/" + assetName);
            }

            if (asset == null)
            {
                Debug.LogWarningFormat("[AssetBundleManager] Asset '{0}' of bundle '{1}' is not available", assetName, assetBundleName);
            }

            _loadedAssets[key] = asset;
            return asset;
        }

        /// <summary>
        /// A prefab from its file: one object a line, its path from the root, a colon and its
        /// components by type name ("ShareBox/Panel/TitleText: Text"); a parent comes before its
        /// children, and lines starting with '#' are comments. It is kept under an inactive holder,
        /// so that only its clones wake.
        /// </summary>
        private GameObject BuildPrefab(string[] lines)
        {
            if (_prefabHolder == null)
            {
                _prefabHolder = new GameObject(cPrefabHolderName);
                _prefabHolder.SetActive(false);
                _prefabHolder.transform.SetParent(transform);
            }

            var objects = new Dictionary<string, GameObject>();
            GameObject root = null;
            foreach (string line in lines)
            {
                int colon = line.IndexOf(':');
                if (line.TrimStart().StartsWith("#") || colon < 0)
                    continue;

                string path = line.Substring(0, colon).Trim();
                int slash = path.LastIndexOf('/');
                var go = new GameObject(path.Substring(slash + 1));
                go.transform.SetParent(slash < 0 ? _prefabHolder.transform : objects[path.Substring(0, slash)].transform, false);
                foreach (string typeName in line.Substring(colon + 1).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Type type = typeof(Component).Assembly.GetType("UnityEngine." + typeName)
                        ?? typeof(UnityEngine.UI.Image).Assembly.GetType("UnityEngine.UI." + typeName);
                    if (type != null)
                        go.AddComponent(type);
                    else
                        Debug.LogWarningFormat("[AssetBundleManager] Unknown component '{0}' in a prefab", typeName);
                }
                objects[path] = go;
                root = root ?? go;
            }

            return root;
        }

        /// <summary>
        /// The bundle's file of that name, with or without an extension; null when the bundle is
        /// not listed or holds no such file.
        /// </summary>
        private string FindAssetFile(string assetBundleName, string assetName)
        {
            string bundleFolder = Path.Combine(_bundlesFolder, assetBundleName);
            if (!_bundles.Contains(assetBundleName) || !Directory.Exists(bundleFolder))
                return null;

            string exactPath = Path.Combine(bundleFolder, assetName);
            if (File.Exists(exactPath))
                return exactPath;

            string[] files = Directory.GetFiles(bundleFolder, assetName + ".*");
            return files.Length > 0 ? files[0] : null;
        }
        #endregion

        /// <summary>
        /// A load that a coroutine waits on, the asset kept for the caller.
        /// </summary>
        private sealed class AssetLoadOperation<T> : IResourceLoadOperation<T> where T : Object
        {
            private readonly AssetBundleManager _manager;

            public AssetLoadOperation(AssetBundleManager manager)
            {
                _manager = manager;
            }

            public T LoadedAsset { get; private set; }

            public IEnumerator GetAsset(string bundleName, string assetName)
            {
                yield return null;
                LoadedAsset = _manager.LoadAsset<T>(bundleName, assetName);
            }
        }
    }
}
