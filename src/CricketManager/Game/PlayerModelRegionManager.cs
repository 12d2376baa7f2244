/*
 * Assigns character prefab names and Resources paths to a team's players by country and role. At
 * construction it builds one region entry per listed country, and each entry maps the four
 * specializations to a name list and a matching path list. SetupPlayers later picks a random name
 * from the chosen country's list for each player and records the result in PlayerRegionInfos.
 * UnloadModels drops those assignments and asks Unity to unload assets that nothing references any
 * more. Several countries share the same name arrays, so they draw from the same models.
 */
namespace CricketManager.Game
{
    using System;
    using System.Collections.Generic;
    using PrineFen.Foundation.Unity;
    using UnityEngine;
    using Object = UnityEngine.Object;

    public class PlayerModelRegionManager : UnityServiceManager, IPlayerModelRegionManager
    {
        /// <summary>
        /// Fielder prefab names per country. InitializeModels pairs each array with a country by
        /// position. Identical contents, such as the Bangladesh, India, Pakistan and Sri Lanka
        /// lists, give those countries the same fielder pool.
        /// </summary>
        private readonly string[] _australiaFielders = new[]
        {
            "Field_Player_01",
            "Field_Player_03",
            "Field_Player_04",
            "Field_Player_07",
            "Field_Player_08",
            "Field_Player_09",
            "Field_Player_10",
            "Field_Player_11",
            "Field_Player_12",
            "Field_Player_13"
        };

        private readonly string[] _bangladeshFielders = new[]
        {
            "Field_Player_48",
            "Field_Player_49",
            "Field_Player_50",
            "Field_Player_51",
            "Field_Player_52",
            "Field_Player_53",
            "Field_Player_54",
            "Field_Player_55",
            "Field_Player_56",
            "Field_Player_57",
            "Field_Player_58",
            "Field_Player_59"
        };

        private readonly string[] _englandFielders = new[]
        {
            "Field_Player_14",
            "Field_Player_15",
            "Field_Player_16",
            "Field_Player_17",
            "Field_Player_18",
            "Field_Player_19",
            "Field_Player_20",
            "Field_Player_21",
            "Field_Player_22",
            "Field_Player_23"
        };

        private readonly string[] _indiaFielders = new[]
        {
            "Field_Player_48",
            "Field_Player_49",
            "Field_Player_50",
            "Field_Player_51",
            "Field_Player_52",
            "Field_Player_53",
            "Field_Player_54",
            "Field_Player_55",
            "Field_Player_56",
            "Field_Player_57",
            "Field_Player_58",
            "Field_Player_59"
        };

        private readonly string[] _newZealandFielders = new[]
        {
            "Field_Player_24",
            "Field_Player_27",
            "Field_Player_28",
            "Field_Player_29",
            "Field_Player_30",
            "Field_Player_31",
            "Field_Player_32",
            "Field_Player_33",
            "Field_Player_22",
            "Field_Player_26"
        };

        private readonly string[] _pakistanFielders = new[]
        {
            "Field_Player_48",
            "Field_Player_49",
            "Field_Player_50",
            "Field_Player_51",
            "Field_Player_52",
            "Field_Player_53",
            "Field_Player_54",
            "Field_Player_55",
            "Field_Player_56",
            "Field_Player_57",
            "Field_Player_58",
            "Field_Player_59"
        };

        private readonly string[] _scotlandFielders = new[]
        {
            "Field_Player_01",
            "Field_Player_03",
            "Field_Player_04",
            "Field_Player_07",
            "Field_Player_08",
            "Field_Player_09",
            "Field_Player_10",
            "Field_Player_11",
            "Field_Player_12",
            "Field_Player_13"
        };

        private readonly string[] _southAfricaFielders = new[]
        {
            "Field_Player_38",
            "Field_Player_39",
            "Field_Player_40",
            "Field_Player_41",
            "Field_Player_42",
            "Field_Player_43",
            "Field_Player_44",
            "Field_Player_45",
            "Field_Player_46",
            "Field_Player_47"
        };

        private readonly string[] _sriLankaFielders = new[]
        {
            "Field_Player_48",
            "Field_Player_49",
            "Field_Player_50",
            "Field_Player_51",
            "Field_Player_52",
            "Field_Player_53",
            "Field_Player_54",
            "Field_Player_55",
            "Field_Player_56",
            "Field_Player_57",
            "Field_Player_58",
            "Field_Player_59"
        };

        private readonly string[] _zimbabweFielders = new[]
        {
            "Field_Player_38",
            "Field_Player_39",
            "Field_Player_40",
            "Field_Player_41",
            "Field_Player_42",
            "Field_Player_43",
            "Field_Player_44",
            "Field_Player_45",
            "Field_Player_46",
            "Field_Player_47"
        };

