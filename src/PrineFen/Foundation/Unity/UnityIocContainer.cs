/*
 * Dependency container component backed by TinyIoC. Each Register and Resolve goes to a
 * TinyIoCContainer made lazily on first access. It is a child of the nearest parent
 * UnityIocContainer's container, or of TinyIoCContainer.Current when there is none, so parent
 * registrations resolve here too.
 */
using System;
using UnityEngine;
using TinyIoC;

namespace PrineFen.Foundation.Unity
{
	class UnityIocContainer : UnityDependencyContainer
	{
		#region Private Fields
		[SerializeField]
		GameObject _iocParent = null;
		#endregion

		#region Caching
		TinyIoCContainer _iocContainer;
		#endregion

		public TinyIoCContainer IocContainer
		{
			get {
				if (_iocContainer == null) {
					InitIocContainer ();
				}
				return _iocContainer;
			}
			// Assigning before the first get skips the lazy creation.
			set {
				_iocContainer = value;
			}
		}

		public override void Register (Type ifaceType, Type implType, bool asSingleton)
		{
			if (asSingleton) {
				IocContainer.Register (ifaceType, implType).AsSingleton ();
			} else {
				IocContainer.Register (ifaceType, implType).AsMultiInstance ();
			}
		}

		public override void Register<T, TImpl> (bool asSingleton)
		{
			if (asSingleton) {
				IocContainer.Register<T, TImpl> ().AsSingleton ();
			} else {
				IocContainer.Register<T, TImpl> ().AsMultiInstance ();
			}
		}

		public override void Register (Type type, object instance)
		{
			IocContainer.Register (type, instance);
		}

		public override void Register<T> (T instance)
		{
			IocContainer.Register<T> (instance);
		}

		public override object Resolve (Type resolveType)
		{
			return IocContainer.Resolve (resolveType);
		}

		public override T Resolve<T> ()
		{
			return IocContainer.Resolve<T> ();
		}

		void InitIocContainer()
		{
			UnityIocContainer parentContainer = null;
			// An assigned _iocParent is used first, and if it has no UnityIocContainer, Current is
			// used. Otherwise the search starts at the parent transform, inactive ancestors
			// included, so this component does not find itself.
			if (_iocParent != null) {
				parentContainer = _iocParent.GetComponent<UnityIocContainer> ();
			} else {
				parentContainer = transform.GetComponentInParent<UnityIocContainer> (true, true);
			}
			if (parentContainer != null) {
				_iocContainer = parentContainer.IocContainer.GetChildContainer ();
			} else {
				_iocContainer = TinyIoCContainer.Current.GetChildContainer ();
			}
		}
	}
}
