/*
 * Hospital state and calls: fitness and morale slot arrays, the players in hospital, and calls to
 * place a player in a slot and to start, boost, cancel or accept healing on a bed. Each bed call
 * takes a hospitalBedId together with an EHealingType.
 */
using System;

namespace CricketManager.Game
{
    public interface IHospitalData
    {
        HealingSlotItem[] FitnessSlotItems { get; set; }

        HealingSlotItem[] MoraleSlotItems { get; set; }

        HospitalPlayerInfo[] FitnessPlayerInfos { get; set; }

        void StartHealing(int hospitalBedId,
                          EHealingType type,
                          Action<ServerApiData.StartHealing> onDataUpdated = null,
                          Action<RequestErrorData> onRequestFailed = null);

        void BoostHealing(int hospitalBedId,
                          EHealingType type,
                          Action<ServerApiData.BoostHealing> onDataUpdated = null,
                          Action<RequestErrorData> onRequestFailed = null);

        void CancelHealing(int hospitalBedId,
                           EHealingType type,
                           Action<ServerApiData.CancelHealing> onDataUpdated = null,
                           Action<RequestErrorData> onRequestFailed = null);

        void AcceptHealing(int hospitalBedId,
                           EHealingType type,
                           Action<ServerApiData.AcceptHealing> onDataUpdated = null,
                           Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// The only call keyed by player id and slot index rather than by bed id.
        /// </summary>
        void AddHealing(int playerId,
                        EHealingType type,
                        int hospitalSlotIndex,
                        Action<ServerApiData.AddHealing> onDataUpdated = null,
                        Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// Delivers a plain HospitalPlayerInfo array rather than a ServerApiData response like the
        /// other calls.
        /// </summary>
        void GetHospitalPlayers(Action<HospitalPlayerInfo[]> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// forced comes after the callbacks and defaults to false.
        /// </summary>
        void GetHealingSlots(EHealingType type,
                             Action<ServerApiData.GetHealingSlots> onDataUpdated = null,
                             Action<RequestErrorData> onRequestFailed = null, bool forced = false);
    }
}
