/*
 * Resolves a dependency for a GameObject from the nearest UnityDependencyContainer on it or its
 * ancestors, inactive ones included. When there is none, it falls back to the app root's resolver.
 */
using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public static class UnityDependencyResolver
	{

		public static object Resolve (Type resolveType, GameObject go)
		{
			var container = go.transform.GetComponentInParent<UnityDependencyContainer> (true);
			if (container != null) {
				return container.Resolve (resolveType);
			} else {
				return ResolveGlobal (resolveType);
			}
		}

		public static T Resolve<T> (GameObject go) where T : class
		{
			var container = go.transform.GetComponentInParent<UnityDependencyContainer> (true);
			if (container != null) {
				return container.Resolve<T> ();
			} else {
				return (T)ResolveGlobal (typeof(T));
			}
		}

		static object ResolveGlobal (Type resolveType)
		{
			if (!UnityAppRoot.IsCreated) {
				// Without a created app root there is no global resolver, so the type is reported
				// as unresolvable.
				throw new DependencyResolveException (resolveType);
			}
			return UnityAppRoot.RootDependencyResolver.Resolve (resolveType);
		}
	}
}
