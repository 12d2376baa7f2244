/*
 * Asset bundle loading: Initialize is a coroutine taking the manifest bundle name, GetAsset hands
 * a typed asset to a callback, and LoadOperation gives a coroutine-style typed load.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CricketManager.Game {
    /// <summary>
    /// Интерфейс для управления ресурсами
    /// </summary>
    public interface IResourcesManager {
        bool SimulateAssetBundleInEditor { get; set; }

        void SetSourceAssetBundleURL(string absolutePath);

        IResourceLoadOperation<T> LoadOperation<T>() where T : Object;

        IEnumerator Initialize(string manifestAssetBundleName);

        void GetAsset<T>(string assetBundleName, string assetName, Action<T> onAssetLoaded) where T : Object;

        void Dispose();
    }
}
