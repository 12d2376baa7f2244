/*
 * Stack of substates hosted under a parent UnityAppState, each added as a component on its own
 * child GameObject named after its stack index. Initialize must run first: it stores the console
 * and parent and creates the "Substates" root that CreateState adds children to. A push
 * deactivates and disables the current top before adding the new substate. A pop removes the top
 * and re-enables and reactivates the one beneath it. A pushed substate is activated only if the
 * parent state is active, while SetState activates it unconditionally; the list is created on the
 * first push or set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	internal class UnityAppSubstateManager : UnityMonoBehaviour, IAppStateManager
	{
		internal void Initialize(UnityAppState parentState, IConsole console)
		{
			_console = console;
			_parentState = parentState;

			_contentRootGo = gameObject.CreateChild("Substates");
		}

		#region IAppStateManager

		public IAppState ActiveState
		{
			get
			{
				int count = (_states != null) ? _states.Count : 0;

				// The top of the stack is the last list element; the result is null before
				// anything is pushed or after everything has been popped.
				return (count > 0) ? _states[count - 1] : null;
			}
		}

		public bool CanSwitchState { get { return true; } }

		public void PushState<T>(params object[] args) where T : class, IPdaState
		{
			PushState(typeof (T), args);
		}

		public void PushState(Type stateType, params object[] args)
		{
			if (_states == null)
			{
				_states = new List<UnityAppSubstate>();
			}
			else if (_states.Count > 0)
			{
				UnityAppSubstate substate = _states[_states.Count - 1];

				substate.Deactivate();
				substate.SetEnabled(false);
			}

			_console.Log(this, "PushSubstate '{0}'", stateType.Name);

			// The current count becomes the stack index and the child's name; for example, the
			// third substate pushed onto an empty stack gets index 2.
			UnityAppSubstate state = CreateState(stateType, _states.Count);

			state.Push(args);

			if (_parentState.IsActive)
			{
				state.Activate();
			}

			_states.Add(state);
		}

		public void SetState<T>(params object[] args) where T : class, IPdaState
		{
			SetState(typeof (T), args);
		}

		public void SetState(Type stateType, params object[] args)
		{
			if (_states == null)
			{
				_states = new List<UnityAppSubstate>();
			}
			else if (_states.Count > 0)
			{
				UnityAppSubstate substate = _states[_states.Count - 1];

				// SetState replaces only the top entry; substates below it stay in the list
				// unchanged.
				_states.Remove(substate);
				
				PopStateInternal(substate);
			}

			_console.Log(this, "SetSubstate '{0}'", stateType.Name);

			UnityAppSubstate state = CreateState(stateType, _states.Count);

			state.Push(args);
			state.Activate();

			_states.Add(state);
		}

		public void PopState()
		{
			if (_states != null && _states.Count > 0)
			{
				UnityAppSubstate substate = _states[_states.Count - 1];

				_console.Log(this, "PopSubstate '{0}'", substate.Name);

				_states.Remove(substate);
				
				PopStateInternal(substate);

				if (_states.Count > 0)
				{
					UnityAppSubstate newSubstate = _states[_states.Count - 1];

					newSubstate.SetEnabled(true);
					newSubstate.Activate();
				}
			}
		}

		public void PopAll()
		{
			_console.Log(this, "PopAllSubstates");

			if (_states != null)
			{
				PopStatesInternal();
			}
		}

		#endregion
		#region IServiceManager

		public string Name { get { return _parentState.Name; } }

		#endregion
		#region Privates

		private IConsole _console;
		private UnityAppState _parentState;
		private GameObject _contentRootGo;
		private List<UnityAppSubstate> _states;

		#endregion
		#region Privates

		private void PopStateInternal(UnityAppSubstate state)
		{
			state.Deactivate();
			state.Pop(true);
		}

		private void PopStatesInternal()
		{
			// Substates are popped from bottom to top in list order, and the list is cleared only
			// after every entry has been popped.
			foreach (UnityAppSubstate state in _states)
			{
				PopStateInternal(state);
			}

			_states.Clear();
		}

		private UnityAppSubstate CreateState(Type stateType, int stackIndex)
		{
			if (stateType.IsSubclassOf(typeof(UnityAppSubstate)))
			{
				GameObject go = _contentRootGo.CreateChild(stackIndex.ToString());
				UnityAppSubstate state = (UnityAppSubstate) go.AddComponent(stateType);

				state.Initialize(this, stackIndex, _parentState);

				return state;
			}
			else
			{
				throw new ArgumentException(string.Format("Invalid argument type '{0}', UnityAppSubstate subclass expected", stateType.Name), "stateType");
			}
		}

		#endregion
	}
}
