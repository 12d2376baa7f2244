/*
 * Describes a state transition whose fade duration and color can be set.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public interface IUnityAppFadeTransition: IUnityAppStateTransition
	{
		float FadeTime { get; set; }
		Color FadeColor { get; set; }
	}
}
