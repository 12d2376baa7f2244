/*
 * Runs one delivery of a cricket match as a chain of Unity state components held on a single
 * controller object. Initialize creates that object, adds one component per sub-state, maps each
 * EPlayGameSubStates value to its component in PlayGameStates and disables them all. For each
 * throw, SetThrowStates picks a special moment, and the builder for that moment appends the
 * ordered sub-states to ThrowStates; at the same time it draws random catch types and replay
 * cameras. SetSubState then walks that list, deinitializing and disabling the current component
 * before enabling and initializing the next. SetInningResultData must run before a throw is built,
 * and InitializeCommonRoot must run before any transition that is not signal-driven away from an
 * IPlayGameState.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PrineFen.Foundation.Unity;

namespace CricketManager.Game
{
    /// <summary>
    /// Static fields hold the controller created by Initialize, its object and the shared common
    /// root, so the static helpers below always act on the last initialized instance; calling
    /// Initialize again replaces the controller and its object.
    /// </summary>
    public class GamePlayController : UnityServiceManager, IGamePlay
    {
        #region Fields

        /// <summary>
        /// Name given to the child GameObject that Initialize creates under the root.
        /// </summary>
        private const string cControllerName = "PlayGameController";

        /// <summary>
        /// The sub-state component that is currently enabled. It is null until the first
        /// SetGameState, and it is the one SetGameState deinitializes before switching.
        /// </summary>
        private UnityMonoBehaviour _currentState;
        /// <summary>
        /// Maps each special moment to the builder that appends its sub-states to ThrowStates; the
        /// bool argument says whether a replay entry is added. SetSpecialMomentDictionary rebuilds
        /// it.
        /// </summary>
        private Dictionary<ESpecialMoments, System.Action<bool>> _specialMomentDictionary = new Dictionary<ESpecialMoments, System.Action<bool>>();

        /// <summary>
        /// Created by InitializeCommonRoot; SetGameState uses it to stop coroutines and Dispose
        /// disposes it.
        /// </summary>
        private static CommonRoot _commonRoot;
        /// <summary>
        /// Resolved anew on each SetThrowStates call. SetFieldPlayersToCatchBall reads the catcher
        /// ID from it, so that method depends on SetThrowStates having run.
        /// </summary>
        private static IUserGameData _dataController;

        private static GamePlayController _gamePlayController;
        /// <summary>
        /// Set by SetThrowStates and cleared by SetFieldPlayersToCatchBall, so catchers are chosen
        /// at most once per built throw.
        /// </summary>
        private bool _newThrow;
        private static GameObject _controllerGo;

        #endregion

        #region Properties
#endregion
        #region Game state components
        /// <summary>
        /// Filled by FillGamePlayComponents with the components on the controller object; each is
        /// also registered in PlayGameStates under its EPlayGameSubStates value.
        /// </summary>
        public CaughtState CaughtState { get; private set; }
        public BowledState BowledState { get; private set; }
        public StumpedState StumpedState { get; private set; }
        public Boundary6State Boundary6State { get; private set; }
        public Boundary4State Boundary4State { get; private set; }
        public LbwState LbwState { get; private set; }
        public BowlerThrowBallState BowlerThrowBallState { get; private set; }
        public ThrowsResultState ThrowsResultState { get; private set; }
        public WideBallState WideBallState { get; private set; }
        public MatchIntroState MatchIntroState { get; private set; }
        public BatsmanResultState BatsmanResultState { get; private set; }
        public HitWicketState HitWicketState { get; private set; }
        public NoBallState NoBallState { get; private set; }
        public BowlerResultState BowlerResultState { get; private set; }
        public RunOutState RunOutState { get; private set; }
        public RunsState RunsState { get; private set; }
        #endregion
        /// <summary>
        /// Lookup used by SetGameState and GetStateDuration; every FillPlayGameStates call replaces
        /// it with a new dictionary.
        /// </summary>
        public Dictionary<EPlayGameSubStates, UnityMonoBehaviour> PlayGameStates { get; private set; }
        /// <summary>
        /// Ordered sub-states for the current throw, built by one of the Set...State builders. The
        /// same list is also filled and emptied by GetSpecialMomentDuration.
        /// </summary>
        public List<EPlayGameSubStates> ThrowStates { get; set; }
        /// <summary>
        /// Position in ThrowStates. The int overload of SetSubState sets it directly; the enum
        /// overload only adds one to it.
        /// </summary>
        public int CurrentStateIndex { get; set; }
        public ESpecialMoments SpecialMoment { get; set; }
        public EReplayCameraType CameraReplayType { get; private set; }
        public EPlayerCatchType FielderCatchType { get; private set; }
        public EPlayerCatchType WicketKeeperCatchType { get; private set; }
        public ECameraFollowThrowAnimationType CameraFollowThrowAnimationType { get; private set; }

        public List<FieldPlayer> FieldersToWaitBall { get; set; }
        public List<FieldPlayer> PlayersToCatchBall { get; set; }

        /// <summary>
        /// Fielder picked by SetFieldPlayersToCatchBall to catch the ball; it is left out of
        /// PlayersToCatchBall.
        /// </summary>
        public FieldPlayer CatcherPlayer { get; set; }

        public FieldPlayer PlayerToRun { get; set; }

        /// <summary>
        /// Scene references and player lists. This must be set through SetInningResultData before
        /// InitializeThrowStates or SetFieldPlayersToCatchBall reads PlayersData from it.
        /// </summary>
        public InningsResultData InningsResultData { get; private set; }
        public ThrowAnimationData ThrowData { get; private set; }

        public CameraHelper CameraHelper { get; set; }

        public ISpecialMomentImagesController SpecialMomentImagesController { get; private set; }
        public IFansManager FansManager { get; private set; }
        #region Methods
        /// <summary>
        /// Creates the child object under root and adds the controller and every state component to
        /// it. It then builds the state map and disables each state, so that SetGameState is the
        /// only place a state gets enabled. Returns the same static instance that the other static
        /// helpers use.
        /// </summary>
        public static IGamePlay Initialize(GameObject root)
        {
            _controllerGo = new GameObject(cControllerName);
            _controllerGo.transform.parent = root.transform;

            // The new object has no controller yet, so one is added here. FillGamePlayComponents
            // writes through _gamePlayController, so this assignment must come first.
            _gamePlayController = GetTransformComponent<GamePlayController>(_controllerGo);

            FillGamePlayComponents(_controllerGo);
            FillPlayGameStates();

            foreach (var state in _gamePlayController.PlayGameStates.Values)
            {
                state.enabled = false;
            }
            return _gamePlayController;
        }
        /// <summary>
        /// Creates the CommonRoot service manager on rootGo and keeps it in the static field shared
        /// with SetGameState and Dispose.
        /// </summary>
        public static ICommonRoot InitializeCommonRoot(GameObject rootGo)
        {
            _commonRoot = UnityUtility.CreateServiceManager<CommonRoot>(rootGo, true);
            return _commonRoot;
        }

        public void SetInningResultData(InningsResultData inningsResultData)
        {
            this.InningsResultData = inningsResultData;
        }

        /// <summary>
        /// Destroys all state components and disposes the images controller and the common root. It
        /// also drops the scene references held by InningsResultData before releasing that object.
        /// </summary>
        public void Dispose()
        {
            DisposePlayGameStates();
            if (SpecialMomentImagesController != null)
                SpecialMomentImagesController.Dispose();

            if (InningsResultData != null)
            {
                InningsResultData.Wicket = null;
                InningsResultData.RivalTeamForm = null;
                InningsResultData.TeamForm = null;
                InningsResultData = null;
            }

            if (_commonRoot != null)
            {
                _commonRoot.Dispose();
            }
            // The components were just destroyed, so these calls add a fresh set to the controller
            // object and rebuild PlayGameStates, leaving the map filled after disposal.
            FillGamePlayComponents(_controllerGo);
            FillPlayGameStates();
            Debug.Log("Dispose GamePlayController");
        }

        /// <summary>
        /// Switches to the given sub-state without looking it up in ThrowStates, then adds one to
        /// CurrentStateIndex. The index therefore tracks the list only if newSubState is the next
        /// entry in it.
        /// </summary>
        public void SetSubState(EPlayGameSubStates newSubState, params object[] args)
        {
            SetGameState(newSubState, args);
            CurrentStateIndex++;
        }
        /// <summary>
        /// Activates the sub-state at stateIndex in ThrowStates. An index below 0, or at or past
        /// Count, returns at once and leaves the current state and index unchanged; for example,
        /// with four entries, index 4 is ignored.
        /// </summary>
        public void SetSubState(int stateIndex, params object[] args)
        {
            if (stateIndex >= ThrowStates.Count || stateIndex < 0)
            {
                return;
            }
            var subState = ThrowStates[stateIndex];

            SetGameState(subState, args);

            CurrentStateIndex = stateIndex;
        }
        /// <summary>
        /// Forwards objs to the active sub-state. Nothing happens when no state is active or when
        /// the active one does not implement IPlayGameState.
        /// </summary>
        public void SendParams(params object[] objs)
        {
            var gameState = _currentState as IPlayGameState;
            if (gameState != null)
                gameState.ReceiveParams(objs);
        }

        /// <summary>
        /// Starts a new throw using the moment stored in the user game data's ThrowBallResult. It
        /// resets ThrowStates and re-arms SetFieldPlayersToCatchBall.
        /// </summary>
        public void SetThrowStates(bool addReplay)
        {
            _newThrow = true;
            _dataController = ResolveDependency<IUserGameData>();
            ThrowStates = new List<EPlayGameSubStates>();
            SpecialMoment = _dataController.ThrowBallResult.MatchKeyMomentType;
            InitializeThrowStates(SpecialMoment, addReplay);
        }

        /// <summary>
        /// Works like the other overload, but for a moment chosen by the caller; SpecialMoment is
        /// set later inside InitializeThrowStates.
        /// </summary>
        public void SetThrowStates(ESpecialMoments specialMoment, bool addReplay)
        {
            _newThrow = true;
            _dataController = ResolveDependency<IUserGameData>();
            ThrowStates = new List<EPlayGameSubStates>();
            InitializeThrowStates(specialMoment, addReplay);
        }

        /// <summary>
        /// Re-adds any missing state components and rebuilds the map. GetTransformComponent returns
        /// components that already exist, so calling this twice does not duplicate them.
        /// </summary>
        public void InitializeGameState()
        {
            FillGamePlayComponents(_controllerGo);
            FillPlayGameStates();
        }

        /// <summary>
        /// Reads the duration from the registered component and returns 0 if that component does
        /// not implement IPlayGameState. The dictionary indexer throws for a sub-state that was
        /// never registered.
        /// </summary>
        public float GetStateDuration(EPlayGameSubStates subState)
        {
            var duration = _gamePlayController.PlayGameStates[subState] as IPlayGameState;

            if (duration == null) return 0f;
            return duration.GetStateDuration();
        }

        /// <summary>
        /// Estimates how long a moment's full sequence lasts. It runs the moment's builder with a
        /// replay into the emptied ThrowStates and sums each entry's duration, so a replayed state
        /// counts twice. A moment with no builder gives TimeSpan.Zero. ThrowStates is cleared again
        /// at the end, so any sequence built earlier by SetThrowStates is lost.
        /// </summary>
        public System.TimeSpan GetSpecialMomentDuration(ESpecialMoments moment)
        {
            if (_specialMomentDictionary == null || _specialMomentDictionary.Count == 0)
            {
                // Builds the builder map on first use, because InitializeThrowStates may not have
                // run yet.
                SetSpecialMomentDictionary();
            }

            if (!_specialMomentDictionary.ContainsKey(moment)) return System.TimeSpan.Zero;
            {
                ThrowStates = ThrowStates ?? new List<EPlayGameSubStates>();
                ThrowStates.Clear();

                _specialMomentDictionary[moment].Invoke(true);

                float duration = 0f;

                // For Bowled this adds BowlerThrowBallState, BowledState, ThrowResultState,
                // BowledState and BatsmanResultState; with durations of 2, 3, 1, 3 and 2 seconds
                // the result is 11 seconds.
                foreach (var state in ThrowStates)
                {
                    duration += GetStateDuration(state);
                }
                ThrowStates.Clear();
                return System.TimeSpan.FromSeconds((double)duration);
            }
        }

        /// <summary>
        /// Chooses the catcher and the nearby fielders once per built throw. Later calls return at
        /// once until SetThrowStates runs again.
        /// </summary>
        public void SetFieldPlayersToCatchBall()
        {
            if (!_newThrow)
            {
                return;
            }
            _newThrow = false;

            // Starts from a random fielder. The int overload of Random.Range excludes the upper
            // bound, so every list index can come out; an empty fielder list gives index 0 and the
            // indexer throws.
            CatcherPlayer = InningsResultData.PlayersData.FieldPlayers[Random.Range(0, InningsResultData.PlayersData.FieldPlayers.Count)];

            // Replaces the random pick with the fielder whose PlayerId equals the catcher ID in
            // the throw result. If several match, the last one wins; if none match, the random
            // pick stays.
            foreach (FieldPlayer field in InningsResultData.PlayersData.FieldPlayers)
            {
                if (field.PlayerId == _dataController.ThrowBallResult.FieldingResult.CatcherPlayerID)
                {
                    CatcherPlayer = field;
                }
            }

            PlayersToCatchBall = new List<FieldPlayer>();

            // Collects fielders strictly closer than 60 units to the ball's current position; one
            // at exactly 60 units is left out.
            foreach (var player in InningsResultData.PlayersData.FieldPlayers)
            {
                if (Vector3.Distance(player.CricketPlayer.transform.position,
                    InningsResultData.CricketBall.transform.position) < 60f)
                {
                    PlayersToCatchBall.Add(player);
                }
            }
            // Removing the catcher leaves only the other nearby fielders in the list.
            if (PlayersToCatchBall.Contains(CatcherPlayer))
            {
                PlayersToCatchBall.Remove(CatcherPlayer);
            }
        }

        /// <summary>
        /// Replaces any earlier FansManager with one built from data.
        /// </summary>
        public void InitializeFansManager(FansManagerData data)
        {
            FansManager = new FansManager(data);
        }

        /// <summary>
        /// Builds a bowled throw in this order: delivery, the moment, the throw result, an optional
        /// replay of the moment, then the batsman result. The other dismissal and boundary builders
        /// below follow the same order with their own moment state.
        /// </summary>
        private void SetBowledState(bool addReplay = false)
        {
           ThrowStates.Add(EPlayGameSubStates.BowlerThrowBallState);
           ThrowStates.Add(EPlayGameSubStates.BowledState);
           ThrowStates.Add(EPlayGameSubStates.ThrowResultState);
           
           if (addReplay)
           {
               ThrowStates.Add(EPlayGameSubStates.BowledState);
           }
           ThrowStates.Add(EPlayGameSubStates.BatsmanResultState);
        }

        private void SetStumpedState(bool addReplay = false)
        {
            ThrowStates.Add(EPlayGameSubStates.BowlerThrowBallState);
            ThrowStates.Add(EPlayGameSubStates.StumpedState);
            ThrowStates.Add(EPlayGameSubStates.ThrowResultState);
            
            if (addReplay)
            {
                ThrowStates.Add(EPlayGameSubStates.StumpedState);
            }
            ThrowStates.Add(EPlayGameSubStates.BatsmanResultState);
        }

        private void SetCaughtState(bool addReplay = false)
        {
            ThrowStates.Add(EPlayGameSubStates.BowlerThrowBallState);
            ThrowStates.Add(EPlayGameSubStates.CaughtState);
            ThrowStates.Add(EPlayGameSubStates.ThrowResultState);
            
            if (addReplay)
            {
                ThrowStates.Add(EPlayGameSubStates.CaughtState);
            }
            ThrowStates.Add(EPlayGameSubStates.BatsmanResultState);
        }

        private void SetLbwState(bool addReplay = false)
        {
            ThrowStates.Add(EPlayGameSubStates.BowlerThrowBallState);
            ThrowStates.Add(EPlayGameSubStates.LbwState);
            ThrowStates.Add(EPlayGameSubStates.ThrowResultState);

            if (addReplay)
            {
                ThrowStates.Add(EPlayGameSubStates.LbwState);
            }
            ThrowStates.Add(EPlayGameSubStates.BatsmanResultState);
        }

        private void SetHitWicketState(bool addReplay = false)
        {
            ThrowStates.Add(EPlayGameSubStates.BowlerThrowBallState);
            ThrowStates.Add(EPlayGameSubStates.HitWicketState);
            ThrowStates.Add(EPlayGameSubStates.ThrowResultState);

            if (addReplay)
            {
                ThrowStates.Add(EPlayGameSubStates.HitWicketState);
            }
            ThrowStates.Add(EPlayGameSubStates.BatsmanResultState);
        }

        private void SetBoundary4State(bool addReplay = false)
        {
            ThrowStates.Add(EPlayGameSubStates.BowlerThrowBallState);
            ThrowStates.Add(EPlayGameSubStates.Boundary4State);
            ThrowStates.Add(EPlayGameSubStates.ThrowResultState);
            
            if (addReplay)
            {
                ThrowStates.Add(EPlayGameSubStates.Boundary4State);
            }
            ThrowStates.Add(EPlayGameSubStates.BatsmanResultState);
        }

        private void SetBoundary6State(bool addReplay = false)
        {
            ThrowStates.Add(EPlayGameSubStates.BowlerThrowBallState);
            ThrowStates.Add(EPlayGameSubStates.Boundary6State);
            ThrowStates.Add(EPlayGameSubStates.ThrowResultState);
            
            if (addReplay)
            {
                ThrowStates.Add(EPlayGameSubStates.Boundary6State);
            }
            ThrowStates.Add(EPlayGameSubStates.BatsmanResultState);
        }

        /// <summary>
        /// Uses the same order as the dismissal builders, but the sequence ends with
        /// BowlerResultState instead of BatsmanResultState; the NoBall builder below does the same.
        /// </summary>
        private void SetWideBallState(bool addReplay = false)
        {
            ThrowStates.Add(EPlayGameSubStates.BowlerThrowBallState);
            ThrowStates.Add(EPlayGameSubStates.WideBallState);
            ThrowStates.Add(EPlayGameSubStates.ThrowResultState);
            
            if (addReplay)
            {
                ThrowStates.Add(EPlayGameSubStates.WideBallState);
            }
            ThrowStates.Add(EPlayGameSubStates.BowlerResultState);
        }

        private void SetNoBallState(bool addReplay = false)
        {
            ThrowStates.Add(EPlayGameSubStates.BowlerThrowBallState);
            ThrowStates.Add(EPlayGameSubStates.NoBallState);
            ThrowStates.Add(EPlayGameSubStates.ThrowResultState);
            
            if (addReplay)
            {
                ThrowStates.Add(EPlayGameSubStates.NoBallState);
            }
            ThrowStates.Add(EPlayGameSubStates.BowlerResultState);
        }

        private void SetRunOutState(bool addReplay = false)
        {
            ThrowStates.Add(EPlayGameSubStates.BowlerThrowBallState);
            ThrowStates.Add(EPlayGameSubStates.RunOutState);
            ThrowStates.Add(EPlayGameSubStates.ThrowResultState);
            
            if (addReplay)
            {
                ThrowStates.Add(EPlayGameSubStates.RunOutState);
            }
            ThrowStates.Add(EPlayGameSubStates.BatsmanResultState);
        }

        /// <summary>
        /// Runs always gets exactly four entries. There is no replay step, so the addReplay
        /// argument has no effect here.
        /// </summary>
        private void SetRunsState(bool addReplay = false)
        {
            ThrowStates.Add(EPlayGameSubStates.BowlerThrowBallState);
            ThrowStates.Add(EPlayGameSubStates.RunsState);
            ThrowStates.Add(EPlayGameSubStates.ThrowResultState);
            ThrowStates.Add(EPlayGameSubStates.BatsmanResultState);
        }

        /// <summary>
        /// Fetches or adds each state component on controllerGo and stores it in the matching
        /// property of the static controller. It needs _gamePlayController to be set first.
        /// </summary>
        private static void FillGamePlayComponents(GameObject controllerGo)
        {
            _gamePlayController.CaughtState = GetTransformComponent<CaughtState>(controllerGo);
            _gamePlayController.BowledState = GetTransformComponent<BowledState>(controllerGo);
            _gamePlayController.StumpedState = GetTransformComponent<StumpedState>(controllerGo);
            _gamePlayController.Boundary6State = GetTransformComponent<Boundary6State>(controllerGo);
            _gamePlayController.Boundary4State = GetTransformComponent<Boundary4State>(controllerGo);
            _gamePlayController.LbwState = GetTransformComponent<LbwState>(controllerGo);
            _gamePlayController.BowlerThrowBallState = GetTransformComponent<BowlerThrowBallState>(controllerGo);
            _gamePlayController.ThrowsResultState = GetTransformComponent<ThrowsResultState>(controllerGo);
            _gamePlayController.WideBallState = GetTransformComponent<WideBallState>(controllerGo);
            _gamePlayController.MatchIntroState = GetTransformComponent<MatchIntroState>(controllerGo);
            _gamePlayController.BatsmanResultState = GetTransformComponent<BatsmanResultState>(controllerGo);
            _gamePlayController.HitWicketState = GetTransformComponent<HitWicketState>(controllerGo);
            _gamePlayController.NoBallState = GetTransformComponent<NoBallState>(controllerGo);
            _gamePlayController.BowlerResultState = GetTransformComponent<BowlerResultState>(controllerGo);
            _gamePlayController.RunOutState = GetTransformComponent<RunOutState>(controllerGo);
            _gamePlayController.RunsState = GetTransformComponent<RunsState>(controllerGo);
        }

        /// <summary>
        /// Returns the existing component of type T, or adds one if there is none. Unity's
        /// overloaded null check also treats a destroyed component as missing, so a new one is
        /// added after DestroyImmediate.
        /// </summary>
        private static T GetTransformComponent<T>(GameObject transform)
            where T : MonoBehaviour
        {
            var component = transform.GetComponent<T>();
            if (component == null)
            {
                return transform.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// Creates a new map each time, so the Add calls cannot clash with keys left from an
        /// earlier fill.
        /// </summary>
        private static void FillPlayGameStates()
        {
            _gamePlayController.PlayGameStates = new Dictionary<EPlayGameSubStates, UnityMonoBehaviour>();

            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.CaughtState,
                _gamePlayController.CaughtState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.BowledState,
                _gamePlayController.BowledState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.StumpedState,
                _gamePlayController.StumpedState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.Boundary6State,
                _gamePlayController.Boundary6State);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.Boundary4State,
                _gamePlayController.Boundary4State);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.LbwState,
                _gamePlayController.LbwState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.BowlerThrowBallState,
                _gamePlayController.BowlerThrowBallState);
            // The ThrowResultState key maps to the ThrowsResultState property.
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.ThrowResultState,
                _gamePlayController.ThrowsResultState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.WideBallState,
                _gamePlayController.WideBallState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.MatchIntroState,
                _gamePlayController.MatchIntroState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.BatsmanResultState,
                _gamePlayController.BatsmanResultState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.HitWicketState,
                _gamePlayController.HitWicketState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.NoBallState,
                _gamePlayController.NoBallState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.BowlerResultState,
                _gamePlayController.BowlerResultState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.RunOutState,
                _gamePlayController.RunOutState);
            _gamePlayController.PlayGameStates.Add(EPlayGameSubStates.RunsState,
                _gamePlayController.RunsState);

        }

        /// <summary>
        /// Destroys each registered component immediately rather than at the end of the frame, then
        /// empties the map. The properties keep pointing at the destroyed components until the next
        /// fill.
        /// </summary>
        private static void DisposePlayGameStates()
        {
            foreach (var keyValuePair in _gamePlayController.PlayGameStates)
            {
                DestroyImmediate(keyValuePair.Value);
            }

            _gamePlayController.PlayGameStates.Clear();
        }

        /// <summary>
        /// Prepares one throw: it resolves the images controller, rebuilds the builder map, creates
        /// fresh ThrowAnimationData, and picks random catch types. It then runs the builder for the
        /// moment and picks the replay settings.
        /// </summary>
        private void InitializeThrowStates(ESpecialMoments specialMoment, bool addReplay)
        {
            SpecialMomentImagesController = ResolveDependency<ISpecialMomentImagesController>();
            SetSpecialMomentDictionary();

            // A new object per throw, so values from the previous throw do not carry over; the
            // striker body point type starts at its default.
            ThrowData = new ThrowAnimationData();
            ThrowData.StrikerBodyPointType = default(StrikerBatsman.EBatsmanBodyPointType);

            SpecialMoment = specialMoment;
          
            // Picks a random catch point key of the wicket keeper. The int Range excludes Count,
            // and an empty dictionary makes ElementAt throw.
            var index = (int)Random.Range(0, InningsResultData.PlayersData.WicketKeeper.CatchPoints.Count);
            WicketKeeperCatchType = InningsResultData.PlayersData.WicketKeeper.CatchPoints.Keys.ElementAt(index);

            // Only the first fielder's catch points are used to pick the shared fielder catch
            // type.
            index = (int)Random.Range(0, InningsResultData.PlayersData.FieldPlayers[0].CatchPoints.Count);
            FielderCatchType = InningsResultData.PlayersData.FieldPlayers[0].CatchPoints.Keys.ElementAt(index);

            // A moment without a builder throws KeyNotFoundException here, before any replay type
            // is set.
            _specialMomentDictionary[SpecialMoment].Invoke(addReplay);

            // Random.value lies between 0 and 1, so the near-wicket replay is chosen on about half
            // of the throws.
            ThrowData.IsReplayCameraNearWicket = Random.value > 0.5f;
            SetReplayType(SpecialMoment);
        }

        /// <summary>
        /// Rebuilt from scratch on each call, so Add never meets a duplicate key; eleven moments
        /// are mapped.
        /// </summary>
        private void SetSpecialMomentDictionary()
        {
            _specialMomentDictionary = new Dictionary<ESpecialMoments, System.Action<bool>>();

            _specialMomentDictionary.Add(ESpecialMoments.Boundary4, SetBoundary4State);
            _specialMomentDictionary.Add(ESpecialMoments.Boundary6, SetBoundary6State);
            _specialMomentDictionary.Add(ESpecialMoments.Bowled, SetBowledState);
            _specialMomentDictionary.Add(ESpecialMoments.Caught, SetCaughtState);
            _specialMomentDictionary.Add(ESpecialMoments.HitWicket, SetHitWicketState);
            _specialMomentDictionary.Add(ESpecialMoments.LegBeforeWicket, SetLbwState);
            _specialMomentDictionary.Add(ESpecialMoments.NoBall, SetNoBallState);
            _specialMomentDictionary.Add(ESpecialMoments.RunOut, SetRunOutState);
            _specialMomentDictionary.Add(ESpecialMoments.Runs, SetRunsState);
            _specialMomentDictionary.Add(ESpecialMoments.Stumped, SetStumpedState);
            _specialMomentDictionary.Add(ESpecialMoments.WideBall, SetWideBallState);
        }

        /// <summary>
        /// Collects the camera types allowed for the moment and picks one at random. Every moment
        /// in the builder map has at least one entry here, so the pick always has a choice; NoBall
        /// and WideBall choose between two cameras with equal odds.
        /// </summary>
        private void SetReplayType(ESpecialMoments specialMoment)
        {
            List<EReplayCameraType> positionlist = new List<EReplayCameraType>();

            switch (specialMoment)
            {
                case ESpecialMoments.Bowled:
                case ESpecialMoments.Stumped:
                case ESpecialMoments.HitWicket:
                    positionlist.Add(EReplayCameraType.CameraNearWicket);
                    break;
                case ESpecialMoments.Caught:
                case ESpecialMoments.LegBeforeWicket:
                case ESpecialMoments.RunOut:
                case ESpecialMoments.Boundary4:
                case ESpecialMoments.Boundary6:
                case ESpecialMoments.Runs:
                    positionlist.Add(EReplayCameraType.StadiumCamera);
                    break;
                case ESpecialMoments.NoBall:
                case ESpecialMoments.WideBall:
                    positionlist.Add(EReplayCameraType.CameraBehindBatsman);
                    positionlist.Add(EReplayCameraType.CameraNearWicket);
                    break;
            }

            int index = Random.Range(0, positionlist.Count);

            CameraReplayType = positionlist[index];

            // Draws an integer from 0 up to, but not including, the number of names in the enum,
            // and casts it straight to ECameraFollowThrowAnimationType.
            int index2 = Random.Range(0, System.Enum.GetNames(typeof(ECameraFollowThrowAnimationType)).Length);

            CameraFollowThrowAnimationType = (ECameraFollowThrowAnimationType)index2;
        }

        /// <summary>
        /// args must hold at least two items, with args[1] an EStateTransitionType; the whole array
        /// is then passed to the new state's Initialize.
        /// </summary>
        private void SetGameState(EPlayGameSubStates newSubState, params object[] args)
        {
            UnityMonoBehaviour newState = PlayGameStates[newSubState];
            var stateTransitionType = (EStateTransitionType)args[1];

            if (_currentState != null)
            {
                IPlayGameState stateGame = _currentState as IPlayGameState;
                if (stateGame != null)
                {
                    // Coroutines on the common root are stopped unless the switch was triggered by
                    // a signal; a signal-driven switch leaves them running.
                    if (stateTransitionType != EStateTransitionType.TransitionBySignal)
                    {
                        _commonRoot.EndAllCoroutines();
                    }
                    // Deinitialize runs before the old state is disabled, and the old state is
                    // disabled even when it is not an IPlayGameState.
                    stateGame.Deinitialize();
                }
                _currentState.enabled = false;
            }
            // The new state is enabled first and then initialized with the same args.
            _currentState = newState;
            _currentState.enabled = true;

            var gameState = _currentState as IPlayGameState;
            if (gameState != null)
                gameState.Initialize(args);
        }
        #endregion
    }

    #region Data Structs

    /// <summary>
    /// Plain holder for the throw and state positions, the time scale saved before a pause, and the
    /// pause flag.
    /// </summary>
    public class GamePlayData
    {
        public int CurrentThrowIndex { get; set; }
        public int CurrentStateIndex { get; set; }
        public float PreviousTimeScale { get; set; }
        public bool IsGameOnPause { get; set; }
    }

    /// <summary>
    /// Holds scene references assigned in the Unity inspector through serialized private fields and
    /// exposed as read-only properties, plus player and camera objects set at runtime.
    /// </summary>
    [System.Serializable]
    public class InningsResultData
    {
        [SerializeField]
        private GameObject _cricketBall;

        [Header("Player's point")] [SerializeField]
        private Transform _strikerBatsmanStartPosition;

        [SerializeField]
        private Transform _batsmanStartPosition;

        [SerializeField]
        private Transform _bowlerStartPosition;

        [SerializeField]
        private Transform _wicketKeeperStartPosition;

        [SerializeField]
        private Transform _firstUmpireStartPosition;

        [SerializeField]
        private Transform _secondUmpireStartPosition;

        [SerializeField]
        private Transform[] _strikerRunPoints;

        [SerializeField]
        private Transform[] _nonStrikerRunPoints;

        [SerializeField]
        private Transform _bowlerThrowPoint;

        [SerializeField]
        private Transform _bowlerNoBallThrowPoint;

        [SerializeField]
        private Transform _batsmanWalkPoint;

        [SerializeField]
        private Transform _batsmanStumpedPoint;

        [SerializeField]
        private Transform _batsmanHitWicketPoint0;

        [SerializeField]
        private Transform _batsmanHitWicketPoint1;

        [SerializeField]
        private Transform _bowledHappyPoint;

        [SerializeField]
        private Transform _spawnPoint;

        [SerializeField]
        private Transform _stumpedStartPoint;

        [Header("Wicket data")] [SerializeField]
        private GameObject _wicket;

        [SerializeField]
        private Transform[] _wicketPositions;

        [Header("Camera points")] [SerializeField]
        private AnimationCurve _cameraFovAnimationCurve;

        [SerializeField]
        private Transform _cameraThrowPointUpEnd;

        [SerializeField]
        private Transform _cameraWicketReplayPosition;

        [SerializeField]
        private Transform _cameraBatsmanReplayPosition;
        [SerializeField]
        private BezierCurve _matchIntroCameraCurve;

        [SerializeField]
        private Transform _matchIntroCameraLookPoint;

        [SerializeField]
        private Camera _nearWicketCamera;

        [Header("Camera stadium points")]
        [SerializeField]
        private StadiumCameraInfo[] _stadiumCameraPoints;


        [Header("Player Materials")]
        [SerializeField]
        private Material _teamForm;
        [SerializeField]
        private Material _rivalTeamForm;

        [Header("Fielder points")]
        [SerializeField]
        private StrategyFielderPoint[] _fieldPoints;


        public GameObject CricketBall { get { return _cricketBall; } }
        public StrategyFielderPoint[] FieldPoints { get { return _fieldPoints; } }
        public Transform StrikerBatsmanStartPosition { get { return _strikerBatsmanStartPosition; } }

        public Transform BatsmanStartPosition { get { return _batsmanStartPosition; } }

        public Transform BowlerStartPosition { get { return _bowlerStartPosition; } }

        public Transform WicketKeeperStartPosition { get { return _wicketKeeperStartPosition; } }

        public Transform FirstUmpireStartPosition { get { return _firstUmpireStartPosition; } }

        public Transform SecondUmpireStartPosition { get { return _secondUmpireStartPosition; } }
       
        public Transform SpawnPoint { get { return _spawnPoint; } }

        /// <summary>
        /// PlayersData, CameraControl and InGameCamera are not serialized and must be assigned at
        /// runtime; PlayersData supplies the fielders and wicket keeper that GamePlayController
        /// uses.
        /// </summary>
        public PlayersList PlayersData { get; set; }
        public CameraControl CameraControl { get; set; }
        public InGameCamera InGameCamera { get; set; }
        public Transform[] StrikerRunPoints { get { return _strikerRunPoints; } }

        public Transform[] NonStrikerRunPoints { get { return _nonStrikerRunPoints; } }

        public Transform BowlerThrowPoint { get { return _bowlerThrowPoint; } }

        public Transform BowlerNoBallThrowPoint { get { return _bowlerNoBallThrowPoint; } }

        /// <summary>
        /// Wicket, TeamForm and RivalTeamForm are the only serialized members with setters;
        /// GamePlayController.Dispose sets them to null.
        /// </summary>
        public GameObject Wicket { get { return _wicket; } set { _wicket = value; } }

        public Transform[] WicketPositions { get { return _wicketPositions; } }

        public Transform BatsmanWalkPoint { get { return _batsmanWalkPoint; } }

        public Transform BatsmanStumpedPoint { get { return _batsmanStumpedPoint; } }

        /// <summary>
        /// BatsmanLbwPoint returns the _batsmanHitWicketPoint0 field.
        /// </summary>
        public Transform BatsmanLbwPoint { get { return _batsmanHitWicketPoint0; } }

        public Transform BatsmanHitWicketPoint1 { get { return _batsmanHitWicketPoint1; } }

        public Transform BowledHappyPoint { get { return _bowledHappyPoint; } }

        public AnimationCurve CameraFovAnimationCurve { get { return _cameraFovAnimationCurve; } }

        public Transform CameraThrowPointUpEnd { get { return _cameraThrowPointUpEnd; } }

        public Transform CameraWicketReplayPosition { get { return _cameraWicketReplayPosition; } }

        public StadiumCameraInfo[] StadiumCameraPoints { get { return _stadiumCameraPoints; } }

        public Transform CameraBatsmanReplayPosition { get { return _cameraBatsmanReplayPosition; } }

        public BezierCurve MatchIntroCameraCurve { get { return _matchIntroCameraCurve; } }

        public Transform MatchIntroCameraLookPoint { get { return _matchIntroCameraLookPoint; } }

        public Material TeamForm { get { return _teamForm; } set { _teamForm = value; } }
        public Material RivalTeamForm { get { return _rivalTeamForm; } set { _rivalTeamForm = value; } }

        public Camera NearWicketCamera { get { return _nearWicketCamera; } }

        public Transform StumpedStartPoint { get { return _stumpedStartPoint; } }
    }
    #endregion
}
