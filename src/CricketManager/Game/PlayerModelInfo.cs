using System.Collections.Generic;

namespace CricketManager.Game
{
    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// Store player main model information
    /// </summary>
    public struct PlayerModelInfo
    {
        /// <summary>
        /// Specialization that selects which prefab set applies.
        /// </summary>
        public ESpecializationType SpecializationType;
        /// <summary>
        /// Country that, with the specialization, picks a PlayerModelRegionInfo entry.
        /// </summary>
        public ECountryName Country;
        /// <summary>
        /// Prefab name alone, without its path.
        /// </summary>
        public string PrefabName;
        /// <summary>
        /// Full path to the prefab, kept alongside the bare name.
        /// </summary>
        public string FullPrefabPath;
        /// <summary>
        /// In a default struct this is 0, so a record with PlayerId 0 may not have been filled in.
        /// </summary>
        public int PlayerId;
    }

    /// <summary>
    /// Store prefabs setup by specialization type for the each country
    /// </summary>
    public struct PlayerModelRegionInfo
    {
        /// <summary>
        /// One region record per country.
        /// </summary>
        public ECountryName Country;
        /// <summary>
        /// Prefab names per specialization. A default struct leaves this null, so it must be set
        /// before lookup.
        /// </summary>
        public Dictionary<ESpecializationType, string[]> PrefabsName;
        /// <summary>
        /// Prefab paths per specialization. Nothing here keeps their keys or array lengths matched
        /// with PrefabsName.
        /// </summary>
        public Dictionary<ESpecializationType, string[]> PrefabsPath;
    }
}
