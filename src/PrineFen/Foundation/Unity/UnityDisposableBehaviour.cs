/*
 * Base behaviour with a once-only Dispose: the public Dispose calls the subclass's Dispose(true)
 * and then sets a flag that is serialized for the Inspector.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace PrineFen.Foundation.Unity
{
	public abstract class UnityDisposableBehaviour : UnityMonoBehaviour, IDisposable
	{
		#region Private Fields
		[SerializeField, ReadOnlyField ()]
		bool _disposed = false;
		#endregion

		#region Public Properties

		public bool IsDisposed
		{
			get { return _disposed; }
		}

		#endregion

		#region Protected methods
		protected void ResetDisposed()
		{
			_disposed = false;
		}

		/// <summary>
		/// Calls are removed unless DEBUG is defined, so release builds skip this check.
		/// </summary>
		[Conditional ("DEBUG")]
		protected void AssertNotDisposed()
		{
			if (_disposed) {
				throw new ObjectDisposedException (name);
			}
		}
		#endregion

		#region IDisposable implementation
		public void Dispose()
		{
			if (!_disposed) {
				Dispose(true);
				_disposed = true;
			}
		}

		protected abstract void Dispose(bool disposing);
		#endregion

	}
}
