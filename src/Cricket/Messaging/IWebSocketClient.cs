/*
 * Contract for a socket connection built on WebSocketSharp types: send text, connect, close with
 * an optional forced flag, read State, and subscribe to open, message, error, close, reconnect and
 * state-change events.
 */
using System;
using WebSocketSharp;

namespace Cricket.Messaging
{
    public interface IWebSocketClient
    {
        void Send( string data );
        void Connect();
        void Close( bool forced = false );
        WebSocketState State { get; }

        event EventHandler OnReconnect;
        event EventHandler<CloseEventArgs> OnClose;
        event EventHandler<StateEventArgs> OnConnectionChanged;
        event EventHandler<ErrorEventArgs> OnError; 
        event EventHandler<MessageEventArgs> OnMessage;
        event EventHandler OnOpen;
    }
}
