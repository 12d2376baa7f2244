/*
 * Declares server-backed operations for three buildings: the stadium, hospital and training. Each
 * building has a Get, Save and Upgrade call, and a pending upgrade is boosted or applied by a
 * section name. Every method returns void and reports through an optional success callback typed
 * to its ServerApiData result, or through an optional RequestErrorData callback; both default to
 * null.
 */
namespace CricketManager.Game
{
    public interface IStadiumData
    {
        /// <summary>
        /// The section is a plain string rather than an enum, so no compile-time check limits which
        /// names can be passed to Boost or Apply.
        /// </summary>
        void BoostUpgradedBuilding(string section, System.Action<ServerApiData.BoostBuildingUpgrade> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void ApplyUpgradedBuilding(string section, System.Action<ServerApiData.ApplyBuildingUpgrade> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// All three Get methods put forceUpdate first, false by default, so a caller who only
        /// wants callbacks can still pass them positionally after it.
        /// </summary>
        void GetStadiumBuildingInfo(bool forceUpdate = false, System.Action<ServerApiData.GetStadiumInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void SaveStadiumBuildingInfo(string stadiumName, string description, System.Action<ServerApiData.SaveStadiumInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetHospitalBuildingInfo(bool forceUpdate = false, System.Action<ServerApiData.GetHospitalInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void SaveHospitalBuildingInfo(string hospitalName, string description, System.Action<ServerApiData.SaveHospitalInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void GetTrainingBuildingInfo(bool forceUpdate = false, System.Action<ServerApiData.GetTrainingInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void SaveTrainingBuildingInfo(string trainingName, string description, System.Action<ServerApiData.SaveTrainingInfo> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void UpgradeStadiumBuilding(System.Action<ServerApiData.UpgradeStadium> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void UpgradeHospitalBuilding(System.Action<ServerApiData.UpgradeHospital> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void UpgradeTrainingBuilding(System.Action<ServerApiData.UpgradeTraining> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// UpgradedBuildingInfo has a setter, unlike SharePopupInfo, so callers may replace it as
        /// well as read it.
        /// </summary>
        BuildingInfo UpgradedBuildingInfo { get; set; }

        SharePopupInfo SharePopupInfo { get; }
    }
}
