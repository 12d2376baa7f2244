using Cricket.Messaging;


namespace CricketManager.Game
{
    /// <summary>
    /// Sends a request to the server through the web socket.
    /// </summary>
    internal class WebSocketServerRequest<T> : WebSocketServerRequest, IServerDataRequest<T>
        where T : class, new()
    {
        /// <summary>
        /// Delegates to the shorter constructor, then records whether the response is treated as
        /// raw.
        /// </summary>
        public WebSocketServerRequest(WwwServerApi serverApi, IWebSocket websocketController, string requestName, string requestUrl, bool isRawRequest) : this(serverApi, websocketController, requestName, requestUrl)
        {
            IsRawRequestInternal = isRawRequest;
        }

        public WebSocketServerRequest(WwwServerApi serverApi, IWebSocket websocketController, string requestName,
            string requestUrl) : base(serverApi, websocketController, typeof(T), requestName, requestUrl)
        {
            WebSocketControllerInternal = websocketController;
        }

        /// <summary>
        /// This is null when RawData is not a T.
        /// </summary>
        public T Data => RawData as T;
    }
}
