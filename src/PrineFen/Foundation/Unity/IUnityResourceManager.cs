using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	/// <summary>
	/// Interface for Unity based resource manager for the engine.
	/// </summary>
	public interface IUnityResourceManager: IServiceManager
	{
		/// <summary>
		/// Must be assigned before the manager creates any resources.
		/// </summary>
		IUnityResourceFactory ResourceFactory { get; set; }

		IUnityResource GetResource(int resourceTypeId);
		T GetResource<T>(int resourceTypeId)
			where T : IUnityResource;

		/// <summary>
		/// Hands a resource back, where it may be pooled for reuse.
		/// </summary>
		void ReleaseResource(IUnityResource resource);

		void ClearResourcePool();
	}
}
