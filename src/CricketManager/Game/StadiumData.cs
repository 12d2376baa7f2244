/*
 * Fetches, renames and upgrades three stadium buildings (the main stadium, hospital and training
 * camp) through server requests, and keeps their info cached on DataControllerRoot. Each Get
 * method answers from the cached info when it exists, is under a day old and no refresh is forced.
 * Otherwise it requests fresh data, caches it, calls back and records the fetch time under that
 * building's key. Save methods patch the cached name and description once the server accepts them,
 * and Upgrade methods replace the cached info with the response. Boost and apply requests go
 * through UpdateInfo, which forces a refetch of the named building.
 */
using System;
using UnityEngine;

namespace CricketManager.Game
{
    public class StadiumData : DataControllerSection, IStadiumData
    {
        /// <summary>
        /// One day; cached building info older than this is refetched on the next Get call.
        /// </summary>
        private readonly TimeSpan _updateRate = new TimeSpan(1, 0, 0, 0, 0);

        public StadiumData(UserGameDataController controllerBase, IServerApi serverApi) : base(controllerBase, serverApi)
        {
        }

        /// <summary>
        /// Both are filled only by ApplyUpgradedBuilding's success handler; SharePopupInfo can be
        /// set only inside this class.
        /// </summary>
        public BuildingInfo UpgradedBuildingInfo { get; set; }
        public SharePopupInfo SharePopupInfo { get; private set; }

        /// <summary>
        /// section is both the request's type argument and the UpdateInfo key, so a refetch follows
        /// only for "main", "training_camp" or "hospital". Other values still send the request but
        /// refresh nothing. For example, with section "hospital", on success the caller is called
        /// back and then GetHospitalBuildingInfo(true) refetches the hospital.
        /// </summary>
        public void BoostUpgradedBuilding(string section, Action<ServerApiData.BoostBuildingUpgrade> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.BoostBuildingUpgrade> action = data =>
            {
                DataControllerRoot.ProcessCallback(onDataUpdated, data);
                UpdateInfo(section, true);
            };
            var argument = new ServerApiArgument("type", section);
            SendRequest(action, onRequestFailed, argument);
        }

        public void ApplyUpgradedBuilding(string section, Action<ServerApiData.ApplyBuildingUpgrade> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.ApplyBuildingUpgrade> action = info =>
            {
                // Stored before the callback, so the callback can read UpgradedBuildingInfo and
                // SharePopupInfo.
                UpgradedBuildingInfo = info.BuildingInfo;
                SharePopupInfo = info.SharePopupInfo;
                DataControllerRoot.ProcessCallback(onDataUpdated, info);
                // The building is then refetched with forceUpdate, so the cached info shows the
                // applied upgrade.
                UpdateInfo(section, true);
            };
            var argument = new ServerApiArgument("type", section);
            SendRequest(action, onRequestFailed, argument);
        }

