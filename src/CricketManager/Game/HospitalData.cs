/*
 * Keeps the hospital state: fitness and morale healing slots and the list of hospital players,
 * each cached for up to one day. The start, boost, cancel, accept and add actions send a bed or
 * player id. On success each one goes through OnSlotsChanged, which clears the caches for that
 * healing type so the next getter refetches. Accept also flags the matching user player as needing
 * an update. Cancelling morale healing first updates the cached player list in place.
 * GetHealingSlots routes by type, and its forced flag bypasses the cache. Hospital players are
 * fetched by a coroutine straight from ServerApi.
 */
using System;
using System.Collections;
using static CricketManager.Game.ServerApiData;

namespace CricketManager.Game
{
	public class HospitalData : DataControllerSection, IHospitalData 
    {
        #region Config
        /// <summary>
        /// One day; entries reported older than this are refetched.
        /// </summary>
        private readonly TimeSpan _updateRate = new TimeSpan(1, 0, 0, 0);
        #endregion

        #region Constructor
        public HospitalData(UserGameDataController controllerBase, IServerApi serverApi) :
                                                base(controllerBase, serverApi)
        {
        }
        #endregion
		#region Data
        /// <summary>
        /// Null means "not loaded". OnSlotsChanged nulls the fitness slots on any fitness change
        /// and the morale slots on any morale change.
        /// </summary>
        public HealingSlotItem[] FitnessSlotItems  { get; set; }
        public HealingSlotItem[] MoraleSlotItems { get; set; }

        /// <summary>
        /// Cleared together with the fitness slots on a fitness change, but kept on a morale
        /// change.
        /// </summary>
        public HospitalPlayerInfo[] FitnessPlayerInfos { get; set; } 
		#endregion

		#region Appeal
        public void StartHealing(int hospitalBedId, EHealingType type, Action<StartHealing> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			Action<StartHealing> successCallback = healing =>
            {
            	OnSlotsChanged(onDataUpdated, healing, type);
            };

			var hospitalBedIdArg = new ServerApiArgument("hospitalBedId", Convert.ToString(hospitalBedId));

			SendRequest(successCallback, onRequestFailed, hospitalBedIdArg);
		}

        public void BoostHealing(int hospitalBedId, EHealingType type, Action<BoostHealing> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			Action<BoostHealing> successCallback = healing =>
            {
            	OnSlotsChanged(onDataUpdated, healing, type);
            };

			var hospitalBedIdArg = new ServerApiArgument("hospitalBedId", Convert.ToString(hospitalBedId));

			SendRequest(successCallback, onRequestFailed, hospitalBedIdArg);
		}

        public void CancelHealing(int hospitalBedId, EHealingType type, Action<CancelHealing> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			Action<CancelHealing> successCallback = healing =>
            {
            	// The cancelled player's id comes from the response, so healing.PlayerInfo must be
            	// non-null.
            	OnHealingCanceled(healing.PlayerInfo.PlayerId, onDataUpdated, healing, type);
            };

			var hospitalBedIdArg = new ServerApiArgument("hospitalBedId", Convert.ToString(hospitalBedId));

			SendRequest(successCallback, onRequestFailed, hospitalBedIdArg);
		}

        public void AcceptHealing(int hospitalBedId, EHealingType type, Action<AcceptHealing> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			Action<AcceptHealing> successCallback = healing =>
            {
            	// Passing the returned player info makes OnSlotsChanged flag that player in the
            	// root's user player list for an update.
            	OnSlotsChanged(onDataUpdated, healing, type, healing.PlayerInfoData);
            };

			var hospitalBedIdArg = new ServerApiArgument("hospitalBedId", Convert.ToString(hospitalBedId));

			SendRequest(successCallback, onRequestFailed, hospitalBedIdArg);
		}

