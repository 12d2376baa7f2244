/*
 * Runs the application state stack. Push, set, pop and pop-all requests are only queued, merged
 * with requests already pending, and applied by a coroutine that waits for the end of the frame.
 * That coroutine deactivates the current top state and applies the queued operations in order,
 * waiting for each pushed state's level to load. It then prunes inactive states and activates the
 * new top. States are UnityAppState components on children of this object, kept in _states from
 * bottom to top, and each is placed in the world next to the state below it.
 */
using System;
using UnityEngine;
using PrineFen.Foundation;
using System.Collections;
using System.Collections.Generic;

namespace PrineFen.Foundation.Unity
{
    internal sealed class UnityAppStateManager : UnityServiceManager, IAppStateManager, IUnityAppStateTransitionFactory
    {
        public override void Initialize()
        {
            base.Initialize();
            
            // The console has to be resolved before any state is pushed, since pushing logs
            // through it.
            _console = ResolveDependency<IConsole>();
        }

        #region IAppStateManager implementation
        
        public IAppState ActiveState
        {
            // Returns the top of the list, or null when it is empty; during a batch in progress
            // this can be a state that was already popped.
            get 
            { 
                int c = _states.Count;
                if (c > 0)
                {
                    return _states[c - 1];
                }
                
                return null;
            }
        }
        
        public bool CanSwitchState
        {
            get { return true; }
        }

        public void PushState<T>(params object[] args) where T : class, IPdaState
        {
            // Every request here only enqueues; nothing changes on the stack before the end of the
            // frame.
            AddStackOperation(new PdaStackOperation() { Operation = PdaStackOperationId.Push, StateArgs = args, StateType = typeof(T) });
        }
        
        public void PushState(Type stateType, params object[] args)
        {
            AddStackOperation(new PdaStackOperation() { Operation = PdaStackOperationId.Push, StateArgs = args, StateType = stateType });
        }
        
        public void SetState<T>(params object[] args) where T : class, IPdaState
        {
            AddStackOperation(new PdaStackOperation() { Operation = PdaStackOperationId.Set, StateArgs = args, StateType = typeof(T) });
        }

        public void SetState(Type stateType, params object[] args)
        {
            AddStackOperation(new PdaStackOperation() { Operation = PdaStackOperationId.Set, StateArgs = args, StateType = stateType });
        }

        public void PopState()
        {
            AddStackOperation(new PdaStackOperation() { Operation = PdaStackOperationId.Pop });
        }
        
        public void PopAll()
        {
            AddStackOperation(new PdaStackOperation() { Operation = PdaStackOperationId.PopAll });
        }
        
        #endregion

        /// <summary>
        /// The fade transition component is added on first request and reused afterwards.
        /// </summary>
        public IUnityAppFadeTransition GetFadeTransition()
        {
            UnityAppFadeTransition fadeTransition = gameObject.GetComponent<UnityAppFadeTransition>();
            if (fadeTransition == null)
            {
                fadeTransition = gameObject.AddComponent<UnityAppFadeTransition>();
            }
            
            return fadeTransition;
        }
        
        #region Private members

        private IUnityAppStateTransition _transition = null;
        /// <summary>
        /// Ordered bottom to top. Popped states stay in the list, inactive, until OnSwitchEnd
        /// removes them.
        /// </summary>
        private List<UnityAppState> _states = new List<UnityAppState>(4);
        private IConsole _console;

        private struct PdaStackOperation
        {
            public PdaStackOperationId Operation;
            public Type StateType;
            public object[] StateArgs;
        }

        /// <summary>
        /// Requests waiting for ProcessStackOperations, which applies them front to back.
        /// </summary>
        List<PdaStackOperation> _stackOperations = new List<PdaStackOperation>(4);
        
