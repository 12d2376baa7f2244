/*
 * Wraps one reconnecting WebSocket client as a Unity component and exchanges JSON messages with a
 * server. Each outgoing message carries an action string from the action table, a session token
 * and action-specific fields. Each message is handed to its own worker thread; if the socket is
 * not usable, the message is queued and flushed when the client next opens. Incoming messages are
 * parsed and routed by type: RPC answers go to callbacks keyed by request id, and events go to
 * subscription callbacks and per-type processors, always on the main thread. The required order is
 * Create, then Unity's Start (which resolves the popup and main-thread services), then Activate;
 * subscriptions made before the connection is up are queued and replayed once it opens and a real
 * user token exists.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;
using System.Threading;
using WebSocketSharp;
using CricketManager.Game;
using PrineFen.Foundation.Unity;
using System.Collections.Generic;
using PrineFen.Foundation;

namespace Cricket.Messaging
{
    #region WebsocketController class definition

    public class WebsocketController : UnityMonoBehaviour, IWebSocketRequests, IWebSocket
    {
        #region Interface IWebSocket

        /// <summary>
        /// Reads the cached _currentState, which only OnConnectionChanged updates, rather than
        /// querying the client directly.
        /// </summary>
        public bool IsConnected
        {
            get { return _currentState == WebSocketState.Open; }
        }

        public string Token
        {
            // Every read re-derives the token from user data, so a value stored through the setter
            // survives only until the next read.
            get
            {
                RefreshToken();
                return _token;
            }
            set { _token = value; }
        }

        /// <summary>
        /// Called directly when an RPC answer carries error code 503, so it has to be assigned
        /// (Create does this) before such an answer can arrive.
        /// </summary>
        public Action<IPopup> MaintenanceProcessor { get; set; }

        /// <summary>
        /// Raised on every client state change, with true only when the new state is Open.
        /// </summary>
        public event Action<bool> OnConnectionStatusChanged;
        /// <summary>
        /// Raised from ClientOnReconnected; InternalInitialize attaches
        /// MessagingServiceOnReconnected to it.
        /// </summary>
        public event ServiceReconnectedHandler ServiceReconnected;

        #endregion

        #region Constants and static readonly fields

        private const string cInvalidResponse = "Invalid response";
        private const string cServiceObjectName = "Websocket controller";
        private const string cPlusSign = "+";
        private const string cDivideSign = "/";
        private const string cEqualSign = "=";
        private const string cMessageFormat = "[Websocket controller]: New message received:\n{0}";
        private const string cOnOpenFormat = "[Websocket controller] State changed from \"{0}\" to \"{1}\".";
        /// <summary>
        /// Fallback token when user data has none; RefreshControllerData treats a token equal to
        /// this as not yet available.
        /// </summary>
        private const string cDefaultSessionToken = "DEFAULT_SESSION_TOKEN_PLACEHOLDER";
        private const string _logPrefix = "[Websocket controller] ";
        private const bool cLogsEnabled = true;

        /// <summary>
        /// Interval between passes of ConnectionCheckHandler; a single WaitForSeconds built from it
        /// is reused for every pass.
        /// </summary>
        private const float cDisconnectTimeout = 1.0f;
        private const float cConnectTimeout = 2.0f;

        #endregion

        #region Delegates and constructors 

        public delegate void ServiceReconnectedHandler(WebsocketController service);

        /// <summary>
        /// Unity builds this component through AddComponent in Create, so the constructor only sets
        /// defaults and fills the three enum-to-string tables read through the indexers.
        /// </summary>
        public WebsocketController()
        {
            _token = cDefaultSessionToken;
            _currentState = WebSocketState.Closed;

            _reconnectionTimeDelay = new WaitForSeconds(cDisconnectTimeout);

            // Event name patterns returned by the EWebSocketEventType indexer.
            _webSocketEvents = new Dictionary<EWebSocketEventType, string>
            {
                { EWebSocketEventType.Notifications,    "notifications.*"   },
                { EWebSocketEventType.Match,            "match.*"           },
                { EWebSocketEventType.Application,      "application.*"     },
                { EWebSocketEventType.Auction,          "auction.*"         }
            };

            // RPC route strings that the Send and Process helpers at the end of the class pass as
            // the "url" field.
            _webSocketRequests = new Dictionary<EWebSocketRequestType, string>
            {
                { EWebSocketRequestType.SendMatchInvite,     "match/send-invite"                },
                { EWebSocketRequestType.ProcessMatchInvite,  "match/process-invite"             },
                { EWebSocketRequestType.CoinSideChooser,     "game-setup/check-coinside-chooser"},
                { EWebSocketRequestType.ReadyToMatch,        "game-setup/set-ready-to-match"    },
                { EWebSocketRequestType.GameType,            "game-setup/choose-bat-field"      },
                { EWebSocketRequestType.CoinToss,            "game-setup/coin-toss"             },
                { EWebSocketRequestType.SendFriendInvite,    "user-friend/send-invite"          },
                { EWebSocketRequestType.ProcessFriendInvite, "user-friend/process-invite"       }
            };

            // Values written to the "action" field of each outgoing message.
            _webSocketActions = new Dictionary<EWebSocketActionType, string>
            {
                { EWebSocketActionType.Subscribe,   "subscribe" },
                { EWebSocketActionType.Unsubscribe, "unsubscribe" },
                { EWebSocketActionType.Publish,     "publish" },
                { EWebSocketActionType.Register,    "register" },
                { EWebSocketActionType.Unregister,  "unregister" },
                { EWebSocketActionType.Rpc,         "rpc" },
            };
        }

        #endregion

        #region Object methods and fields

        /// <summary>
        /// Listener for "Unity Start" event that is run after service object instantiation
        /// </summary>
        public void Start()
        {
            // These services must be resolved before Activate, because disconnect handling and all
            // callback dispatch go through _asyncOperation and the disconnect popup.
            _popupController = ResolveDependency<IPopup>();
            _asyncOperation = ResolveDependency<IMainThreadOperationController>();
        }

        public void Activate(Action onActivated)
        {
            // Invoked once by RefreshControllerData after the socket first reports Open, then
            // cleared, so a later refresh does not call it again.
            _onControllerActivated = onActivated;
            InternalInitialize();
        }

        public void RefreshToken(string token = null)
        {
            _userData = _userData ?? ResolveDependency<IUserGameData>();
            // An explicit token wins; otherwise the user's token is used, or the placeholder when
            // that is null or empty. Example: RefreshToken() with a user token of "" leaves _token
            // as cDefaultSessionToken.
            _token = token ?? (string.IsNullOrEmpty(_userData.Token) ? cDefaultSessionToken : _userData.Token);
        }

        /// <summary>
        /// Creates instance of "WebsocketController" on provided game object
        /// </summary>
        /// <param name="root">
        /// Game object to instantiate the controller to
        /// </param>
        /// <returns>
        /// Instance of websocket controller
        /// </returns>
        public static IWebSocket Create(GameObject root, 
            bool useProductionServer, 
            Action<IPopup> maintenanceProcessor)
        {
            // The component lives on its own child object under root, so it is destroyed together
            // with root.
            var gameObject = new GameObject(cServiceObjectName);
            var component = gameObject.AddComponent<WebsocketController>();
            component.MaintenanceProcessor = maintenanceProcessor;
            gameObject.transform.SetParent(root.transform);
            return component;
        }

        public void Connect()
        {
            // Does nothing before Activate has created the client, or when the client is already
            // open.
            if (_client == null || _client.State == WebSocketState.Open) return;
            _client.Connect();
        }

        public void Subscribe(string eventName, Action<object[]> callback)
        {
            Subscribe(eventName, new Callback(callback));
        }

        public void SubscribeProcessor(string eventName, string eventType, Action<JSONNode> processor)
        {
            // Keeps one processor per event name and event type, so registering the same pair
            // again replaces the earlier processor.
            if (!_subscriptionProcessors.ContainsKey(eventName))
            {
                _subscriptionProcessors.Add(eventName, new Dictionary<string, Action<JSONNode>>());
            }

            if (_subscriptionProcessors[eventName].ContainsKey(eventType))
            {
                _subscriptionProcessors[eventName].Remove(eventType);
            }

            _subscriptionProcessors[eventName].Add(eventType, processor);

            Debug.LogWarningFormat("{0} Subscribing processor of type \"{1}\" for event \"{2}\"",
                _logPrefix, eventType, eventName);

            // Processors only run when an event reaches a subscription (see ProcessEvent), so a
            // do-nothing callback subscription is created if the event has none. Before
            // initialization this goes into the subscription queue.
            if (!_subscriptions.ContainsKey(eventName))
            {
                Subscribe(eventName, new Callback(objects => { }));
            }
        }

        public void UnsubscribeProcessor(string eventName, string eventType)
        {
            Debug.LogWarningFormat("{0} Unsubscribing processor of type \"{1}\" for event \"{2}\"",
                _logPrefix, eventType, eventName);

            // Only the processor is removed; the server subscription and its callback stay in
            // place.
            if (_subscriptionProcessors.ContainsKey(eventName))
            {
                _subscriptionProcessors[eventName].Remove(eventType);
            }
        }

        public void Subscribe(string eventName, IAsyncCallback<IResponse> callback)
        {
            // One callback per event name: a second Subscribe is ignored with a warning, and extra
            // handlers belong in SubscribeProcessor.
            if (_subscriptions.ContainsKey(eventName))
            {
                Debug.LogWarningFormat(
                    "{0} You are already subscribed for \"{1}\" event. Please, use SubscribeProcessor instead.",
                    _logPrefix, eventName);
                return;
            }

            IRequestIdentificator requestId;

            // Until the connection is up, subscriptions are parked in _subscriptionQueue, where
            // the first callback queued for a name is kept. ResubscribeEventsProcessor replays
            // them later.
            if (!_controllerInitialized)
            {
                if (!_subscriptionQueue.ContainsKey(eventName))
                {
                    _subscriptionQueue.Add(eventName, callback);
                }

                return;
            }

            if (_subscriptions.ContainsKey(eventName))
            {
                _subscriptions.Remove(eventName);
            }
            _subscriptions.Add(eventName, callback);

            // The id stored on the callback is sent back by Unsubscribe as the subscriptionId, so
            // both sides refer to the same subscription.
            requestId = GenerateRequestId();
            callback.Id = requestId;

            var submitData = new JSONClass();
            submitData["subscriptionId"] = requestId.Id;
            submitData["event"] = eventName;
            submitData["token"] = Token;
            submitData["action"] = this[EWebSocketActionType.Subscribe];

            Debug.LogWarningFormat("{0} Subscribing event \"{1}\"", _logPrefix, eventName);

            var request = new Request(submitData);
            ProcessRequestSending(request, EWebSocketActionType.Subscribe);
        }

        public void Unsubscribe(string eventName)
        {
            // Unknown names are ignored, so calling this twice for the same event is harmless.
            if (!_subscriptions.ContainsKey(eventName))
            {
                return;
            }

            var submitData = new JSONClass();
            // Reads the _token field directly, unlike the other builders, so the token is not
            // re-derived from user data here.
            submitData["token"] = _token;
            submitData["subscriptionId"] = _subscriptions[eventName].Id.Id;
            submitData["event"] = eventName;
            submitData["action"] = this[EWebSocketActionType.Unsubscribe];

            // Local state is dropped before the request is sent. Events for this name that arrive
            // afterwards find no subscription and are discarded by ProcessEvent.
            _subscriptions.Remove(eventName);
            _subscriptionProcessors.Remove(eventName);

            var request = new Request(submitData);
            ProcessRequestSending(request, EWebSocketActionType.Unsubscribe);
        }

        public void UnsubscribeAll()
        {
            Debug.LogWarningFormat("{0} Unsubscribe from all events.", _logPrefix);
            // The keys are copied first because Unsubscribe removes entries from _subscriptions,
            // and changing a dictionary while enumerating it throws InvalidOperationException.
            var eventNames = new List<string>();
            foreach (var name in _subscriptions.Keys)
            {
                eventNames.Add(name);
            }

            foreach (var name in eventNames)
            {
                Unsubscribe(name);
            }
        }

        public void Publish(string eventName, IRequestIdentificator publisherId, Dictionary<string, object> parameters)
        {
            var submitData = new JSONClass();
            submitData["event"] = eventName;
            submitData["publisherId"] = publisherId.Id;
            submitData["token"] = Token;
            submitData["action"] = this[EWebSocketActionType.Publish];

            // Parameters are written after the fixed fields, so a parameter named "token" or
            // "event" replaces that field. Only string, bool and int values are copied; values of
            // any other type, such as a float, are skipped without a message.
            foreach (var key in parameters.Keys)
            {
                var obj = parameters[key];

                if (obj is string)
                {
                    submitData[key] = (string)obj;
                }
                else if (obj is bool)
                {
                    submitData[key].AsBool = (bool)obj;
                }
                else if (obj is int)
                {
                    submitData[key].AsInt = (int)obj;
                }
            }

            var request = new Request(submitData);
            ProcessRequestSending(request, EWebSocketActionType.Publish);
        }

        public void Register(string eventName)
        {
            var submitData = new JSONClass();
            // The server's Register answer is handled in ClientOnMessage, which stores its request
            // id in _publisherId.
            submitData["action"] = this[EWebSocketActionType.Register];
            submitData["token"] = Token;
            submitData["event"] = eventName;

            var request = new Request(submitData);
            ProcessRequestSending(request, EWebSocketActionType.Register);
        }

        public void Unregister(string eventName, IRequestIdentificator id)
        {
            var submitData = new JSONClass();
            submitData["action"] = this[EWebSocketActionType.Unregister];
            submitData["token"] = Token;
            submitData["event"] = eventName;
            // The publisherId sent here comes from _publisherId, the id recorded from the last
            // Register answer.
            submitData["publisherId"] = _publisherId.Id;

            var request = new Request(submitData);
            ProcessRequestSending(request, EWebSocketActionType.Unregister);
        }

        public void SendRequest(string url, IDictionary<string, JSONNode> parameters = null,
            Action<object[]> callback = null)
        {
            // A null dictionary stays null, which makes the list overload leave out the "params"
            // field entirely.
            IList<KeyValuePair<string, JSONNode>> paramsList = null;

            if (parameters != null)
            {
                paramsList = new List<KeyValuePair<string, JSONNode>>();

                foreach (var value in parameters)
                {
                    paramsList.Add(value);
                }
            }

            SendRequest(url, paramsList, callback);
        }

        public void RefreshController()
        {
            Debug.LogWarningFormat("{0} Start controller refreshing...", _logPrefix);
            // Overlapping refreshes are harmless, because RefreshControllerData exits early while
            // another run is in progress.
            StartCoroutine(RefreshControllerData());
        }

        public void SendRequest(string url, IList<KeyValuePair<string, JSONNode>> parameters = null,
            Action<object[]> callback = null)
        {
            // A fresh id is generated per call, and the callback is registered before the request
            // is handed off, so an answer can never arrive before its entry exists.
            var requestId = GenerateRequestId().Id;
            // The answers remove their callbacks on the socket's thread, so the table is locked.
            lock (_requests) _requests[requestId] = new Callback(callback);

            var submitData = new JSONClass();
            submitData["action"] = this[EWebSocketActionType.Rpc];
            submitData["token"] = Token;
            submitData["url"] = url;
            submitData["requestId"] = requestId;

            // The "params" object is added only when at least one pair is given; token and url
            // travel at the top level in either case.
            if (parameters != null && parameters.Count > 0)
            {
                var container = new JsonContainer();

                foreach (var pair in parameters)
                {
                    container[pair.Key] = pair.Value;
                }

                submitData["params"] = container;
            }

            var request = new Request(submitData);

            ProcessRequestSending(request, EWebSocketActionType.Rpc);
        }

        public void ForcedReconnect (bool showDisconnectPopup = false)
        {
            // Optionally shows the connection-lost popup first, through the same main-thread path
            // that a real disconnect uses.
            if (showDisconnectPopup)
            {
                ProcessWebsocketDisconnect ();
            }
            // Starts a further forced check loop next to the one from InternalInitialize; loops
            // that are already running keep going.
            StartCoroutine(ConnectionCheckHandler(true));
        }

        #region Unity native methods

        /// <summary>
        /// OnApplicationQuit is an event function that is called after
        /// the game window is closed and application terminated
        /// </summary>
        protected void OnApplicationQuit()
        {
            // Close websocket client on application quit
            if (_client == null) return;

            // Runs on quit only when Activate has created a client.
            _client.Close (true);
        }

        #endregion

        #endregion

        #region Private fields

        /// <summary>
        /// FIFO queue of requests made while the socket was not usable; ClientOnOpen drains it.
        /// Access is locked because workers and the socket thread both touch it.
        /// </summary>
        private readonly Queue<DelayedRequestData> _offlineRequestsQueue = new Queue<DelayedRequestData>();

        /// <summary>
        /// RPC callbacks keyed by requestId. An entry is removed when its answer arrives, except
        /// for 503 answers, which leave it in place.
        /// </summary>
        private readonly IDictionary<string, IAsyncCallback<IResponse>> _requests =
            new Dictionary<string, IAsyncCallback<IResponse>>();

        /// <summary>
        /// Subscriptions requested while _controllerInitialized was false; they are merged into the
        /// live set during resubscription.
        /// </summary>
        private readonly IDictionary<string, IAsyncCallback<IResponse>> _subscriptionQueue =
            new Dictionary<string, IAsyncCallback<IResponse>>();

        /// <summary>
        /// Event name maps to event type, which maps to a processor; this is read by
        /// ExecuteEventProcessors.
        /// </summary>
        private readonly IDictionary<string, IDictionary<string, Action<JSONNode>>> _subscriptionProcessors =
            new Dictionary<string, IDictionary<string, Action<JSONNode>>>();

        /// <summary>
        /// Not readonly, because ResubscribeEventsProcessor replaces it with a new dictionary.
        /// </summary>
        private IDictionary<string, IAsyncCallback<IResponse>> _subscriptions =
            new Dictionary<string, IAsyncCallback<IResponse>>();

        private IUserGameData _userData;
        private IPopup _popupController;
        private string _token;
        private WebSocketClientReconnecting _client;
        private IRequestIdentificator _publisherId;
        /// <summary>
        /// Set true when the socket opens and false when the disconnect popup path runs; it decides
        /// whether Subscribe sends a message or only queues it.
        /// </summary>
        private bool _controllerInitialized;
        private WebSocketState _currentState;
        private IPopupWindow _connectionLostWindow;
        private readonly WaitForSeconds _reconnectionTimeDelay;
        /// <summary>
        /// Guards RefreshControllerData against running twice at once.
        /// </summary>
        private bool _isRefreshingData;
        /// <summary>
        /// Written by Reconnect on a worker thread.
        /// </summary>
        private bool _isConnectionAliveAndOpened;
        private IMainThreadOperationController _asyncOperation;
        private Thread _reconnectionThread;
        /// <summary>
        /// Cleared after its single use in RefreshControllerData.
        /// </summary>
        private Action _onControllerActivated;
#endregion

        #region Private methods

        /// <summary>
        /// Runs for as long as the component lives, waking every cDisconnectTimeout (1 second).
        /// Each pass starts a new reconnect thread; an earlier one ends by itself, since the client
        /// connects one attempt at a time.
        /// </summary>
        private IEnumerator ConnectionCheckHandler (bool forced = false)
        {
            while (true)
            {
                // A forced loop starts a reconnect thread on every pass; an unforced loop waits
                // until the client has a socket.
                if (_client.Socket != null || forced)
                {
                    if (_reconnectionThread != null)
                    {
                        // Clearing the field only drops the reference; a thread that has already
                        // started keeps running until Reconnect returns.
                        _reconnectionThread = null;
                    }

                    _reconnectionThread = new Thread(Reconnect);
                    _reconnectionThread.Start();
                }

                // Yields to Unity for cDisconnectTimeout seconds; the loop itself never ends.
                yield return _reconnectionTimeDelay;
            }
        }

        /// <summary>
        /// Reconnect to websocket gateway
        /// </summary>
        private void Reconnect()
        {
            // Runs on a worker thread. In websocket-sharp, IsAlive pings the server, so a socket
            // that is open but unresponsive still counts as down and triggers a reconnect.
            _isConnectionAliveAndOpened = _client != null &&
                _client.Socket != null &&
                _client.Socket.ReadyState == WebSocketState.Open &&
                _client.Socket.IsAlive;

            if ( ! _isConnectionAliveAndOpened )
            {
                // Making attempt to reconnect...
                _client.Connect();
            }
        }

        private void ResubscribeEvents()
        {
            StartCoroutine(ResubscribeEventsProcessor());
        }

        private IEnumerator ResubscribeEventsProcessor()
        {
            // RefreshControllerData only calls this after a real user token exists, and the Token
            // getter falls back to the non-empty placeholder, so this wait normally ends on its
            // first check.
            while(string.IsNullOrEmpty(Token)) { yield return null; }
            Debug.LogWarningFormat("{0} Start event resubscribtion...", _logPrefix);

            // This is an alias, not a copy. Queued subscriptions are merged into the live
            // dictionary (a name subscribed since it was queued keeps its live callback), then
            // _subscriptions is replaced with an empty one so Subscribe's duplicate check does not
            // skip every entry.
            var tempSubscriptions = _subscriptions;

            foreach (var pair in _subscriptionQueue)
            {
                if (!tempSubscriptions.ContainsKey(pair.Key))
                    tempSubscriptions.Add(pair);
            }

            _subscriptions = new Dictionary<string, IAsyncCallback<IResponse>>();
            _subscriptionQueue.Clear();

            // Subscribe now sends each entry with a new id, provided _controllerInitialized is
            // true; otherwise the entry goes back into _subscriptionQueue.
            foreach (var pair in tempSubscriptions)
            {
                Debug.LogWarningFormat("{0} Resubscribing event \"{1}\"", _logPrefix, pair.Key);
                Subscribe(pair.Key, pair.Value);
            }
        }

        private static IRequestIdentificator GenerateRequestId()
        {
            // A GUID is 16 bytes, which encodes to 24 Base64 characters ending in "==". Removing
            // '=', '+' and '/' leaves at most 22 characters, all letters or digits; for example,
            // an encoding with one '+' yields a 21-character id.
            var id = Guid.NewGuid();
            var bytes = id.ToByteArray();
            var base64 = Convert.ToBase64String(bytes);
            base64 = base64.Replace(cEqualSign, string.Empty);
            base64 = base64.Replace(cPlusSign, string.Empty);
            base64 = base64.Replace(cDivideSign, string.Empty);

            var result = new RequestId(base64);
            return result;
        }

        private void InternalInitialize()
        {
            // Handlers are attached before Connect, so the first open and state-change events are
            // not missed.
            _client = new WebSocketClientReconnecting(true);

            _client.OnMessage += ClientOnMessage;
            _client.OnOpen += ClientOnOpen;
            ServiceReconnected += MessagingServiceOnReconnected;
            _client.OnConnectionChanged += OnConnectionChanged;
            _client.OnReconnect += ClientOnReconnected;

            StartCoroutine (ConnectionCheckHandler(true));
            _client.Connect ();

            // Checked immediately after Connect; a gateway that is still Closed shows the
            // connection-lost popup through the main thread.
            if (_client.Gateway.ReadyState == WebSocketState.Closed)
            {
                ProcessWebsocketDisconnect();
            }

            // The refresh waits for the socket to open, then calls the activation callback and
            // resubscribes.
            RefreshController();
        }

        private void ProcessWebsocketDisconnect()
        {
            // Socket events arrive off the main thread, so popup work is marshalled through
            // _asyncOperation.
            _asyncOperation.RunOnMainThread(OnWebsocketDisconnected);
        }

        private void OnWebsocketDisconnected()
        {
            _controllerInitialized = false;

            // At most one connection-lost popup exists at a time; OnWebsocketConnected closes it
            // and clears the field.
            if (_connectionLostWindow == null)
            {
                _connectionLostWindow =
                    _popupController.ShowMessageBox(ENotificationType.ConnectionLostPopup, nil => { });
            }
        }

        private void ProcessWebsocketConnect()
        {
            _asyncOperation.RunOnMainThread(OnWebsocketConnected);
        }

        private void OnWebsocketConnected()
        {
            // Re-enables direct subscribing and starts a refresh, which replays any subscriptions
            // queued while offline.
            _controllerInitialized = true;
            RefreshController();
            if (_connectionLostWindow != null)
            {
                _connectionLostWindow.ClosePopup();
                _connectionLostWindow = null;
            }
        }

        private void OnConnectionChanged(object sender, StateEventArgs e)
        {
            // The log shows the cached previous state and the state from the event; the new cached
            // value is then read from the client itself.
            Debug.LogWarningFormat(cOnOpenFormat, _currentState, e.ReadyState);

            _currentState = _client.State;
            if (_currentState == WebSocketState.Closed)
            {
                // The popup path runs only if no popup is already showing, so repeated Closed
                // notifications do not stack popups.
                if (_connectionLostWindow == null)
                {
                    ProcessWebsocketDisconnect();
                }
            }
            else if (_currentState == WebSocketState.Open)
            {
                // Reconnect handling runs through this branch only when a popup is showing;
                // otherwise ClientOnOpen starts the refresh.
                if (_connectionLostWindow != null)
                {
                    ProcessWebsocketConnect();
                }
            }

            OnConnectionStatusChanged?.Invoke((_currentState == WebSocketState.Open));
        }

        private IEnumerator RefreshControllerData()
        {
            // ClientOnOpen and OnWebsocketConnected can both request a refresh; this guard makes
            // the second request return immediately.
            if (_isRefreshingData)
            {
                Debug.LogWarningFormat("{0} Controller is already refreshing.", _logPrefix);
                yield break;
            }
            _isRefreshingData = true;
            Debug.LogWarningFormat("{0} Refreshing started. Waiting for client to open connection.", _logPrefix);

            // Waits frame by frame until the client reports Open, and runs the activation callback
            // only after that.
            while( _client.State != WebSocketState.Open ) { yield return null; }
            Helper.Callback.Invoke(_onControllerActivated);
            _onControllerActivated = null;

            Debug.LogWarningFormat("{0} Refreshing: client connection opened. Waiting for data controller.", _logPrefix);

            // Keeps trying to resolve user data once per frame until that service exists.
            while( _userData == null )
            {
                _userData = ResolveDependency<IUserGameData>();
                yield return null;
            }

            Debug.LogWarningFormat("{0} Refreshing: data controller is ready. Waiting for token to be updated.", _logPrefix);

            // Waits until the user has a real token, neither empty nor the placeholder, so
            // subscribe messages are never sent with the fallback token.
            while(string.IsNullOrEmpty(_userData.Token) || _userData.Token == cDefaultSessionToken) { yield return null; }

            Debug.LogWarningFormat("{0} Refreshing: all necessary data available Proceed to event resubscription.", _logPrefix);
            ResubscribeEvents();
            // ResubscribeEvents only starts a coroutine, so the guard is lifted before
            // resubscription itself finishes.
            _isRefreshingData = false;
        }

        private void ClientOnOpen(object sender, EventArgs e)
        {
            if (_offlineRequestsQueue.Count > 0)
            {
                // Sends queued requests in FIFO order. If Send throws InvalidOperationException,
                // draining stops and the rest stay queued; the request that threw was already
                // dequeued and is not put back.
                while (_offlineRequestsQueue.Count > 0)
                {
                    try
                    {
                        DelayedRequestData data;
                        lock (_offlineRequestsQueue) data = _offlineRequestsQueue.Dequeue();
                        var request = data.Request;
                        _client.Send(request.ToString());
                    }
                    catch (InvalidOperationException exc)
                    {
                        Debug.LogException(exc);
                        break;
                    }
                }
            }

            // Sending can leave the client no longer open, so the state is checked again after
            // draining.
            if (_client.State != WebSocketState.Open)
            {
                ProcessWebsocketDisconnect();
            }

            if (_client.State == WebSocketState.Open)
            {
                _controllerInitialized = true;
                // Runs on the socket's thread, so the refresh coroutine is started from the main
                // thread.
                _asyncOperation.RunOnMainThread(() =>
                {
                    RefreshController();
                });
            }
        }

        private void ClientOnReconnected(object sender, EventArgs e)
        {
            Debug.LogWarning(e);

            // Forwards the client's reconnect notification to ServiceReconnected subscribers,
            // passing this controller.
            if (ServiceReconnected != null)
            {
                ServiceReconnected(this);
            }
        }

        private void ClientOnMessage(object sender, MessageEventArgs e)
        {
            // Runs on the client's thread. Any failure while parsing or dispatching is rethrown as
            // InvalidResponseException with the original as inner exception.
            Debug.LogFormat(cMessageFormat, e.Data);

            try
            {
                var message = e.Data;
                var response = Response.CreateFromString(message);

                switch (response.ResponseType)
                {
                    case EWebSocketResponseType.Rpc:
                        InvokeRpcCallback(response);
                        break;

                    case EWebSocketResponseType.Event:
                        ProcessEvent(response.EventName, response);
                        break;

                    // Publish acknowledgements are parsed and then dropped.
                    case EWebSocketResponseType.Publish:
                        // Not used...
                        break;

                    case EWebSocketResponseType.Register:
                        // Remembered for Unregister, which sends it as publisherId.
                        _publisherId = response.RequestId;
                        break;
                }
            }
            catch (Exception exc)
            {
                throw new InvalidResponseException(cInvalidResponse, exc);
            }
        }

        private void MessagingServiceOnReconnected (WebsocketController service)
        {
            Debug.LogWarning(service._client.State);
        }

        private void ProcessEvent(string eventName, IResponse response)
        {
            // Events with no subscription are dropped whole, so their processors do not run
            // either.
            if (_subscriptions.ContainsKey(eventName) && _subscriptions[eventName] != null)
            {
                ExecuteCallbackInMainThread(_subscriptions[eventName], response);
            }
        }

        private void InvokeRpcCallback(IResponse response)
        {
            var requestId = response.RequestId.Id;

            // On a 503 answer, the maintenance handler runs instead of the request's callback, and
            // the callback stays in _requests.
            if (response.ErrorCode == 503)
            {
                // The rest API is not available because of server maintenance...
                _popupController = _popupController ?? ResolveDependency<IPopup>();
                MaintenanceProcessor(_popupController);
            }
            else
            {
                lock (_requests)
                {
                    if (_requests.ContainsKey(requestId))
                    {
                        // Dispatch is only scheduled on the main thread, so removing the entry
                        // right after it is safe; the lambda already holds the callback.
                        ExecuteCallbackInMainThread(_requests[requestId], response);
                        _requests.Remove(requestId);
                    }
                }
            }
        }

        private void ExecuteCallbackInMainThread(IAsyncCallback<IResponse> callback, IResponse response)
        {
            // The callback receives a two-element array: element 0 is the parsed payload and
            // element 1 is the whole response.
            var responseData = new object[2];
            responseData[0] = response.GetData();
            responseData[1] = response;

            _asyncOperation.RunOnMainThread(() =>
            {
                // For events, type-specific processors run before the subscription callback,
                // within the same main-thread action.
                if (response.ResponseType == EWebSocketResponseType.Event)
                {
                    ExecuteEventProcessors(response);
                }

                if (callback != null && callback.CallbackAction != null)
                {
                    callback.CallbackAction(responseData);
                }
            });
        }

        private void ExecuteEventProcessors(IResponse response)
        {
            var responseData = response.GetData();

            // An event with no processor table, or no processor for its type, is skipped.
            if (!_subscriptionProcessors.ContainsKey(response.EventName) ||
                _subscriptionProcessors[response.EventName] == null)
                return;

            if (!_subscriptionProcessors[response.EventName].ContainsKey(response.EventType))
                return;

            _subscriptionProcessors[response.EventName][response.EventType](responseData);
        }

        private void ProcessRequestSending(Request request, EWebSocketActionType type)
        {
            // Wraps the request together with its action type, so it can be queued unchanged if
            // the socket is down.
            var requestData = new DelayedRequestData
            {
                Request = request,
                Type = type
            };

            // Every outgoing message gets a new thread, so the order in which separate calls reach
            // the socket is not guaranteed.
            var threadHolder = new Thread(ProcessRequestSendingOnThread);
            threadHolder.Start(requestData);
        }

        private void ProcessRequestSendingOnThread(object data)
        {
            var requestData = (DelayedRequestData)data;
            // Sends only when the client is Open and the socket answers IsAlive; otherwise the
            // request is queued for ClientOnOpen.
            if (_client.State == WebSocketState.Open && _client.Socket != null && _client.Socket.IsAlive)
            {
                _client.Send(requestData.Request.ToString());
            }
            else
            {
                // Requests are sent from threads of their own, so the queue is shared between them.
                lock (_offlineRequestsQueue) _offlineRequestsQueue.Enqueue(requestData);
                // Triggers a connection attempt; once the client opens, ClientOnOpen sends the
                // queued request.
                _client.Connect();
            }
        }
        #endregion

        #region IWebSocketRequests implementation

        #region Private member functions

        /// <summary>
        /// Returns specified element if container is not null and it holds the selected value
        /// null otherwise
        /// </summary>
        private string GetWebSocketData<T>( T identifier, Dictionary<T, string> container )
        {
            // An unmapped key logs an error and returns null, which then becomes the field value
            // in the outgoing message.
            if ( container.ContainsKey( identifier ) )
            {
                return container [ identifier ];
            }
            Debug.LogErrorFormat( "Cannot resolve WebSocket data type for \"{0}\"", identifier );
            return null;
        }

        #endregion

        #region Private data members

        private readonly Dictionary<EWebSocketEventType, string>     _webSocketEvents;
        private readonly Dictionary<EWebSocketRequestType, string>   _webSocketRequests;
        private readonly Dictionary<EWebSocketActionType, string>    _webSocketActions;

        #endregion

        #region IWebSocketRequests implementation

        /// <summary>
        /// Interface for WebsocketController access operations descendant from IWebSocketRequests
        /// </summary>
        /// <param name="type">Type of server request to access</param>
        public string this[EWebSocketRequestType type]
        {
            // Returns the RPC route string, for example "game-setup/coin-toss" for CoinToss.
            get { return GetWebSocketData( type, _webSocketRequests ); }
        }

        /// <summary>
        /// Interface for WebsocketController access operations descendant from IWebSocketRequests
        /// </summary>
        /// <param name="type">Type of event to access</param>
        public string this[EWebSocketEventType type]
        {
            get { return GetWebSocketData( type, _webSocketEvents ); }
        }

        /// <summary>
        /// Interface for WebsocketController access operations descendant from IWebSocketRequests
        /// </summary>
        /// <param name="type">Type of action to access</param>
        public string this[EWebSocketActionType type]
        {
            // Used by each message builder above to fill the "action" field.
            get { return GetWebSocketData( type, _webSocketActions ); }
        }

        public void SendReadyToMatch(int matchId, Action<object[]> callback = null)
        {
            // Numbers are sent as strings. The token is placed in params here as well as at the
            // top level by SendRequest.
            var parameters = new Dictionary<string, JSONNode>()
            {
                { "matchId", Convert.ToString(matchId) },
                { "token", Token }
            };

            SendRequest(this[EWebSocketRequestType.ReadyToMatch], parameters, callback);
        }

        public void SendGameType(int matchId, string teamRole, Action<object[]> callback = null)
        {
            // teamRole is forwarded exactly as given to the "game-setup/choose-bat-field" route.
            var parameters = new Dictionary<string, JSONNode>()
            {
                { "matchId", Convert.ToString(matchId) },
                { "token", Token },
                { "teamRole", teamRole }
            };

            SendRequest(this[EWebSocketRequestType.GameType], parameters, callback);
        }

        public void SendCoinToss(int matchId, string coinSide, Action<object[]> callback = null)
        {
            // coinSide is forwarded unchanged; the server's answer reaches the callback as the
            // two-element array built in ExecuteCallbackInMainThread.
            var parameters = new Dictionary<string, JSONNode>()
            {
                { "matchId", Convert.ToString(matchId) },
                { "token", Token },
                { "coinSide", coinSide }
            };

            SendRequest(this[EWebSocketRequestType.CoinToss], parameters, callback);
        }

        public void ProcessMatchInvite(int rivalTeamId, EInviteStatus status, Action<object[]> callback = null)
        {
            // The status is sent as the enum member's name in lower case.
            var parameters = new Dictionary<string, JSONNode>()
            {
                { "teamId",  Convert.ToString(rivalTeamId) },
                { "token", Token },
                { "status", status.ToString().ToLower() }
            };

            SendRequest(this[EWebSocketRequestType.ProcessMatchInvite], parameters, callback);
        }

        public void SendMatchInvite(int rivalTeamId, Action<object[]> callback = null)
        {
            // Identifies the invited team by id, sent as a string.
            var parameters = new Dictionary<string, JSONNode>()
            {
                { "teamId", Convert.ToString(rivalTeamId) },
                { "token", Token }
            };

            SendRequest(this[EWebSocketRequestType.SendMatchInvite], parameters, callback);
        }

        public void SendFriendInvite(int userId, Action<object[]> callback = null)
        {
            // The friend is identified by user id, sent as a string.
            var parameters = new Dictionary<string, JSONNode>()
            {
                { "userId", Convert.ToString(userId) },
                { "token", Token }
            };

            SendRequest(this[EWebSocketRequestType.SendFriendInvite], parameters, callback);
        }

        public void ProcessFriendInvite(int userId, EInviteStatus status, Action<object[]> callback = null)
        {
            // Uses the same lower-case status encoding as ProcessMatchInvite.
            var parameters = new Dictionary<string, JSONNode>()
            {
                { "userId", Convert.ToString(userId) },
                { "token", Token },
                { "status", status.ToString().ToLower() }
            };

            SendRequest(this[EWebSocketRequestType.ProcessFriendInvite], parameters, callback);
        }

        public void GetCoinSideChooser(int matchId, Action<object[]> callback = null)
        {
            // Asks the server which side chooses the coin; this is an RPC, so the answer arrives
            // through _requests.
            var parameters = new Dictionary<string, JSONNode>()
            {
                { "matchId", Convert.ToString(matchId) },
                { "token", Token },
            };

            SendRequest(this[EWebSocketRequestType.CoinSideChooser], parameters, callback);
        }

        #endregion

        #endregion
    }

    #endregion
}