        public void GetStadiumBuildingInfo(bool forceUpdate = false, Action<ServerApiData.GetStadiumInfo> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // The "stadium" key matches the one written by InsertDataIntoTable below, so each
            // successful fetch restarts the one-day window.
            var timeSpan = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetStadiumInfo), "stadium");
            // Only StadiumInfo is checked here; MainStadiumInfo is returned as it was last stored.
            if (DataControllerRoot.StadiumInfo != null && timeSpan < _updateRate && !forceUpdate)
            {
                var data = new ServerApiData.GetStadiumInfo {BuildingInfo = DataControllerRoot.StadiumInfo, StadiumInfo = DataControllerRoot.MainStadiumInfo};
                DataControllerRoot.ProcessCallback(onDataUpdated, data);
                return;
            }
            Action<ServerApiData.GetStadiumInfo> action = info =>
            {
                // Both parts of the response are cached before the callback runs, and the fetch
                // time is recorded after it.
                DataControllerRoot.MainStadiumInfo = info.StadiumInfo;
                DataControllerRoot.StadiumInfo = info.BuildingInfo;
                DataControllerRoot.ProcessCallback(onDataUpdated, info);

                DataControllerRoot.InsertDataIntoTable(typeof(ServerApiData.GetStadiumInfo), String.Empty, "stadium");

                // FinanceStadiumData may be null, for example after SaveStadiumBuildingInfo clears
                // it; in that case the level sync is skipped.
                if (DataControllerRoot.FinanceStadiumData != null)
                {
                    DataControllerRoot.FinanceStadiumData.Level = info.StadiumInfo.Level;
                }
            };
            SendRequest(true, action, onRequestFailed);
        }

        public void SaveStadiumBuildingInfo(string stadiumName, string description, Action<ServerApiData.SaveStadiumInfo> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // Runs only after the server accepts the save. StadiumInfo must already be cached,
            // because its Name and Description are patched in place rather than refetched.
            Action<ServerApiData.SaveStadiumInfo> action = info =>
            {
                DataControllerRoot.StadiumInfo.Name = stadiumName;
                DataControllerRoot.StadiumInfo.Description = description;
                DataControllerRoot.ProcessCallback(onDataUpdated, info);

                // Cleared after the callback, so the callback still sees the old finance data;
                // later stadium fetches then skip the level sync.
                DataControllerRoot.FinanceStadiumData = null;
            };

            var argument1 = new ServerApiArgument("name", stadiumName);
            var argument2 = new ServerApiArgument("description", description);
            SendRequest(true, action, onRequestFailed, argument1, argument2);
        }

        public void GetHospitalBuildingInfo(bool forceUpdate = false, Action<ServerApiData.GetHospitalInfo> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            var timeSpan = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetHospitalInfo), "hospital");
            // Same cache rule as the stadium, under the "hospital" key; a forced call from
            // UpdateInfo always sends a request.
            if (DataControllerRoot.HospitalInfo != null && timeSpan < _updateRate && !forceUpdate)
            {
                var data = new ServerApiData.GetHospitalInfo { BuildingInfo = DataControllerRoot.HospitalInfo };
                DataControllerRoot.ProcessCallback(onDataUpdated, data);
                return;
            }
            Action<ServerApiData.GetHospitalInfo> action = info =>
            {
                DataControllerRoot.HospitalInfo = info.BuildingInfo;
                DataControllerRoot.ProcessCallback(onDataUpdated, info);

                DataControllerRoot.InsertDataIntoTable(typeof(ServerApiData.GetHospitalInfo), String.Empty, "hospital");
            };
            SendRequest(true, action, onRequestFailed);
        }

        public void SaveHospitalBuildingInfo(string hospitalName, string description, Action<ServerApiData.SaveHospitalInfo> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // HospitalInfo must be cached before the save succeeds, because its fields are patched
            // in place.
            Action<ServerApiData.SaveHospitalInfo> action = info =>
            {
                DataControllerRoot.HospitalInfo.Name = hospitalName;
                DataControllerRoot.HospitalInfo.Description = description;
                DataControllerRoot.ProcessCallback(onDataUpdated, info);
            };

            var argument1 = new ServerApiArgument("name", hospitalName);
            var argument2 = new ServerApiArgument("description", description);
            SendRequest(true, action, onRequestFailed, argument1, argument2);
        }

        public void GetTrainingBuildingInfo(bool forceUpdate = false, Action<ServerApiData.GetTrainingInfo> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // The "training_camp" key matches both InsertDataIntoTable below and the UpdateInfo
            // case, so a forced refetch renews this window.
            var timeSpan = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetTrainingInfo), "training_camp");
            if (DataControllerRoot.TrainingInfo != null && timeSpan < _updateRate && !forceUpdate)
            {
                var data = new ServerApiData.GetTrainingInfo {BuildingInfo = DataControllerRoot.TrainingInfo};
                DataControllerRoot.ProcessCallback(onDataUpdated, data);
                return;
            }
            Action<ServerApiData.GetTrainingInfo> action = info =>
            {
                DataControllerRoot.TrainingInfo = info.BuildingInfo;
                DataControllerRoot.ProcessCallback(onDataUpdated, info);

                DataControllerRoot.InsertDataIntoTable(typeof(ServerApiData.GetTrainingInfo), String.Empty, "training_camp");
            };
            SendRequest(true, action, onRequestFailed);
        }

        public void SaveTrainingBuildingInfo(string trainingName, string description, Action<ServerApiData.SaveTrainingInfo> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // TrainingInfo must be cached when the save succeeds; only Name and Description are
            // patched, and the fetch time is left unchanged.
            Action<ServerApiData.SaveTrainingInfo> action = info =>
            {
                DataControllerRoot.TrainingInfo.Name = trainingName;
                DataControllerRoot.TrainingInfo.Description = description;
                DataControllerRoot.ProcessCallback(onDataUpdated, info);
            };

            var argument1 = new ServerApiArgument("name", trainingName);
            var argument2 = new ServerApiArgument("description", description);
            SendRequest(true, action, onRequestFailed, argument1, argument2);
        }

        public void UpgradeStadiumBuilding(Action<ServerApiData.UpgradeStadium> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            // The response's BuildingInfo replaces the cache. UpdateInfo is given false, so no
            // refetch follows and the stored fetch time is not renewed.
            Action<ServerApiData.UpgradeStadium> action = info =>
            {
                DataControllerRoot.StadiumInfo = info.BuildingInfo;
                DataControllerRoot.ProcessCallback(onDataUpdated, info);
                UpdateInfo("main", false);
            };
            SendRequest(true, action, onRequestFailed);
        }

        public void UpgradeHospitalBuilding(Action<ServerApiData.UpgradeHospital> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.UpgradeHospital> action = info =>
            {
                // Same as the stadium upgrade: the hospital cache is replaced directly and no
                // refetch follows.
                DataControllerRoot.HospitalInfo = info.BuildingInfo;
                DataControllerRoot.ProcessCallback(onDataUpdated, info);
                UpdateInfo("hospital", false);
            };
            SendRequest(true, action, onRequestFailed);
        }

        public void UpgradeTrainingBuilding(Action<ServerApiData.UpgradeTraining> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.UpgradeTraining> action = info =>
            {
                DataControllerRoot.TrainingInfo = info.BuildingInfo;
                DataControllerRoot.ProcessCallback(onDataUpdated, info);
                UpdateInfo("training_camp", false);
            };
            SendRequest(true, action, onRequestFailed);
        }

        /// <summary>
        /// Maps a section key to its Get method, called with a forced refresh. A refetch happens
        /// only when upgradeInfo is true; with false, or with any key other than the three cases,
        /// the call does nothing. For example, ("training_camp", true) calls
        /// GetTrainingBuildingInfo(true), which bypasses the cache, stores the response and records
        /// the new fetch time.
        /// </summary>
        void UpdateInfo(string section, bool upgradeInfo)
        {
            switch (section)
            {
                case "main":
                    {
                        if (upgradeInfo)
                        {
                            GetStadiumBuildingInfo(true);
                        }
                    }
                    break;
                case "training_camp":
                    {
                        if (upgradeInfo)
                        {
                            GetTrainingBuildingInfo(true);
                        }
                    }
                    break;
                case "hospital":
                    {
                        if (upgradeInfo)
                        {
                            GetHospitalBuildingInfo(true);
                        }
                    }
                    break;
            }
        }
    }
}
