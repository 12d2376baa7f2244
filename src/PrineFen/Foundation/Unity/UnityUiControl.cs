/*
 * Base for UI controls whose visibility is their GameObject's own active flag. A control may be
 * registered with a UnityUiController, and disposing it unregisters it, hides it and destroys its
 * GameObject.
 */
using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public interface IUnityUiControl: IDisposable
	{
		bool Visible { get; set; }
	}

	public abstract class UnityUiControl: UnityDisposableBehaviour, IUnityUiControl
	{
		#region Fields

		[SerializeField]
		[ReadOnlyField]
		private UnityUiController _uiManager;

		#endregion Fields

		#region Functions

		protected void Initialize(UnityUiController manager)
		{
			_uiManager = manager;
		}

		#endregion Functions

		//
		// IUnityUiControl impl.
		//

		#region IUnityUiControl impl.

		public bool Visible
		{
			// activeSelf reflects only this object's flag, so a control under an inactive parent
			// still reports visible.
			get { return gameObject.activeSelf; }
			set { gameObject.SetActive(value); }
		}

		#endregion IUnityUiControl impl.

		/// <summary>
		/// Unregistering comes first so the controller stops updating it; deactivating hides it at
		/// once, since Destroy only takes effect later in the frame.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_uiManager != null)
			{
				_uiManager.ReleaseControl(this);
				_uiManager = null;
			}

			gameObject.SetActive(false);

			Destroy(gameObject);
		}
	}
}
