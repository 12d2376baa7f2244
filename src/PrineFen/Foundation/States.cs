using System;

namespace PrineFen.Foundation
{
	/// <summary>
	/// How a state is shown over the states below it.
	/// </summary>
	public enum StatePresentationModeId
	{
		FullScreen,
		Grouping,
		Popup,
		Parallel,
	}

	public enum StateTransitionTypeId
	{
		None,
		Push,
		Set,
		Pop,
	}

	public enum PdaStackOperationId
	{
		Push,
		Set,
		Pop,
		PopAll,
	}

	/// <summary>
	/// A state of the pushdown automaton that the state switcher runs.
	/// </summary>
	public interface IPdaState
	{
		bool IsActive { get; }
		void Exit();
	}

	public interface IAppState : IPdaState, INamedContext
	{
		StatePresentationModeId PresentationMode { get; }
	}

	/// <summary>
	/// The state stack: push a state on top, set one in place of all, pop the top or all.
	/// </summary>
	public interface IPdaStateSwitcher
	{
		void PushState<T>(params object[] args) where T : class, IPdaState;
		void PushState(Type stateType, params object[] args);
		void SetState<T>(params object[] args) where T : class, IPdaState;
		void SetState(Type stateType, params object[] args);
		void PopState();
		void PopAll();
	}

	public interface IAppStateManager : IPdaStateSwitcher, IServiceManager
	{
		IAppState ActiveState { get; }
		bool CanSwitchState { get; }
	}
}