        /// <summary>
        /// Batsman, bowler and wicket-keeper lists exist under only three names, and
        /// InitializeModels reuses them across all ten countries.
        /// </summary>
        private readonly string[] _englandBatsman = new[]
        {
            "Batsman_02",
            "Batsman_03",
            "Batsman_03",
            "Batsman_05",
            "Batsman_06",
            "Batsman_07",
            "Batsman_08",
            "Batsman_10",
            "Batsman_11",
            "Batsman_12",
            "Batsman_14",
            "Batsman_15"
        };

        private readonly string[] _zimbabweBatsman = new[]
        {
            "Batsman_01",
            "Batsman_04"
        };

        private readonly string[] _indiaBatsman = new[]
        {
            "Batsman_09",
            "Batsman_13"
        };

        private readonly string[] _englandBowler = new[]
        {
            "Bowler_01",
            "Bowler_04",
            "Bowler_07"
        };

        private readonly string[] _zimbabweBowler = new[]
        {
            "Bowler_02",
            "Bowler_05"
        };

        private readonly string[] _indiaBowler = new[]
        {
            "Bowler_03",
            "Bowler_06"
        };

        private readonly string[] _englandWicketKeeper = new[]
        {
            "Wicket_keeper_02",
            "Wicket_keeper_03",
            "Wicket_keeper_04",
            "Wicket_keeper_05"
        };

        private readonly string[] _zimbabweWicketKeeper = new[]
        {
            "Wicket_keeper_01"
        };

        /// <summary>
        /// Builds PlayerModelsContainer at once, so it is filled before any SetupPlayers call.
        /// </summary>
        public PlayerModelRegionManager()
        {
            this.InitializeModels();
        }

        /// <summary>
        /// One entry per country in the order InitializeModels uses, with Australia first;
        /// SetupPlayers falls back to that first entry.
        /// </summary>
        public PlayerModelRegionInfo[] PlayerModelsContainer { get; private set; }

        /// <summary>
        /// Result of the last public SetupPlayers call, with one entry per input player in the same
        /// order; it is null after UnloadModels.
        /// </summary>
        public PlayerModelInfo[] PlayerRegionInfos { get; private set; }

        /// <summary>
        /// Overwrites PlayerRegionInfos for the given team. Each call draws new random models, so
        /// two calls with the same players can give different prefabs.
        /// </summary>
        public void SetupPlayers(PlayerInfo[] playerInfos, ECountryName country)
        {
            // Starts from the first region, so a country with no entry gets Australia's models
            // instead of failing.
            var regionInfo = this.PlayerModelsContainer[0];
            foreach (var prefabsCountry in this.PlayerModelsContainer)
            {
                if (prefabsCountry.Country == country)
                {
                    regionInfo = prefabsCountry;
                    break;
                }
            }

            this.PlayerRegionInfos = new PlayerModelInfo[playerInfos.Length];
            var index = 0;
            foreach (var playerInfo in playerInfos)
            {
                // The first listed specialization chooses the model set, except that a fielder
                // always uses the fielding set; Specializations needs at least one entry.
                var specialization = playerInfo.Specializations[0];
                if (playerInfo.IsFielder)
                {
                    specialization = ESpecializationType.Fielding;
                }

                // Random.Range with integers excludes the upper bound, so for a 12-name list the
                // index runs from 0 to 11. A specialization outside the four dictionary keys makes
                // the dictionary lookup throw KeyNotFoundException.
                var playerRandomModelId = UnityEngine.Random.Range(0, regionInfo.PrefabsName[specialization].Length);
                // FullPrefabPath is built the same way as the region's PrefabsPath entry at that
                // index; for example, a batting pick of Batsman_09 gives
                // Prefabs/Characters/Batsmen/Batsman_09.
                this.PlayerRegionInfos[index] = new PlayerModelInfo
                                                {
                                                    Country = country,
                                                    PlayerId = playerInfo.PlayerId,
                                                    PrefabName = regionInfo.PrefabsName[specialization][playerRandomModelId],
                                                    SpecializationType = specialization,
                                                    FullPrefabPath = string.Format(this.GetModelFolder(specialization), regionInfo.PrefabsName[specialization][playerRandomModelId])
                                                };

                index++;
            }
        }

