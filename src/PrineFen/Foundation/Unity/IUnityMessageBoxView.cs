/*
 * Shows a titled message; the popup kind defaults to Default and the message kind to Info.
 */
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	public interface IUnityMessageBoxView
	{
		void Show(string title, string message, PopupTypeId popupType = PopupTypeId.Default, MessageTypeId messageType = MessageTypeId.Info);
	}
}
