/*
 * Typed asset load: GetAsset is a coroutine, and LoadedAsset exposes the T result.
 */
using System.Collections;
using UnityEngine;

namespace CricketManager.Game {
    public interface IResourceLoadOperation<T> where T : Object {
        IEnumerator GetAsset(string bundleName, string assetName);

        T LoadedAsset { get; }
    }
}