        /// <summary>
        /// Only the name assignments are dropped here; the asset unload applies to the whole
        /// application and is not limited to player models.
        /// </summary>
        public void UnloadModels()
        {
            this.PlayerRegionInfos = null;
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Returns a format string with one {0} slot for the prefab name. For any specialization
        /// other than the four listed it returns an empty string, and string.Format then produces
        /// an empty path.
        /// </summary>
        private string GetModelFolder(ESpecializationType specialization)
        {
            switch (specialization)
            {
                case ESpecializationType.Batting:
                    return "Prefabs/Characters/Batsmen/{0}";
                case ESpecializationType.Bowling:
                    return "Prefabs/Characters/Bowler/{0}";
                case ESpecializationType.Fielding:
                    return "Prefabs/Characters/FieldPlayer/{0}";
                case ESpecializationType.Keeping:
                    return "Prefabs/Characters/WicketKeeper/{0}";
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the per-country table from five parallel arrays, where index i of countries,
        /// fielders, batsmen, bowlers and keepers together describe one country. For example, index
        /// 1 is Bangladesh: it gets its own fielders, the India batsman and bowler lists, and the
        /// Zimbabwe keeper list. Reordering any one array moves models to other countries.
        /// </summary>
        private void InitializeModels()
        {
            var countries = new[]
            {
                ECountryName.Australia,
                ECountryName.Bangladesh,
                ECountryName.England,
                ECountryName.India,
                ECountryName.NewZealand,
                ECountryName.Pakistan,
                ECountryName.Scotland,
                ECountryName.SouthAfrica,
                ECountryName.SriLanka,
                ECountryName.Zimbabwe
            };

            var fielders = new[]
            {
                this._australiaFielders,
                this._bangladeshFielders,
                this._englandFielders,
                this._indiaFielders,
                this._newZealandFielders,
                this._pakistanFielders,
                this._scotlandFielders,
                this._southAfricaFielders,
                this._sriLankaFielders,
                this._zimbabweFielders
            };

            var batsmen = new[]
            {
                this._englandBatsman,
                this._indiaBatsman,
                this._englandBatsman,
                this._indiaBatsman,
                this._englandBatsman,
                this._indiaBatsman,
                this._englandBatsman,
                this._zimbabweBatsman,
                this._indiaBatsman,
                this._zimbabweBatsman
            };

            var bowlers = new[]
            {
                this._englandBowler,
                this._indiaBowler,
                this._englandBowler,
                this._indiaBowler,
                this._englandBowler,
                this._indiaBowler,
                this._englandBowler,
                this._zimbabweBowler,
                this._indiaBowler,
                this._zimbabweBowler
            };

            var keepers = new[]
            {
                this._englandWicketKeeper,
                this._zimbabweWicketKeeper,
                this._englandWicketKeeper,
                this._zimbabweWicketKeeper,
                this._englandWicketKeeper,
                this._zimbabweWicketKeeper,
                this._englandWicketKeeper,
                this._zimbabweWicketKeeper,
                this._zimbabweWicketKeeper,
                this._zimbabweWicketKeeper
            };

            this.PlayerModelsContainer = new PlayerModelRegionInfo[countries.Length];
            for (var i = 0; i < this.PlayerModelsContainer.Length; i++)
            {
                // This order must match playersList below, because the private SetupPlayers pairs
                // the two arrays by position.
                var specializations = new[] { ESpecializationType.Batting, ESpecializationType.Bowling, ESpecializationType.Fielding, ESpecializationType.Keeping };
                var playersList = new[] { batsmen[i], bowlers[i], fielders[i], keepers[i] };
                this.PlayerModelsContainer[i] = this.SetupPlayers(countries[i], specializations, playersList);
            }
        }

        /// <summary>
        /// Builds one region entry: for each position i, specialization[i] maps to playerList[i] in
        /// PrefabsName and to the list of full paths in PrefabsPath. A repeated specialization
        /// makes Dictionary.Add throw.
        /// </summary>
        private PlayerModelRegionInfo SetupPlayers(ECountryName country, ESpecializationType[] specialization, string[][] playerList)
        {
            var returnValue = new PlayerModelRegionInfo { Country = country };

            returnValue.PrefabsName = new Dictionary<ESpecializationType, string[]>();
            returnValue.PrefabsPath = new Dictionary<ESpecializationType, string[]>();

            for (var i = 0; i < specialization.Length; i++)
            {
                // The name array is stored by reference, so PrefabsName shares the manager's field
                // arrays, and several countries can hold the same array object.
                returnValue.PrefabsName.Add(specialization[i], playerList[i]);

                var pathList = new string[playerList[i].Length];
                for (var pos = 0; pos < pathList.Length; pos++)
                {
                    // Example: Fielding with Field_Player_48 gives
                    // Prefabs/Characters/FieldPlayer/Field_Player_48.
                    pathList[pos] = string.Format(this.GetModelFolder(specialization[i]), playerList[i][pos]);
                }

                returnValue.PrefabsPath.Add(specialization[i], pathList);
            }

            return returnValue;
        }
    }
}