        /// <summary>
        /// Merges a request with the pending queue. Push after Pop is queued behind it, Pop cancels a
        /// pending Push, Set becomes PopAll then Push, and PopAll discards everything queued before
        /// it. The coroutine is started only when the queue was empty, so only one runs at a time.
        /// </summary>
        private void AddStackOperation(PdaStackOperation op)
        {
            // If it's Push operation and top operation in stack is command to
            // pop, the Push is queued after it so only the top state is replaced
            if (_stackOperations.Count > 0)
            {
                PdaStackOperation topStackOperation;
                int topOpIndex = _stackOperations.Count - 1;
                
                topStackOperation = _stackOperations[topOpIndex];
                
                if (op.Operation == PdaStackOperationId.Push)
                {
                    if (topStackOperation.Operation == PdaStackOperationId.Pop)
                    {
                        _stackOperations.Add(op);
                    }
                    else
                    {
                        _stackOperations.Add(op);
                    }
                }
                else if (op.Operation == PdaStackOperationId.Set)
                {
                    op.Operation = PdaStackOperationId.Push;
                    _stackOperations.Clear();
                    
                    // The queue was not empty, so the coroutine is already running; PopAll is
                    // queued directly without starting a second coroutine.
                    _stackOperations.Add(new PdaStackOperation() { Operation = PdaStackOperationId.PopAll });
                    _stackOperations.Add(op);
                }
                else if (op.Operation == PdaStackOperationId.Pop)
                {
                    // Pops after pending Pops accumulate. A Pop that follows a pending PopAll
                    // matches no branch and is dropped.
                    if (topStackOperation.Operation == PdaStackOperationId.Push)
                    {
                        // A Pop arriving after a pending Push cancels it, so Push X followed by
                        // Pop in the same frame leaves the stack untouched.
                        _stackOperations.RemoveAt(topOpIndex);
                    }
                    else if (topStackOperation.Operation == PdaStackOperationId.Set)
                    {
                        // The pending Set becomes a Pop. This case arises only when the Set was
                        // the first request in an empty queue.
                        _stackOperations[topOpIndex] = op;
                    }
                    else if (topStackOperation.Operation == PdaStackOperationId.Pop)
                    {
                        _stackOperations.Add(op);
                    }
                }
                else if (op.Operation == PdaStackOperationId.PopAll)
                {
                    _stackOperations.Clear();
                    _stackOperations.Add(op);
                }
            }
            else
            {
                _stackOperations.Add(op);
                
                // Only an empty queue starts the coroutine; requests arriving later in the same
                // frame are merged into this queue before it runs.
                StartCoroutine(ProcessStackOperations());
            }
        }

        private IEnumerator ProcessStackOperations()
        {
            // To avoid GC lag
            yield return new WaitForEndOfFrame();

            if (_stackOperations.Count > 0)
            {
                if (_states.Count > 0)
                {
                    // The top state is deactivated once per batch, not once per operation.
                    _states[_states.Count - 1].Deactivate();
                }
                
                while (_stackOperations.Count > 0)
                {
                    PdaStackOperation op = _stackOperations[0];
                    _stackOperations.RemoveAt(0);
                
                    if (op.Operation == PdaStackOperationId.Push)
                    {
                        // Yielding the level-load coroutine makes the next operation wait until
                        // the pushed state's level has loaded.
                        yield return PushState(PdaStackOperationId.Push, op.StateType, op.StateArgs);
                    }
                    else if (op.Operation == PdaStackOperationId.Set)
                    {
                        // A Set reaches this branch only when it started an empty queue. It pops
                        // every state, clears the list, unloads unused assets and runs a garbage
                        // collection, waiting a frame between steps, before pushing the new state.
                        foreach(UnityAppState state in _states)
                        { 
                            state.Pop(true);                            
                            yield return new WaitForEndOfFrame();
                        }
                        
                        _states.Clear();
                        yield return new WaitForEndOfFrame();
                        
                        Resources.UnloadUnusedAssets();
                        yield return new WaitForEndOfFrame();

                        System.GC.Collect();
                        yield return new WaitForEndOfFrame();
                        
                        yield return PushState(PdaStackOperationId.Set, op.StateType, op.StateArgs);
                    }
                    else if (op.Operation == PdaStackOperationId.Pop)
                    {
                        PopState(PdaStackOperationId.Pop);
                    }
                    else if (op.Operation == PdaStackOperationId.PopAll)
                    {
                        PopAllStates();
                    }
                }

                _stackOperations.Clear();

                // Popped states are removed only now, after the whole batch, so the top state
                // activated below is one that remains on the stack.
                OnSwitchEnd();
                
                if (_states.Count > 0)
                {
                    _states[_states.Count - 1].Activate();
                }
            }
        }

        private Coroutine PushState(PdaStackOperationId opType, Type stateType, object[] args)
        {
            // The stack index is one more than the current count, so the first state gets index 1
            // and its cameras sit at depth 10 and above.
            UnityAppState state = UnityAppState.Create(gameObject, stateType, _states.Count + 1, this, _console);
            
            _console.Log(this, "{0}State '{1}', {2}", opType, state.Name, Utility.GetObjectArrayInfo(args));
            
            // The position is computed from the current top before the new state is added to the
            // list.
            SetStatePosition(GetTopState(), state);
            
            _states.Add(state);
            
            // Push receives the arguments before the level starts loading.
            state.Push(args);

            return state.LoadLevel();
        }
        
