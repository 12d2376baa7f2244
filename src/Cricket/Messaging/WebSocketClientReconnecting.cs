using System;
using WebSocketSharp;

namespace Cricket.Messaging
{
	/// <summary>
	/// The game's connection to its server over websocket-sharp. A closed connection is replaced
	/// by a new one on the next Connect, so the owner reconnects by calling Connect again; the
	/// events of every connection reach the same handlers. Connect may be called from any thread.
	/// </summary>
	public class WebSocketClientReconnecting : IWebSocketClient
	{
		#region Constants

		/// <summary>
		/// The setting that names the server's websocket URL.
		/// </summary>
		public const string cServerUrlVariable = "CRICKET_SERVER_URL";
		private const string cDefaultServerUrl = "ws://127.0.0.1:8080/";

		#endregion

		/// <summary>
		/// With reconnecting on, OnReconnect is raised when a connection opens after a lost one.
		/// </summary>
		public WebSocketClientReconnecting(bool reconnecting)
		{
			_reconnecting = reconnecting;
		}

		/// <summary>
		/// The server's websocket URL: the setting, or this machine by default.
		/// </summary>
		public static string ServerUrl
		{
			get
			{
				string url = Environment.GetEnvironmentVariable(cServerUrlVariable);
				return string.IsNullOrEmpty(url) ? cDefaultServerUrl : url;
			}
		}

		/// <summary>
		/// The current connection; null before the first Connect.
		/// </summary>
		public WebSocket Socket
		{
			get { return _socket; }
		}

		/// <summary>
		/// The connection that frames go through: the same one as Socket.
		/// </summary>
		public WebSocket Gateway
		{
			get { return _socket; }
		}

		#region IWebSocketClient

		public event EventHandler OnReconnect;
		public event EventHandler<CloseEventArgs> OnClose;
		public event EventHandler<StateEventArgs> OnConnectionChanged;
		public event EventHandler<ErrorEventArgs> OnError;
		public event EventHandler<MessageEventArgs> OnMessage;
		public event EventHandler OnOpen;

		/// <summary>
		/// Open only once websocket-sharp has finished opening the connection: until then a reply
		/// would reach websocket-sharp while it is still opening, which it hands on in a way this
		/// platform does not support, so the connection counts as connecting.
		/// </summary>
		public WebSocketState State
		{
			get
			{
				WebSocket socket = _socket;
				if (socket == null)
					return WebSocketState.Closed;

				WebSocketState state = socket.ReadyState;
				return state == WebSocketState.Open && !_opened ? WebSocketState.Connecting : state;
			}
		}

		/// <summary>
		/// Opens a connection unless one is open or opening; returns when the attempt has ended,
		/// after the opening has been reported.
		/// </summary>
		public void Connect()
		{
			WebSocket socket;
			lock (_lock)
			{
				if (_socket != null && (_socket.ReadyState == WebSocketState.Open || _socket.ReadyState == WebSocketState.Connecting))
					return;

				socket = new WebSocket(ServerUrl);
				socket.Log.Output = (data, path) => { };
				socket.OnMessage += (sender, e) => Raise(OnMessage, e);
				socket.OnError += (sender, e) => Raise(OnError, e);
				socket.OnClose += SocketOnClose;
				_opened = false;
				_socket = socket;

				socket.Connect();
				_opened = socket.ReadyState == WebSocketState.Open;
			}

			if (!_opened)
			{
				RaiseStateChanged(socket.ReadyState);
				return;
			}

			// A handler's fault is logged, as websocket-sharp logs it.
			try
			{
				SocketOnOpen(socket, EventArgs.Empty);
			}
			catch (Exception exception)
			{
				UnityEngine.Debug.LogException(exception);
			}
		}

		/// <summary>
		/// A frame sent while the connection is not open is lost, and the loss is logged: the
		/// frames are sent from threads of their own, where an exception would end the process.
		/// </summary>
		public void Send(string data)
		{
			WebSocket socket = _socket;
			try
			{
				if (socket == null || State != WebSocketState.Open)
					throw new InvalidOperationException("The connection is not open");

				socket.Send(data);
			}
			catch (InvalidOperationException e)
			{
				UnityEngine.Debug.LogException(e);
			}
		}

		/// <summary>
		/// Closes the connection; websocket-sharp's asynchronous close does not run on this
		/// platform, so a forced close is the same close.
		/// </summary>
		public void Close(bool forced = false)
		{
			WebSocket socket = _socket;
			if (socket != null)
				socket.Close();
		}

		#endregion

		#region Privates

		private readonly object _lock = new object();
		private readonly bool _reconnecting;
		private WebSocket _socket;
		private volatile bool _opened;
		private bool _wasOpened;
		private WebSocketState _lastState = WebSocketState.Closed;

		private void SocketOnOpen(object sender, EventArgs e)
		{
			bool reconnected = _wasOpened;
			_wasOpened = true;

			RaiseStateChanged(WebSocketState.Open);
			Raise(OnOpen, e);

			if (reconnected && _reconnecting && OnReconnect != null)
			{
				OnReconnect(this, e);
			}
		}

		private void SocketOnClose(object sender, CloseEventArgs e)
		{
			_opened = false;
			Raise(OnClose, e);
			RaiseStateChanged(WebSocketState.Closed);
		}

		private void RaiseStateChanged(WebSocketState state)
		{
			if (state == _lastState)
				return;

			_lastState = state;
			Raise(OnConnectionChanged, new StateEventArgs(state));
		}

		private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
		{
			if (handler != null)
				handler(this, args);
		}

		private void Raise(EventHandler handler, EventArgs args)
		{
			if (handler != null)
				handler(this, args);
		}

		#endregion
	}
}
