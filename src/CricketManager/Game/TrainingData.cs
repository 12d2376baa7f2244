/*
 * Manages training slots with optimistic local updates. Add, start, boost and cancel each claim
 * the slot with a snapshot, apply a local preview and send the request. While one request for a
 * slot is in flight, up to three more calls are queued and previewed at once. A successful reply
 * refreshes every slot from the server, frees the slot and sends its next queued call. A failure
 * drops the queue and restores the snapshot when it is newer than the last refresh. Callers pass
 * one-based slot numbers; the internal dictionaries use zero-based indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CricketManager.Game
{
    public class TrainingData : DataControllerSection, ITrainingData
    {
        private readonly TimeSpan _updateRate = new TimeSpan(1, 0, 0, 0);

        public TrainingData(UserGameDataController controllerBase, IServerApi serverApi) : base(controllerBase, serverApi)
        {}

        #region Helpers

        /// <summary>
        /// Keyed by zero-based slot index: the UTC time and a copy of the slot taken before its
        /// first local edit. An entry means a request holds that slot. CheckPending,
        /// RevertPendingSlot or a completed slot refresh removes it.
        /// </summary>
        private Dictionary<int, KeyValuePair<DateTime, TrainingSlotItem>> _changeHistory = new Dictionary<int, KeyValuePair<DateTime, TrainingSlotItem>>();
        /// <summary>
        /// Keyed by zero-based slot index: calls deferred while the slot is held. Each one
        /// re-enters its public method later. Emptied queues stay in the dictionary.
        /// </summary>
        private Dictionary<int, Queue<Action>> _pendingChanges = new Dictionary<int, Queue<Action>>();
        /// <summary>
        /// UTC time of the last completed slot refresh; RevertPendingSlot does not restore
        /// snapshots taken before it.
        /// </summary>
        private DateTime _lastUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Slot refreshes sent but not yet answered; PendingUpdate stays true until this returns to
        /// zero.
        /// </summary>
        private int _pendingUpdateCount = 0;

        /// <summary>
        /// Claims a one-based slot for a request. It returns false when a snapshot already exists,
        /// meaning another request holds the slot. Otherwise it stores a copy of the current slot
        /// with the time and returns true. Ground 1 maps to TrainingSlots[0].
        /// </summary>
        private bool SetPendingSlot(int slotIndex)
        {
            int index = slotIndex - 1;
            if (_changeHistory.ContainsKey(index))
            {
                Debug.LogWarning("<color=red>FALSE SetPendingSlot " + index + "{</color>");
                return false; 
            }
            else
            {
                Debug.LogWarning("<color=red>TRUE SetPendingSlot " + index + "{</color>");
                _changeHistory.Add(index, new KeyValuePair<DateTime, TrainingSlotItem>(DateTime.UtcNow, DataControllerRoot.TrainingSlots[index].GetCopy()));
                return true;
            }            
        }

        /// <summary>
        /// Undoes local edits after a failed request. The slot's whole queue is dropped first, so
        /// deferred calls that were only previewed never reach the server. The snapshot then
        /// replaces the edited slot, unless it predates the last refresh, whose server data would
        /// otherwise be overwritten with an older copy.
        /// </summary>
        private void RevertPendingSlot(int slotIndex)
        {
            int index = slotIndex - 1;
            _pendingChanges.Remove(index);
            if (!_changeHistory.ContainsKey(index))
            {
                Debug.LogWarning("<color=green>FALSE RevertPendingSlot no history " + index + "{</color>");
                return;
            }                
            if (_changeHistory[index].Key < _lastUpdateTime)
            {
                Debug.LogWarning("<color=green>FALSE RevertPendingSlot already updated " + index + "{</color>");
                return;
            }
            Debug.LogWarning("<color=green>TRUE RevertPendingSlot " + index + "{</color>");
            DataControllerRoot.TrainingSlots[index] = _changeHistory[index].Value;
            _changeHistory.Remove(index);
            SlotsUpdated = true;
        }

        /// <summary>
        /// Defers a call for a held slot. The queue is created on first use and holds at most three
        /// calls. A fourth returns false, and the caller then neither queues nor previews its
        /// change.
        /// </summary>
        private bool AddItemToQueue(int slotIndex, Action request)
        {            
            int index = slotIndex - 1;
            if (!_pendingChanges.ContainsKey(index))
                _pendingChanges.Add(index, new Queue<Action>());
            if (_pendingChanges[index].Count >= 3)
            {
                Debug.LogWarning("<color=yellow>FALSE AddItemToQueue " + index + "{</color>");
                return false;
            }

            Debug.LogWarning("<color=yellow>TRUE AddItemToQueue " + index + "{</color>");
            _pendingChanges[index].Enqueue(request);
            return true;
        }

        /// <summary>
        /// Runs after a successful reply. It frees the slot by dropping its snapshot, then runs at
        /// most one queued call. That call finds the slot free, so its SetPendingSlot succeeds and
        /// it sends its own request; the remaining calls wait for its reply.
        /// </summary>
        private void CheckPending(int slotIndex)
        {
            int index = slotIndex - 1;
            _changeHistory.Remove(index);
            if (!_pendingChanges.ContainsKey(index))
                return;
            Debug.LogWarning("<color=yellow>TRUE CheckPending " + index + " " + _pendingChanges[index].Count + " {</color>");
            if (_pendingChanges[index].Count > 0)
                _pendingChanges[index].Dequeue()();            
        }

        /// <summary>
        /// Re-reads all slots from the server. The counter allows overlapping refreshes, so
        /// PendingUpdate turns false only after the last one answers. On completion all snapshots
        /// are cleared, because the fetched list has replaced every locally edited slot.
        /// </summary>
        private void UpdateSlots()
        {
            PendingUpdate = true;
            _pendingUpdateCount++;
            GetTrainingSlots(slots =>
            {
                Debug.LogWarning("<color=yellow>TRUE UpdateSlots {</color>");
                _pendingUpdateCount--;
                // Keeps the counter at zero or above if more replies arrive than were counted.
                _pendingUpdateCount = Mathf.Clamp(_pendingUpdateCount, 0, int.MaxValue);
                PendingUpdate = _pendingUpdateCount > 0;
                SlotsUpdated = true;
                _lastUpdateTime = DateTime.UtcNow;
                _changeHistory.Clear();
                foreach (var kv in _pendingChanges)
                    Debug.LogWarning("<color=yellow>Change in : " + kv.Key + " " + kv.Value.Count + " {</color>");
            }, null, true);
        }

        /// <summary>
        /// Fills the slot locally with a preview of a skill training before the server answers.
        /// TrainingId -1 marks the slot as not yet known to the server. StartTraining,
        /// BoostTraining, CancelTraining and AcceptTraining all return early for such a slot. The
        /// training cost is copied from the slot's own SoftCurrencyCost.
        /// </summary>
        private void UpdateSkill(int skillId, int playerId, int groundIndex)
        {
            PlayerSkill playerSkill = DataControllerRoot.GetSkillByIndex(skillId);
            TrainingSlotItem slotItem = DataControllerRoot.TrainingSlots[groundIndex - 1];
            PlayerInfo playerInfo = DataControllerRoot.GetPlayerById(playerId);
            slotItem.State = ETrainingSlotState.TrainingSkill;
            slotItem.BoostHardCost = playerSkill.CostHardCurrency;
            slotItem.CurrencyType = ECurrencyType.HardCurrency;
            slotItem.PlayerId = playerId;
            slotItem.TrainingCost = slotItem.SoftCurrencyCost;
            slotItem.TrainingDuration = playerSkill.TrainingDuration;
            // The current UTC time, expressed as the span since DateTime.MinValue.
            slotItem.TrainingStartTime = DateTime.UtcNow - DateTime.MinValue;
            slotItem.TrainingEndDate = DateTime.UtcNow.Add(slotItem.TrainingDuration);
            slotItem.TrainingType = ETrainingType.Skill;
            slotItem.SkillName = playerSkill.Name;
            slotItem.PlayerName = playerInfo.ShortName;
            slotItem.TrainingId = -1;
        }

        public void AddSkillTraining(int playerId, int skillId, int groundIndex, Action<ServerApiData.AddSkillTraining> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument playerArg = new ServerApiArgument("playerId", Convert.ToString(playerId));
            IServerApiArgument skillArg = new ServerApiArgument("skillId", Convert.ToString(skillId));
            IServerApiArgument indexArg = new ServerApiArgument("trainingGroundIndex", Convert.ToString(groundIndex));
            Action<ServerApiData.AddSkillTraining> successCallback = training => OnTrainingAdded(playerId, groundIndex, onDataUpdated, training);
            Action<RequestErrorData> onError = data => ProcessQueuedError(groundIndex, onRequestFailed, data);
            // If a request is already in flight, this one is queued and the slot is still updated
            // locally right away. The queued call re-enters this method later with the caller's
            // callbacks, which it wraps as this call does.
            if (!SetPendingSlot(groundIndex))
            {
                if (AddItemToQueue(groundIndex, () => AddSkillTraining(playerId, skillId, groundIndex, onDataUpdated, onRequestFailed)))
                {
                    // The queued call is previewed at once on top of the first pending edit. The
                    // snapshot is still the one from the first request, so a failure rolls back
                    // every edit on this slot.
                    UpdateSkill(skillId, playerId, groundIndex);
                    SlotsUpdated = true;
                }
                // No callback runs now in either case; when the queue is full, the call is dropped
                // entirely.
                return;
            }
            UpdateSkill(skillId, playerId, groundIndex);
            SlotsUpdated = true;
            // On success, OnTrainingAdded marks the player as on training, refreshes the slots and
            // releases the next queued call. On error, the slot is restored before the caller's
            // failure callback runs.
            SendRequest(successCallback, onError, playerArg, skillArg, indexArg);
        }

        /// <summary>
        /// Resolves the slot by training id and forwards to the slot-index overload.
        /// </summary>
        private void ProcessQueuedError(bool byTrainingId, int trainingId, Action<RequestErrorData> failCallback, RequestErrorData errorData)
        {
            TrainingSlotItem slot = GetSlotByTrainingId(trainingId);
            ProcessQueuedError(slot.Index, failCallback, errorData);
        }

        /// <summary>
        /// Reverts before notifying the caller, so the failure callback already sees the restored
        /// slot and an empty queue.
        /// </summary>
        private void ProcessQueuedError(int slotIndex, Action<RequestErrorData> failCallback, RequestErrorData errorData)
        {
            RevertPendingSlot(slotIndex);
            Helper.Callback.Invoke(failCallback, errorData);
        }

        /// <summary>
        /// Previews a body attribute training with values derived from the current attribute. For
        /// Strength with Power 4, the duration is (4 + 1) * 90 = 450 seconds, the boost cost is 5,
        /// the soft cost is 4 * 50 = 200, and the value goes from 4 to 5. A characteristic outside
        /// the three handled cases leaves value at 0, which gives 90 seconds, cost 0 and boost cost
        /// 1.
        /// </summary>
        private void UpdateCharacteristic(int playerId, EPlayerCharacteristicType characteristic, int groundIndex)
        {
            TrainingSlotItem slotItem = DataControllerRoot.TrainingSlots[groundIndex - 1];
            PlayerInfo playerInfo = DataControllerRoot.GetPlayerById(playerId);
            int value = 0;
            switch (characteristic)
            {
                case EPlayerCharacteristicType.Strength:
                    value = playerInfo.BodySkills.Power;
                    break;
                case EPlayerCharacteristicType.Agility:
                    value = playerInfo.BodySkills.Agility;
                    break;
                case EPlayerCharacteristicType.Speed:
                    value = playerInfo.BodySkills.Speed;
                    break;
            }
            int time = (value + 1) * 90;
            slotItem.State = ETrainingSlotState.TrainingSkill;
            slotItem.BoostHardCost = value + 1;
            slotItem.CurrencyType = ECurrencyType.HardCurrency;
            slotItem.PlayerId = playerId;
            slotItem.SoftCurrencyCost = value * 50;
            slotItem.TrainingCost = value * 50;
            slotItem.TrainingDuration = TimeSpan.FromSeconds(time);
            slotItem.TrainingStartTime = DateTime.UtcNow - DateTime.MinValue;
            slotItem.TrainingEndDate = DateTime.UtcNow.Add(slotItem.TrainingDuration);
            slotItem.TrainingType = ETrainingType.BodyAttribute;
            slotItem.CharacteristicName = characteristic.ToString();
            slotItem.PrevCharacteristicValue = value;
            slotItem.NewCharacteristicValue = value + 1;
            slotItem.TrainingId = -1;
            slotItem.PlayerName = playerInfo.ShortName;
        }

        public void AddCharacteristicTraining(int playerId, EPlayerCharacteristicType characteristic, int groundIndex, 
            Action<ServerApiData.AddCharacteristicTraining> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument playerArg = new ServerApiArgument("playerId", Convert.ToString(playerId));
            // Sent as the lower-cased enum name, so Strength becomes strength.
            IServerApiArgument typeArg = new ServerApiArgument("characteristic", characteristic.ToString().ToLower());
            IServerApiArgument indexArg = new ServerApiArgument("trainingGroundIndex", Convert.ToString(groundIndex));
            Action<ServerApiData.AddCharacteristicTraining> successCallback = training => OnTrainingAdded(playerId, groundIndex, onDataUpdated, training);
            Action<RequestErrorData> onError = data => ProcessQueuedError(groundIndex, onRequestFailed, data);
            if (!SetPendingSlot(groundIndex))
            {
                // Same queueing and preview rule as AddSkillTraining: the preview applies only
                // when the call was queued.
                if (AddItemToQueue(groundIndex, () => AddCharacteristicTraining(playerId, characteristic, groundIndex, onDataUpdated, onRequestFailed)))
                {
                    UpdateCharacteristic(playerId, characteristic, groundIndex);
                    SlotsUpdated = true;
                }
                return;
            }
            UpdateCharacteristic(playerId, characteristic, groundIndex);
            SlotsUpdated = true;
            SendRequest(successCallback, onError, playerArg, typeArg, indexArg);
        }

        /// <summary>
        /// Linear search that returns the first slot with this id, or null. Every previewed slot
        /// shares -1, which is why callers reject that value.
        /// </summary>
        private TrainingSlotItem GetSlotByTrainingId(int trainingId)
        {
            TrainingSlotItem slot = null;
            foreach (TrainingSlotItem item in DataControllerRoot.TrainingSlots)
                if (item.TrainingId == trainingId)
                {
                    slot = item;
                    break;
                }
            return slot;
        }

        public void StartTraining(int trainingId, Action<ServerApiData.StartTraining> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            TrainingSlotItem item = GetSlotByTrainingId(trainingId);
            if (item == null || item.TrainingId == -1)
                return;
            // item.Index is one-based here, since SetPendingSlot and ProcessQueuedError subtract
            // one themselves.
            Action<ServerApiData.StartTraining> successCallback = training => OnSlotsChanged(onDataUpdated, training, item.Index);
            Action<RequestErrorData> onError = data => ProcessQueuedError(item.Index, onRequestFailed, data);
            if (!SetPendingSlot(item.Index))
            {
                if (AddItemToQueue(item.Index, () => StartTraining(trainingId, onDataUpdated, onRequestFailed)))
                {
                    // Previews the started state; the snapshot from the first pending request is
                    // kept for rollback.
                    item.State = ETrainingSlotState.Training;
                    SlotsUpdated = true;
                }
                return;
            }
            item.State = ETrainingSlotState.Training;
            SlotsUpdated = true;
            IServerApiArgument trainingArg = new ServerApiArgument("trainingId", Convert.ToString(trainingId));
            SendRequest(successCallback, onError, trainingArg);
        }

        /// <summary>
        /// Follows the same claim, queue and preview pattern as StartTraining, previewing the
        /// Boosting state.
        /// </summary>
        public void BoostTraining(int trainingId, Action<ServerApiData.BoostTraining> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            TrainingSlotItem item = GetSlotByTrainingId(trainingId);
            if (item == null || item.TrainingId == -1)
                return;
            Action<ServerApiData.BoostTraining> successCallback = training => OnSlotsChanged(onDataUpdated, training, item.Index);
            Action<RequestErrorData> onError = data => ProcessQueuedError(item.Index, onRequestFailed, data);
            if (!SetPendingSlot(item.Index))
            {
                if (AddItemToQueue(item.Index, () => BoostTraining(trainingId, onDataUpdated, onRequestFailed)))
                {
                    item.State = ETrainingSlotState.Boosting;
                    SlotsUpdated = true;
                }
                return;
            }
            item.State = ETrainingSlotState.Boosting;
            SlotsUpdated = true;
            IServerApiArgument trainingArg = new ServerApiArgument("trainingId", Convert.ToString(trainingId));
            SendRequest(successCallback, onError, trainingArg);
        }

        /// <summary>
        /// Follows the claim and queue pattern, but the preview clears the player's IsOnTraining
        /// flag instead of changing the slot.
        /// </summary>
        public void CancelTraining(int trainingId, Action<ServerApiData.CancelTraining> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            TrainingSlotItem item = GetSlotByTrainingId(trainingId);
            if (item == null || item.TrainingId == -1)
                return;
            Action<ServerApiData.CancelTraining> successCallback = training => OnSlotsChanged(onDataUpdated, training, item.Index);
            Action<RequestErrorData> onError = data => ProcessQueuedError(item.Index, onRequestFailed, data);
            if (!SetPendingSlot(item.Index))
            {
                if (AddItemToQueue(item.Index, () => CancelTraining(trainingId, onDataUpdated, onRequestFailed)))
                {
                    DataControllerRoot.GetPlayerById(item.PlayerId).IsOnTraining = false;
                    SlotsUpdated = true;
                }
                return;
            }
            DataControllerRoot.GetPlayerById(item.PlayerId).IsOnTraining = false;
            SlotsUpdated = true;
            IServerApiArgument trainingArg = new ServerApiArgument("trainingId", Convert.ToString(trainingId));
            SendRequest(successCallback, onError, trainingArg);
        }

        /// <summary>
        /// Neither queued nor previewed: if the slot already has a snapshot, the call returns
        /// without any callback. A failure goes straight to the caller, since nothing local has
        /// changed.
        /// </summary>
        public void AcceptTraining(int trainingId, Action<ServerApiData.AcceptTraining> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            TrainingSlotItem item = GetSlotByTrainingId(trainingId);
            if (item == null || item.TrainingId == -1)
                return;
            if (_changeHistory.ContainsKey(item.Index - 1) || _changeHistory.ContainsKey(item.Index - 1))
                return;
            // On success, it flags every matching player as needing an update and as off training,
            // keeps the share popup data, and starts a slot refresh before the caller's callback
            // runs.
            Action<ServerApiData.AcceptTraining> methodName = training =>
            {
                int playerId = training.PlayerInfoData.PlayerId;
                for (int i = 0; i < DataControllerRoot.UserPlayers.Length; i++)
                    if (DataControllerRoot.UserPlayers[i].PlayerId == playerId)
                    {
                        DataControllerRoot.UserPlayers[i].IsUpdateRequired = true;
                        DataControllerRoot.UserPlayers[i].IsOnTraining = false;
                    }
                AcceptedTrainingSharePopupInfo = training.SharePopupInfo;
                UpdateSlots();
                DataControllerRoot.ProcessCallback(onDataUpdated, training);
            };
            IServerApiArgument trainingArg = new ServerApiArgument("trainingId", Convert.ToString(trainingId));
            SendRequest(methodName, onRequestFailed, trainingArg);
        }

        /// <summary>
        /// Always asks the server. TrainingSlots is replaced before the caller's callback, so
        /// UpdateSlots' completion code runs against the new list; the trainingSlots entry is
        /// written afterwards.
        /// </summary>
        public void GetTrainingSlots(Action<ServerApiData.GetTrainingSlots> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null, bool overwriteData = false)
        {
            TimeSpan timeSpan = DataControllerRoot.DateTimeDifference(typeof(ServerApiData.GetTrainingSlots), "trainingSlots");
            Action<ServerApiData.GetTrainingSlots> handler = slots =>
            {
                DataControllerRoot.TrainingSlots = slots.SlotItems;
                DataControllerRoot.ProcessCallback(onDataUpdated, slots);
                DataControllerRoot.InsertDataIntoTable(typeof(ServerApiData.GetTrainingSlots), string.Empty, "trainingSlots");
            };
            SendRequest(handler, onRequestFailed);
        }

        /// <summary>
        /// The skill list is stored before the callback, so the callback can read
        /// DataControllerRoot.AvailableSkills.
        /// </summary>
        public void GetAvailableSkills(Action<ServerApiData.AvailableSkills> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            Action<ServerApiData.AvailableSkills> handler = skills =>
            {
                DataControllerRoot.AvailableSkills = skills.Skills;
                DataControllerRoot.ProcessCallback(onDataUpdated, skills);
            };
            SendRequest(handler, onRequestFailed);
        }

        /// <summary>
        /// Passes the caller's callbacks straight through; no slot or queue state is touched.
        /// </summary>
        public void BuyPremiumTrainingGround(int groundIndex, Action<ServerApiData.BuyPremiumTraining> onDataUpdated, Action<RequestErrorData> onRequestFailed = null)
        {
            IServerApiArgument groundArg = new ServerApiArgument("trainingGroundIndex", Convert.ToString(groundIndex));
            SendRequest(onDataUpdated, onRequestFailed, groundArg);
        }

        #endregion Training slots

        /// <summary>
        /// Marks the first player with this id as on training, then continues as for any other slot
        /// change.
        /// </summary>
        private void OnTrainingAdded<T>(int playerId, int groundIndex, Action<T> successCallback, T data) where T : IServerApiResponse
        {
            foreach (PlayerInfo info in DataControllerRoot.UserPlayers)
                if (info.PlayerId == playerId)
                {
                    info.IsOnTraining = true;
                    break;
                }
            OnSlotsChanged(successCallback, data, groundIndex);
        }

        /// <summary>
        /// Refreshes the slots, sends the slot's next queued request and then hands the reply to
        /// the caller's callback.
        /// </summary>
        private void OnSlotsChanged<T>(Action<T> successCallback, T data, int groundIndex) where T : IServerApiResponse
        {
            UpdateSlots();
            // Frees this slot before the refresh answers, so the dequeued call can claim it at
            // once.
            CheckPending(groundIndex);
            DataControllerRoot.ProcessCallback(successCallback, data);
        }

        /// <summary>
        /// True only when no request holds the one-based slot and nothing is queued for it; an
        /// emptied leftover queue counts as free.
        /// </summary>
        public bool CanAcceptSlot(int slotIndex)
        {
            return !_changeHistory.ContainsKey(slotIndex - 1) && (!_pendingChanges.ContainsKey(slotIndex - 1) || _pendingChanges[slotIndex-1].Count == 0);
        }

        /// <summary>
        /// Share data from the latest successful AcceptTraining reply.
        /// </summary>
        public SharePopupInfo AcceptedTrainingSharePopupInfo { get; private set; }
        //when slots changed after training request
        public bool SlotsUpdated { get; set; }
        /// <summary>
        /// True while at least one refresh started by UpdateSlots is unanswered.
        /// </summary>
        public bool PendingUpdate { get; set; }

    }
}
