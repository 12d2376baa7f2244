/*
 * Named context exposing the main camera, the content and input roots, and their enabled flags.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public interface IUnityAppStateData: INamedContext
	{
		Camera MainCamera { get; }
		GameObject MainCameraGo { get; }
		GameObject ContentRootGo { get; }
		bool ContentEnabled { get; set; }
		GameObject InputRootGo { get; }
		bool InputEnabled { get; }
	}
}
