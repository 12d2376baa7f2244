/*
 * Base behaviour that resolves dependencies from the object's nearest container.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public class UnityMonoBehaviour : MonoBehaviour
	{
		public T ResolveDependency<T>() where T : class
		{
			return UnityDependencyResolver.Resolve<T> (gameObject);
		}
	}
}
