using System;

namespace PrineFen.Foundation
{
	public interface IDependencyResolver
	{
		object Resolve(Type resolveType);
		T Resolve<T>() where T : class;
	}

	/// <summary>
	/// A resolver that also takes registrations: a type mapped to its implementation, or an
	/// instance.
	/// </summary>
	public interface IDependencyContainer : IDependencyResolver
	{
		void Register(Type ifaceType, Type implType, bool asSingleton = true);
		void Register<T, TImpl>(bool asSingleton = true) where T : class where TImpl : class, T;
		void Register(Type type, object instance);
		void Register<T>(T instance) where T : class;
	}

	/// <summary>
	/// Thrown when a dependency is asked for and no container can be found to resolve it.
	/// </summary>
	public class DependencyResolveException : Exception
	{
		public readonly Type ResolveType;

		public DependencyResolveException(Type resolveType)
			: base(string.Format("Failed to resolve dependency '{0}': no dependency container is available", resolveType))
		{
			ResolveType = resolveType;
		}
	}
}
