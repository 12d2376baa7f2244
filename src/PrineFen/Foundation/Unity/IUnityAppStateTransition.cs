/*
 * Transition from one app state to another, stepped as an enumerator, with an active flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public interface IUnityAppStateTransition
	{
		bool IsActive { get; }

		IEnumerator Execute(
			UnityAppState stateFrom,
			UnityAppState stateTo);
	}
}
