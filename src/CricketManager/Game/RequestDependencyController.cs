/*
 * Keeps a RequestDependencyMap for each app section type, holding the server requests that load
 * that section's data. A tree says which sections' requests to send when a given section is
 * processed. Initialize must run first: it stores the server API and game data that every map is
 * built with, then registers the requests. It gives a tree only to GameMenuState, which lists
 * seven sections. ProcessSectionDependencies sends the pending requests of the listed sections.
 * Screens then read the results through SetResponseCallback, using the section type, the response
 * type and the index that registration returned.
 */
using System;
using System.Collections.Generic;
using PrineFen.Foundation.Unity;
using UnityEngine;

namespace CricketManager.Game
{
public class RequestDependencyController : UnityMonoBehaviour, IRequestDependencyController
{
    #region Data

    /// <summary>
    /// Handed to every RequestDependencyMap created here and set by Initialize, so a map created
    /// before Initialize would hold null references.
    /// </summary>
    private IUserGameData _gameData;
    private IServerApi _serverApi;

    /// <summary>
    /// Maps are keyed by the section's state type and created on demand by every Add and Process
    /// call.
    /// </summary>
    private readonly Dictionary<Type, RequestDependencyMap> _sectionDependencies =
        new Dictionary<Type, RequestDependencyMap>();

    /// <summary>
    /// Maps a section type to the ordered, duplicate-free list of sections whose requests it sends.
    /// </summary>
    private readonly Dictionary<Type, List<Type>> _sectionDependencyTree = new Dictionary<Type, List<Type>>();

    #endregion

    /// <summary>
    /// Drops every map, along with its completion flags and stored responses, and re-registers
    /// everything with the stored API and game data. As a result, Once requests will be sent again.
    /// </summary>
    public void ResetDependencies()
    {
        _sectionDependencies.Clear();
        _sectionDependencyTree.Clear();
        Initialize(_serverApi, _gameData);
    }

    /// <summary>
    /// Holds the type given to the last ProcessSectionDependencies call; it is null until that
    /// first call.
    /// </summary>
    public Type CurrentSection { get; set; }

    /// <summary>
    /// Sends only the requests of the sections listed in S's tree, not S's own map unless S lists
    /// itself. When S has no tree entry, it only records S and gives it a map.
    /// </summary>
    public void ProcessSectionDependencies<S>() where S : UnityAppState
    {
        CurrentSection = typeof(S);
        if (!_sectionDependencies.ContainsKey(CurrentSection))
        {
            // Creates S's map if missing, so that later SetResponseCallback<S, R> calls find one.
            _sectionDependencies.Add(CurrentSection, new RequestDependencyMap(_serverApi, _gameData));
        }

        if (!_sectionDependencyTree.ContainsKey(CurrentSection) || !_sectionDependencies.ContainsKey(CurrentSection))
        {
            return;
        }

        // Example: for GameMenuState the seven listed sections are sent in listing order, and
        // SendRequests itself skips Once requests that have already completed.
        foreach (var section in _sectionDependencyTree[CurrentSection])
        {
            if (_sectionDependencies.ContainsKey(section))
            {
                _sectionDependencies[section].SendRequests();
            }
            else
            {
                // A listed section that has no map yet, because nothing registered for it, is
                // logged and skipped; the remaining sections still run.
                Debug.LogError(string.Format("Section dependency {0} not set for {1}", section, CurrentSection));
            }
        }
    }

    /// <summary>
    /// Subscribes to the R request at index in S's map. If S has no map, the call returns and
    /// neither response nor error is ever invoked.
    /// </summary>
    public void SetResponseCallback<S, R>(Action<R> response, Action<RequestErrorData> error = null, int index = 0)
        where R : class, IServerApiResponse, new()
    {
        var ttype = typeof(S);
        if (!_sectionDependencies.ContainsKey(ttype))
        {
            return;
        }

        _sectionDependencies[ttype].SetResponseCallback(response, error, index);
    }

