using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	/// <summary>
	/// Interface for generic Game Resource object.
	/// </summary>
	public interface IUnityResource: IUnityGameView, IDisposable
	{
		int Id { get; }

		int TypeId { get; }
		string TypeName { get; }

		/// <summary>
		/// Reusable resources are returned to a pool and reset through ResetToDefaults.
		/// </summary>
		bool IsReusable { get; }

		void ResetToDefaults();
	}
}
