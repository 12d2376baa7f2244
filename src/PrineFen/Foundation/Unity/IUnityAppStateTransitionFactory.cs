/*
 * Supplies a fade transition object for app state changes.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public interface IUnityAppStateTransitionFactory
	{
		IUnityAppFadeTransition GetFadeTransition();
	}
}
