/*
 * Gives a scene object the container and resolver interfaces. Each non-generic Register and
 * Resolve throws NotSupportedException until a subclass overrides it, and the generic overloads
 * pass typeof(T) to the non-generic ones.
 */
using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public abstract class UnityDependencyContainer : MonoBehaviour, IDependencyContainer, IDependencyResolver
	{
		#region IDependencyContainer implementation

		public virtual void Register (Type ifaceType, Type implType, bool asSingleton = true)
		{
			throw new NotSupportedException ();
		}

		public virtual void Register<T, TImpl>(bool asSingleton = true) 
			where T : class where TImpl : class, T
		{
			Register (typeof(T), typeof(TImpl), asSingleton);
		}

		public virtual void Register (Type type, object instance)
		{
			throw new NotSupportedException ();
		}

		public virtual void Register<T> (T instance) where T : class
		{
			Register (typeof(T), instance);
		}
		#endregion
		#region IDependencyResolver implementation

		public virtual object Resolve (Type resolveType)
		{
			throw new NotSupportedException ();
		}

		public virtual T Resolve<T> () where T : class
		{
			// Uses as, so a resolved object of another type yields null instead of throwing.
			return Resolve (typeof(T)) as T;
		}
		#endregion
	}
}
