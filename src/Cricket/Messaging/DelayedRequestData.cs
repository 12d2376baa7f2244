using System;
using Cricket.Messaging;
using WebSocketSharp;

namespace Cricket.Messaging
{
    // Struct which keeps placeholder for skipped requests
    public struct DelayedRequestData
    {
        /// <summary>
        /// Holds a request and its action type until it can be sent later.
        /// </summary>
        public EWebSocketActionType Type;
        public Request Request;
    }
}
