// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
    /// <summary>
    /// One websocket connection: the user it belongs to (from the tokens its frames carry), its
    /// subscriptions by event name and the publisher ids it registered.
    /// </summary>
    internal sealed class StandInSession : WebSocketBehavior
    {
        private const int cLogLength = 200;
        private static readonly Regex sSecretValue = new Regex("(\"(?:password|confirmPassword)\"\\s*:\\s*)\"[^\"]*\"",
            RegexOptions.CultureInvariant);
        private static int sNextNumber;

        private StandInServer _server;
        private readonly object _sync = new object();
        private readonly Dictionary<string, string> _subscriptions = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Dictionary<string, string> _publishers = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly string _tag;
        private int _userId;

        public StandInSession()
        {
            _tag = "#" + Interlocked.Increment(ref sNextNumber);
        }

        /// <summary>Called by the service's initializer before the connection opens.</summary>
        public void Attach(StandInServer server)
        {
            _server = server;
        }

        /// <summary>A short name for the log.</summary>
        public string Tag { get { return _tag; } }

        /// <summary>The user whose token the connection last used; 0 for none.</summary>
        public int UserId
        {
            get { return Volatile.Read(ref _userId); }
            set { Volatile.Write(ref _userId, value); }
        }

        public void Subscribe(string eventName, string subscriptionId)
        {
            lock (_sync)
            {
                _subscriptions[eventName] = subscriptionId ?? string.Empty;
            }
        }

        public void Unsubscribe(string eventName)
        {
            lock (_sync)
            {
                _subscriptions.Remove(eventName);
            }
        }

        public bool IsSubscribed(string eventName)
        {
            lock (_sync)
            {
                return eventName != null && _subscriptions.ContainsKey(eventName);
            }
        }

        public string[] SubscribedEvents()
        {
            lock (_sync)
            {
                var names = new string[_subscriptions.Count];
                _subscriptions.Keys.CopyTo(names, 0);
                return names;
            }
        }

        /// <summary>A new publisher id for the event (what a register frame gets back).</summary>
        public string RegisterPublisher(string eventName)
        {
            string id = Ids.NewId();
            lock (_sync)
            {
                _publishers[id] = eventName ?? string.Empty;
            }

            return id;
        }

        public void UnregisterPublisher(string publisherId)
        {
            if (publisherId == null)
                return;

            lock (_sync)
            {
                _publishers.Remove(publisherId);
            }
        }

        /// <summary>Sends one frame; false when the connection is not open.</summary>
        public bool SendFrame(JsonObject frame)
        {
            if (frame == null)
                return false;

            string text = Json.Write(frame);
            if (State != WebSocketState.Open)
            {
                _server.WriteLog(_tag + " not sent (closed): " + Shorten(text));
                return false;
            }

            _server.WriteLog(_tag + " -> " + Shorten(text));
            try
            {
                Send(text);
                return true;
            }
            catch (Exception e)
            {
                _server.WriteLog(_tag + " send failed: " + e.Message);
                return false;
            }
        }

        protected override void OnOpen()
        {
            _server.AddSession(this);
            _server.WriteLog(_tag + " open");
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            if (!e.IsText)
            {
                _server.WriteLog(_tag + " <- (binary frame ignored)");
                return;
            }

            _server.WriteLog(_tag + " <- " + Shorten(e.Data));
            try
            {
                _server.HandleFrame(this, e.Data);
            }
            catch (Exception ex)
            {
                _server.WriteLog(_tag + " frame failed: " + ex);
            }
        }

        protected override void OnClose(CloseEventArgs e)
        {
            _server.RemoveSession(this);
            _server.WriteLog(_tag + " closed");
        }

        protected override void OnError(ErrorEventArgs e)
        {
            _server.WriteLog(_tag + " error: " + e.Message);
        }

        private static string Shorten(string text)
        {
            if (text == null)
                return string.Empty;

            text = sSecretValue.Replace(text.Replace('\n', ' ').Replace('\r', ' '), "$1\"***\"");
            return text.Length <= cLogLength ? text : text.Substring(0, cLogLength) + "...";
        }
    }
}
