using System;
using WebSocketSharp;

namespace Cricket.Messaging
{
	/// <summary>
	/// The connection state a client has changed to.
	/// </summary>
	public class StateEventArgs : EventArgs
	{
		public StateEventArgs(WebSocketState readyState)
		{
			ReadyState = readyState;
		}

		public WebSocketState ReadyState { get; private set; }
	}
}
