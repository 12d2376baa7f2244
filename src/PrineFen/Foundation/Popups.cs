using System;

namespace PrineFen.Foundation
{
	public enum MessageTypeId
	{
		Default,
		Info,
		Ok,
		Error,
		Message,
		Invitation,
		OvernightMessageBox,
	}

	public enum PopupButtonId
	{
		None,
		Ok,
		Cancel,
		Yes,
		No,
	}

	/// <summary>
	/// Kind of popup and the buttons it shows. An information box has the one Ok button, a
	/// confirmation box Ok and Cancel.
	/// </summary>
	public enum PopupTypeId
	{
		Default,
		OkCancel1,
		OkCancel2,
		YesNo,
		Wait,
		Information = OkCancel1,
		Confirmation = OkCancel2,
	}

	/// <summary>
	/// Handle of a shown popup; disposing it closes the popup.
	/// </summary>
	public interface IPopupController : IDisposable
	{
		PopupTypeId PopupType { get; }
		bool IsVisible { get; }
	}

	/// <summary>
	/// Application-wide tools: its name and the message, confirmation and wait boxes.
	/// </summary>
	public interface IAppTools
	{
		string AppName { get; }
		IPopupController MessageBox(string message, string title = null, MessageTypeId messageType = MessageTypeId.Default, Action<PopupButtonId> closeHandler = null);
		IPopupController ConfirmationBox(string message, string title = null, MessageTypeId messageType = MessageTypeId.Default, Action<PopupButtonId> closeHandler = null);
		IPopupController WaitBox(string message);
	}
}