    /// <summary>
    /// Appends a request for response type R to S's map and returns its index among S's R requests.
    /// The first R registration for S gets 0, a second gets 1; SetResponseCallback takes this
    /// index.
    /// </summary>
    public int AddSectionDependency<S, R>(ERequestDependencyCallType callType, Action<R> callback,
        params IServerApiArgument[] args)
    {
        var ttype = typeof(S);
        if (!_sectionDependencies.ContainsKey(ttype))
        {
            _sectionDependencies.Add(ttype, new RequestDependencyMap(_serverApi, _gameData));
        }

        return _sectionDependencies[ttype].AddRequestDependency(args, callType, callback);
    }

    /// <summary>
    /// Registers the request with a null callback, so its result is reached only through
    /// SetResponseCallback.
    /// </summary>
    public int AddSectionDependency<S, R>(ERequestDependencyCallType callType, params IServerApiArgument[] args)
    {
        return AddSectionDependency<S, R>(callType, null, args);
    }

    /// <summary>
    /// Registers a request that does its own work: request receives a completion action and must
    /// invoke it, or the entry is never marked complete. T only keys the entry. No index is
    /// returned, so raw entries are subscribed by their position in registration order.
    /// </summary>
    public void AddSectionDependencyRaw<S, T>(Action<Action> request,
        ERequestDependencyCallType callType = ERequestDependencyCallType.Once)
    {
        var ttype = typeof(S);
        if (!_sectionDependencies.ContainsKey(ttype))
        {
            _sectionDependencies.Add(ttype, new RequestDependencyMap(_serverApi, _gameData));
        }

        _sectionDependencies[ttype].AddRawRequestDependency<T>(request, callType);
    }

    /// <summary>
    /// Adds sections to S's tree and skips any already listed: calling with (A, B) and then (B, C)
    /// leaves [A, B, C].
    /// </summary>
    public void AddSectionDependencyTree<S>(params Type[] sections)
    {
        var ttype = typeof(S);
        if (!_sectionDependencies.ContainsKey(ttype))
        {
            // Also gives S a map, because ProcessSectionDependencies requires both entries before
            // it sends anything.
            _sectionDependencies.Add(ttype, new RequestDependencyMap(_serverApi, _gameData));
        }

        if (!_sectionDependencyTree.ContainsKey(ttype))
        {
            _sectionDependencyTree.Add(ttype, new List<Type>());
        }

        foreach (var section in sections)
        {
            if (!_sectionDependencyTree[ttype].Contains(section))
            {
                _sectionDependencyTree[ttype].Add(section);
            }
        }
    }

