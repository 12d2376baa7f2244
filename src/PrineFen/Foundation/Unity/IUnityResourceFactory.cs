using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	// Resource factory is provided by the app
	// that integrates Foundation library.
	public interface IUnityResourceFactory
	{
		/// <summary>
		/// Builds a new game object for a resource type id.
		/// </summary>
		GameObject CreateResource(int resourceTypeId);
	}
}