        private void PopState(PdaStackOperationId opType)
        {
            UnityAppState state = null;
            // Searches from the top for the highest state that is still active, so several Pops in
            // one batch pop successive states.
            for (int i = _states.Count - 1; i >= 0 && state == null; i--)
            {
                // States popped earlier in this batch are already inactive.
                if (_states[i].gameObject.activeSelf)
                {
                    state = _states[i];
                }
            }
            if (state != null)
            {
                if (opType == PdaStackOperationId.Pop)
                {
                    _console.Log(this, "PopState '{0}'", state.Name);
                }
                
                state.Pop(false);
            }
        }

        private void PopAllStates()
        {
            _console.Log(this, "PopAll");
            
            // Every listed state is popped, including any already popped earlier in the same
            // batch.
            foreach (UnityAppState state in _states)
            {
                state.Pop(false);
            }
        }

        private void OnSwitchEnd()
        {
            if (_states.Count > 0)
            {
                // Deactivate states (In case of multiple Full-screen states - only the last one is active)
                bool active = true;

                // Walking down from the top, states stay active until the first full-screen state.
                // Every still-active state below it is deactivated here and then destroyed by the
                // next loop, so for [A full, B popup, C full, D popup] only C and D remain.
                for(int i = _states.Count - 1; i >= 0; i--)
                {
                    UnityAppState appState = _states[i];
                    
                    if (appState.gameObject.activeSelf)
                    {
                        appState.gameObject.SetActive(active);
                    }

                    if (appState.PresentationMode == StatePresentationModeId.FullScreen)
                    {
                        active = false;
                    }
                }                    

                // Remove popped other states states
                for(int i = _states.Count - 1; i >= 0; i--)
                {
                    UnityAppState appState = _states[i];
                    if (!appState.gameObject.activeSelf)
                    {
                        // Iterating from the end keeps the remaining indices valid while removing.
                        // Each removed state processes its exit before its object is destroyed.
                        _states.Remove(appState);
                        
                        appState.ProcessStateExit();
                        UnityEngine.Object.Destroy(appState.gameObject);
                    }
                }
            }
        }

        private IEnumerator DestroyState(GameObject go)
        {
            MonoBehaviour[] monos = go.GetComponentsInChildren<MonoBehaviour>(true);

            for (int i = 0; i < monos.Length; i++)
            {
                if (monos[i] != null)
                    UnityEngine.Object.Destroy(monos[i]);
                yield return null;
            }

            Debug.LogWarning(go.name);

            UnityEngine.Object.Destroy(go);
                    
            yield return null;
            Resources.UnloadUnusedAssets();
            yield return null;
            System.GC.Collect();
        }
        
        private void SetStatePosition(UnityAppState prevState, UnityAppState state)
        {
            // Flagged states go to the origin, and the first state of the stack goes to (100, 0,
            // 100). Any other state is shifted along x by half of both level sizes: with the
            // previous state at x 100, size1.x 20 and size2.x 30, the new state lands at x 125.
            if ((state.GetFlags() & UnityAppStateFlags.ForceZeroPosition) != 0)
            {
                state.transform.localPosition = new Vector3(0, 0, 0);
            }
            else if (prevState != null)
            {                
                Vector3 pos = prevState.transform.localPosition;
                
                Vector3 size1 = prevState.GetLevelSize();
                Vector3 size2 = state.GetLevelSize();

                // When the previous state sits at the origin with no level size, the new state
                // stays at the origin too.
                if (pos != Vector3.zero || size1 != Vector3.zero)
                {
                    pos.x += (size1.x + size2.x) * 0.5f;
                }

                state.transform.localPosition = pos;
            }
            else
            {
                state.transform.localPosition = new Vector3(100, 0, 100);
            }
        }
        
        private UnityAppState GetTopState()
        {
            if (_states.Count > 0)
            {
                return _states[_states.Count - 1];
            }
                
            return null;
        }

        private IUnityAppStateTransition GetTransition(UnityAppState lowerState, UnityAppState upperState, StateTransitionTypeId transitionType)
        {
            IUnityAppStateTransition transition = upperState.GetTransition(transitionType);
            if (transition == null)
            {
                transition = _transition;
            }
            
            return transition;
        }

        #endregion

        public override string Name
        {
            get { return "StateManager"; }
        }
    }
}