    /// <summary>
    /// The fields are assigned before any registration because every map created below captures
    /// _serverApi and _gameData when it is constructed. Calling this again without
    /// ResetDependencies appends a second copy of each request at the next index.
    /// </summary>
    public void Initialize(IServerApi serverApi, IUserGameData gameData)
    {
        _gameData = gameData;
        _serverApi = serverApi;

        #region StadiumRootState Dependencies

        // Each callback copies fields of the response into _gameData when it arrives. As a Once
        // request, it is skipped by later sends once it has succeeded.
        AddSectionDependency<StadiumRootState, ServerApiData.GetStadiumInfo>
        (
            ERequestDependencyCallType.Once,
            info =>
            {
                _gameData.StadiumInfo = info.BuildingInfo;
                _gameData.MainStadiumInfo = info.StadiumInfo;
            }
        );

        AddSectionDependency<StadiumRootState, ServerApiData.GetHospitalInfo>
        (
            ERequestDependencyCallType.Once,
            info => { _gameData.HospitalInfo = info.BuildingInfo; }
        );

        AddSectionDependency<StadiumRootState, ServerApiData.GetTrainingInfo>
        (
            ERequestDependencyCallType.Once,
            info => { _gameData.TrainingInfo = info.BuildingInfo; }
        );

        #endregion

        #region Training Dependencies

        // Always, so the training slots are fetched again on every send.
        AddSectionDependency<TrainingRootState, ServerApiData.GetTrainingSlots>
        (
            ERequestDependencyCallType.Always,
            slots => { _gameData.TrainingSlots = slots.SlotItems; }
        );

        #endregion

        #region ProfileDependencies

        AddSectionDependency<ProfileRootState, ServerApiData.GetProfileInfo>
        (
            ERequestDependencyCallType.Once,
            profile => { _gameData.ProfileUser = profile.ProfileData; }
        );

        AddSectionDependency<ProfileRootState, ServerApiData.GetAvailableAvatars>
        (
            ERequestDependencyCallType.Once,
            avatars =>
            {
                _gameData.StockAvatar = avatars.StockAvatar;
                _gameData.BoughtAvatar = avatars.BoughtAvatar;
            }
        );

        AddSectionDependency<ProfileRootState, ServerApiData.GetAvailableFrames>
        (
            ERequestDependencyCallType.Once,
            frames => { gameData.AvailableFrames = frames.UserFrameInfos; }
        );

        AddSectionDependency<ProfileRootState, ServerApiData.GetProfileTrophies>
        (
            ERequestDependencyCallType.Once,
            trophies => { _gameData.ProfileTrophies = trophies.Trophies; }
        );

        AddSectionDependency<ProfileRootState, ServerApiData.GetUserAchievements>
        (
            ERequestDependencyCallType.Once,
            achievements => { _gameData.ProfileAchievements = achievements.Achievements; }
        );

        #endregion

        #region Transfers Dependencies

        // Always, so auction availability and start time are refreshed on every send.
        AddSectionDependency<TransfersRootState, ServerApiData.CheckTransfersAvailability>
        (
            ERequestDependencyCallType.Always,
            availability =>
            {
                _gameData.Transfers.AuctionAvailable = availability.TransfersAvailable;
                _gameData.Transfers.AuctionStartTime = availability.AuctionStartTime;
            }
        );

        // Sent as string arguments: limit "1000" and page "1".
        var freeAgentLimitArg = new ServerApiArgument("limit", Convert.ToString(1000));
        var freeAgentPageArg = new ServerApiArgument("page", Convert.ToString(1));

        // Registered without a callback, so the free agents stay in the dependency's stored
        // Response and reach screens only through SetResponseCallback<TransfersRootState,
        // GetFreeAgents>.
        AddSectionDependency<TransfersRootState, ServerApiData.GetFreeAgents>
        (
            ERequestDependencyCallType.Once,
            freeAgentLimitArg, freeAgentPageArg
        );

        #endregion

        #region CareerScene Dependencies

        // Each raw entry calls a Tournament method and invokes the completion action from that
        // method's callback, ignoring the data passed to it. Completion only marks the entry as
        // done.
        AddSectionDependencyRaw<CareerSceneState, ServerApiData.GetTournamentStatistics>(
            callback =>
            {
                _gameData.Tournament.GetTournamentStatistics
                (
                    (statistics) => { callback.Invoke(); }
                );
            },
            ERequestDependencyCallType.Once
        );

        AddSectionDependencyRaw<CareerSceneState, ServerApiData.GetPlayOffMatches>(
            callback =>
            {
                _gameData.Tournament.GetPlayOffMatches(
                    (data) => { callback.Invoke(); }
                );
            }
            , ERequestDependencyCallType.Once
        );

        AddSectionDependencyRaw<CareerSceneState, ServerApiData.GetScheduledMatches>(
            callback =>
            {
                _gameData.Tournament.GetScheduledMatches(
                    (matches) => { callback.Invoke(); }
                );
            }
            , ERequestDependencyCallType.Once
        );

        AddSectionDependencyRaw<CareerSceneState, ServerApiData.GetCurrentTournamentInfo>(action =>
        {
            _gameData.Tournament.GetCurrentTournamentInfo(
                info => { action.Invoke(); }
            );
        }, ERequestDependencyCallType.Once);

        #endregion

        #region Finance Dependencies

        // Uses the same raw pattern, going through UserFinance instead of Tournament.
        AddSectionDependencyRaw<FinanceRootState, ServerApiData.GetFinanceStadiumInfo>(action =>
        {
            _gameData.UserFinance.GetStadiumInfo(-1,
                info => { action.Invoke(); }
            );
        }, ERequestDependencyCallType.Once);

        #endregion

        // Processing GameMenuState sends the pending requests of these seven sections. A listed
        // section gets a map only once something registers for it, and Initialize registers
        // nothing for TeamRootState.
        AddSectionDependencyTree<GameMenuState>
        (
            typeof(StadiumRootState), typeof(TrainingRootState), typeof(ProfileRootState), typeof(TransfersRootState),
            typeof(TeamRootState), typeof(CareerSceneState), typeof(FinanceRootState)
        );
    }
}
}
