using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	/// <summary>
	/// A frame that raises an event with the integer id of the menu item that was selected.
	/// </summary>
	public interface IUnityUiMenuFrame: IUnityUiFrame
	{
		#region Events

		/// <summary>
		/// Notifies what menu item is selected.
		/// </summary>
		event Action<System.Int32> OnMenuItem;

		#endregion Events
	}
}
