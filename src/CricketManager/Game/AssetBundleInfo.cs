using System;

namespace CricketManager.Game
{
    /// <summary>
    /// One downloadable asset bundle. The list is also saved to disk with Unity's JsonUtility,
    /// which writes only public fields of [Serializable] classes, so these are fields.
    /// </summary>
    [Serializable]
    public class AssetBundleInfo
    {
        #region Fields

        public int Id;
        public int Version;
        public string Name;
        public string Url;
        public EAssetBundleTargetPlatform AssetBundleTargetPlatform;
        /// <summary>
        /// Set by the client when the saved copy of the bundle is up to date.
        /// </summary>
        public bool Check;

        #endregion Fields
    }
}