        public void AddHealing(int playerId, EHealingType type, int hospitalSlotIndex, Action<AddHealing> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
		{
			Action<AddHealing> successCallback = healing =>
            {
            	OnSlotsChanged(onDataUpdated, healing, type);
            };

			var arg0 = new ServerApiArgument("playerId", Convert.ToString(playerId));
            // The enum name is lowercased, e.g. Fitness is sent as "fitness".
            var arg1 = new ServerApiArgument("type", type.ToString().ToLower());
            var arg2 = new ServerApiArgument("hospitalSlotIndex", Convert.ToString(hospitalSlotIndex));

            SendRequest(successCallback, onRequestFailed, arg0, arg1, arg2);
        }
        #endregion

        #region Getters
        public void GetHospitalPlayers(Action<HospitalPlayerInfo[]> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null)
        {
            var elapsedTime = DataControllerRoot.DateTimeDifference(typeof(GetHospitalPlayers), "hospitalPlayers");

            // A cache hit passes the cached array itself to the callback, not a copy.
            if (FitnessPlayerInfos != null && elapsedTime < _updateRate)
            {
                DataControllerRoot.ProcessCallback(onDataUpdated, FitnessPlayerInfos);
                return;
            }

            Action<HospitalPlayerInfo[]> successCallback = infos =>
            {
                FitnessPlayerInfos = infos;
                DataControllerRoot.ProcessCallback(onDataUpdated, infos);
            };

            // Unlike the other getters, this fetch runs as a coroutine, and its callback receives
            // request.Data.Players instead of a response object.
            DataControllerRoot.Behaviour.StartCoroutine(ProcessGetHospitalPlayers(successCallback, onRequestFailed));
        }

        public void GetHealingSlots(EHealingType type, Action<GetHealingSlots> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null, bool forced = false)
        {
            // Every type other than Fitness is handled as morale.
            if (type == EHealingType.Fitness)
            {
                GetFitnessSlots(onDataUpdated, onRequestFailed, forced);
            }
            else
            {
                GetMoraleSlots(onDataUpdated, onRequestFailed, forced);
            }
        }

        private void GetFitnessSlots(Action<GetHealingSlots> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null, bool forced = false)
		{
            // The fitness and morale slot getters query the same type and key, so both caches are
            // judged by the same elapsed time.
            var elapsedTime = DataControllerRoot.DateTimeDifference(typeof(GetHealingSlots), "hospitalSlots");

            // forced set to true skips the cache even when the data is loaded and fresh.
            if (FitnessSlotItems != null && elapsedTime < _updateRate && !forced)
            {
                var result = new GetHealingSlots() { SlotItems = FitnessSlotItems };
                DataControllerRoot.ProcessCallback(onDataUpdated, result);
                return;
            }

            Action<GetHealingSlots> successCallback = slots =>
            {
                FitnessSlotItems = slots.SlotItems;
                DataControllerRoot.ProcessCallback(onDataUpdated, slots);
            };

            var typeArg = new ServerApiArgument("type", EHealingType.Fitness.ToString().ToLower());

            SendRequest(successCallback, onRequestFailed, typeArg);
        }

        private void GetMoraleSlots(Action<GetHealingSlots> onDataUpdated = null, Action<RequestErrorData> onRequestFailed = null, bool forced = false)
        {
            var elapsedTime = DataControllerRoot.DateTimeDifference(typeof(GetHealingSlots), "hospitalSlots");

            if (MoraleSlotItems != null && elapsedTime < _updateRate && !forced)
            {
                var result = new GetHealingSlots() { SlotItems = MoraleSlotItems };
                DataControllerRoot.ProcessCallback(onDataUpdated, result);
                return;
            }

            Action<GetHealingSlots> successCallback = slots =>
            {
                MoraleSlotItems = slots.SlotItems;
                DataControllerRoot.ProcessCallback(onDataUpdated, slots);
            };

            var typeArg = new ServerApiArgument("type", EHealingType.Morale.ToString().ToLower());

            SendRequest(successCallback, onRequestFailed, typeArg);
        }
        #endregion

        #region Private Tools
        private IEnumerator ProcessGetHospitalPlayers(Action<HospitalPlayerInfo[]> onDataUpdated = null,
                                                      Action<RequestErrorData> onRequestFailed = null)
        {
            var request = ServerApi.GetHospitalPlayers(DataControllerRoot.Token);
            yield return request.Execute();

            if (request.IsCompetedSuccessfully)
            {
                DataControllerRoot.ProcessCallback(onDataUpdated, request.Data.Players);
                yield break;
            }

            DataControllerRoot.ProcessRequestError(request, onRequestFailed);
        }

        private void OnHealingCanceled<T>(int canceledPlayerId, Action<T> successCallback, T data, EHealingType healingType) where T : IServerApiResponse
        {
            // Only a morale cancellation patches the cached player list: every entry with the
            // cancelled id has its morale bed set to Free. A fitness cancellation instead drops
            // the whole list in OnSlotsChanged.
            if(healingType == EHealingType.Morale && FitnessPlayerInfos != null)
            {
                foreach(var fitnessInfo in FitnessPlayerInfos)
                {
                    if(fitnessInfo.PlayerId == canceledPlayerId)
                    {
                        fitnessInfo.MoraleHospitalBedInfo.Status = EHealingSlotState.Free;
                    }
                }
            }

            OnSlotsChanged(successCallback, data, healingType);
        }

        private void OnSlotsChanged<T>(Action<T> successCallback, T data, EHealingType healingType, PlayerInfo playerInfo = null) where T : IServerApiResponse
        {
            // Fitness clears the fitness slots and the player list; Morale clears only the morale
            // slots; any other type clears nothing.
            switch(healingType)
            {
                case EHealingType.Fitness:
                    FitnessSlotItems = null;
                    FitnessPlayerInfos = null;
                    break;
                case EHealingType.Morale:
                    MoraleSlotItems = null;
                    break;
            }

            if(playerInfo != null)
            {
                var pid = playerInfo.PlayerId;

                // Every user player with the matching id is flagged, with no early exit.
                // UserPlayers must be non-null whenever a playerInfo is passed, or this loop
                // throws.
                for(int i = 0; i < DataControllerRoot.UserPlayers.Length; ++i)
                {
                    if(DataControllerRoot.UserPlayers[i].PlayerId == pid)
                    {
                        DataControllerRoot.UserPlayers[i].IsUpdateRequired = true;
                    }
                }
            }

            // The caller's callback runs only after the caches have been cleared, so any getter it
            // calls will refetch.
            DataControllerRoot.ProcessCallback(successCallback, data); 
        }
        #endregion
    }
}
