/*
 * Placeholder state manager that meets IAppStateManager without keeping any state stack: it
 * reports no active state, refuses switching, and ignores every push, set and pop request.
 */
using System;

namespace PrineFen.Foundation.Unity
{
	internal sealed class UnityAppDummyStateManager : UnityServiceManager, IAppStateManager
	{
		#region IAppStateManager

		public IAppState ActiveState { get { return null; } }
		/// <summary>
		/// Callers that check this before switching will not try a switch through this manager.
		/// </summary>
		public bool CanSwitchState { get { return false; } }

		public void PushState<T>(params object[] args) where T : class, IPdaState {}
		public void PushState(Type stateType, params object[] args) {}

		public void SetState<T>(params object[] args) where T : class, IPdaState {}
		public void SetState(Type stateType, params object[] args) {}

		public void PopState() {}
		public void PopAll() {}

		#endregion

		#region IServiceManager

		public override string Name { get { return "DummyStateManager"; } }

		#endregion
	}
}
