using System;
using System.Collections.Generic;
using SimpleJSON;

namespace Cricket.Messaging
{
	public interface IWebSocket
	{
		/// <summary>
		/// Raised when the connection status changes.
		/// </summary>
		event Action<bool> OnConnectionStatusChanged;
		/// <summary>
		/// Sends are expected to need an open connection; OnConnectionStatusChanged reports when
		/// this value changes.
		/// </summary>
		bool IsConnected { get; }
		/// <summary>
		/// With no argument, the refresh uses whatever token the implementation already holds.
		/// </summary>
		void RefreshToken(string token = null);
		void RefreshController();
        void Connect();
		/// <summary>
		/// Returns full name of specified request type to use in Send request method. 
		/// </summary>
		string this[EWebSocketRequestType type] { get; }
		/// <summary>
		/// Returns full name of specified event type to use in Subscribe method. 
		/// </summary>
		string this[EWebSocketEventType type] { get; }
		/// <summary>
		/// Returns full name of specified action type to use in Subscribe method for controller socket. 
		/// </summary>
		string this[EWebSocketActionType type] { get; }
		/// <summary>
		/// Adds subscriber to application server WebSocket event. Use this[EWebSocket**Type] to get eventName
		/// </summary>
		/// <param name="eventName">An event name.</param>
		/// <param name="callback">Action, invoked at the response.</param>
		void Subscribe(string eventName, IAsyncCallback<IResponse> callback);
		/// <summary>
		/// Adds subscriber to application server WebSocket event. Use this[EWebSocket**Type] to get eventName.
		/// </summary>
		/// <param name="eventName">An event name.</param>
		/// <param name="callback">Action, invoked at the response.</param>
		void Subscribe(string eventName, Action<object[]> callback);
		/// <summary>
		/// Unsubscribes all subscribers from application server WebSocket event. Use this[EWebSocket**Type] to get eventName.
		/// </summary>
		/// <param name="eventName">An event name.</param>
		void Unsubscribe(string eventName);
		/// <summary>
		/// Unsubscribes all subscribers from all events.
		/// </summary>
		void UnsubscribeAll();
		/// <summary>
		/// Adds subscriber to application server WebSocket event. Use this[EWebSocket**Type] to get eventName
		/// </summary>
		/// <param name="eventName">An event name.</param>
        /// <param name="eventType">An event type.</param>
        /// <param name="processor">Function to process raw response and return data JSON node to subscriber.</param>
		void SubscribeProcessor(string eventName, string eventType, Action<JSONNode> processor);
		/// <summary>
		/// Unsubscribes all subscribers from application server WebSocket event. Use this[EWebSocket**Type] to get eventName.
		/// </summary>
		/// <param name="eventName">An event name.</param>
        /// <param name="eventType">An event type.</param>
        void UnsubscribeProcessor(string eventName, string eventType);
		/// <summary>
		/// Sends a request to the server.
		/// </summary>
		/// <param name="url">String</param>
		/// <param name="parameters">Request parameters.</param>
		/// <param name="callback">Action, invoked when response is processed.</param>
		void SendRequest(string url, IDictionary<string, JSONNode> parameters = null, Action<object[]> callback = null);
        /// <summary>
        /// This overload takes an ordered list, so parameter order and duplicate keys survive,
        /// which a dictionary cannot keep.
        /// </summary>
        void SendRequest(string url, IList<KeyValuePair<string, JSONNode>> parameters = null, Action<object[]> callback = null);
		/// <summary>
		/// By default the reconnect happens without a disconnect popup.
		/// </summary>
		void ForcedReconnect(bool showDisconnectPopup = false);
		/// <summary>
		/// The action runs once the socket has been activated.
		/// </summary>
		void Activate(Action onActivated);
	}

}
