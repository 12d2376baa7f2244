/*
 * Declares training operations. A skill or characteristic training is added for a player on a
 * ground, then started, boosted, cancelled or accepted by training id. Training slots and
 * available skills can be listed, and a premium ground bought. Two settable flags, SlotsUpdated
 * and PendingUpdate, are exposed alongside these requests.
 */
namespace CricketManager.Game
{
    public interface ITrainingData
    {
        void AddSkillTraining(int playerId, int skillId, int groundIndex, System.Action<ServerApiData.AddSkillTraining> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        bool SlotsUpdated { get; set; }

        /// <summary>
        /// CanAcceptSlot returns its answer directly instead of through a callback, taking the slot
        /// index.
        /// </summary>
        bool CanAcceptSlot(int slotIndex);

        bool PendingUpdate { get; set; }

        /// <summary>
        /// This method takes an EPlayerCharacteristicType where AddSkillTraining takes an int skill
        /// id; the player and ground arguments are the same in both.
        /// </summary>
        void AddCharacteristicTraining(int playerId, EPlayerCharacteristicType characteristic, int groundIndex, System.Action<ServerApiData.AddCharacteristicTraining> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void StartTraining(int trainingId, System.Action<ServerApiData.StartTraining> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void BoostTraining(int trainingId, System.Action<ServerApiData.BoostTraining> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void CancelTraining(int trainingId, System.Action<ServerApiData.CancelTraining> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        void AcceptTraining(int trainingId, System.Action<ServerApiData.AcceptTraining> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// overwriteData follows both callbacks, so it must be passed by name or after them.
        /// </summary>
        void GetTrainingSlots(System.Action<ServerApiData.GetTrainingSlots> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null, bool overwriteData = false);

        void GetAvailableSkills(System.Action<ServerApiData.AvailableSkills> onDataUpdated = null, System.Action<RequestErrorData> onRequestFailed = null);

        /// <summary>
        /// The success callback has no default here and must be supplied.
        /// </summary>
        void BuyPremiumTrainingGround(int groundIndex, System.Action<ServerApiData.BuyPremiumTraining> onDataUpdated, System.Action<RequestErrorData> onRequestFailed = null);

        SharePopupInfo AcceptedTrainingSharePopupInfo { get; }
    }
}
