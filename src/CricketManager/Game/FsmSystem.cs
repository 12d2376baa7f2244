/*
 * Keeps one state object per type argument in a dictionary and switches between them. The first
 * state added becomes current without its OnStateEnter being called. Each transition calls
 * OnStateExit on the current state, swaps, and passes the transition arguments to OnStateEnter. A
 * null state, a duplicate type or an unknown target is logged with Debug.LogError and ignored
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CricketManager.Game
{
    public class FsmSystem   // State machine system
    {
        #region Public methods

        /// <summary>
        /// The key is T, not the runtime type of the state, so lookups must use the same type
        /// argument that was used when the state was added.
        /// </summary>
        public void AddState<T>(PlayerFsmState state) where T : PlayerFsmState
        {
            Type stateType = typeof(T);
            if (state == null)
            {
                Debug.LogError("FSM ERROR: Null reference is not allowed");
                return;
            }

            // The first state added becomes current immediately, but it is not entered.
            if (_states.Count == 0)
            {
                _states.Add(stateType, state);
                CurrentState = state;
                return;
            }

            // This scan turns a duplicate key into a logged error, where Dictionary.Add would
            // throw.
            foreach (Type s in _states.Keys)
            {
                if (s == stateType)
                {
                    Debug.LogError(string.Format("FSM ERROR: State : {0} are already added", state));
                    return;
                }
            }
            _states.Add(stateType, state);
        }
        public void DeleteState<T>() where T : PlayerFsmState
        {
            Type stateType = typeof(T);
            if (stateType == null)
            {
                Debug.LogError("FSM ERROR: Null state is not allowed");
                return;
            }

            foreach (Type s in _states.Keys)
            {
                if (s == stateType)
                {
                    // Returning straight after Remove avoids continuing a foreach over a modified
                    // collection, which would throw. CurrentState keeps its reference even if its
                    // type is removed.
                    _states.Remove(s);
                    return;
                }
            }

            Debug.LogError(string.Format("FSM ERROR: Cannot delete state : {0}. State are not in the list", stateType));
        }
        public void PerformTransition<T>(params object[] args) where T : PlayerFsmState
        {
            Type stateType = typeof(T);
            if (stateType == null)
            {
                Debug.LogError("FSMState ERROR: NullTransition is not allowed");
                return;
            }

            if (!_states.ContainsKey(stateType))
            {
                Debug.LogError(string.Format("FSM ERROR: Cannot make transition to state : {0}. State are not in the list", stateType));
                return;
            }

            // Moving to the type already current still runs exit and then enter on the same
            // object, so states read their arguments afresh.
            if (CurrentState != null)
            {
                CurrentState.OnStateExit();
            }
            CurrentState = _states[stateType];
            CurrentState.OnStateEnter(args);
        }
        public PlayerFsmState CurrentState { get; private set; }

        #endregion

        #region Private fields

        /// <summary>
        /// There is one instance per state type, and the same instances are reused across
        /// transitions.
        /// </summary>
        private readonly Dictionary<Type, PlayerFsmState> _states = new Dictionary<Type, PlayerFsmState>();
        #endregion
    }
}
