// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
    /// <summary>
    /// The stand-in for the game's server: websocket-sharp's HTTP server on 127.0.0.1 with one
    /// websocket service at "/" (the client's rpc, subscribe and event frames) and a GET handler
    /// for the bundle and image files. Its state is seeded from the JSON files of the data folder
    /// and kept in memory. Usable in-process by tests and by the console program.
    /// </summary>
    public sealed partial class StandInServer : IDisposable
    {
        private const string cWebSocketPath = "/";

        private readonly int _port;
        private readonly string _dataFolder;
        private readonly GameState _state;
        private readonly RpcHandlers _handlers;
        private readonly object _sessionsSync = new object();
        private readonly List<StandInSession> _sessions = new List<StandInSession>();
        private readonly object _lifeSync = new object();
        private HttpServer _http;
        private volatile bool _maintenance;
        private Action<string> _log = Console.WriteLine;

        /// <param name="port">The port to listen on, on 127.0.0.1 only.</param>
        /// <param name="dataFolder">The folder of the seed files; null means the <c>Data</c>
        /// folder beside the assembly.</param>
        public StandInServer(int port, string dataFolder = null)
        {
            if (port <= 0 || port > 65535)
                throw new ArgumentOutOfRangeException("port");

            _port = port;
            _dataFolder = string.IsNullOrEmpty(dataFolder)
                ? Path.Combine(AppContext.BaseDirectory, "Data")
                : Path.GetFullPath(dataFolder);
            _state = GameState.Load(_dataFolder);
            _handlers = new RpcHandlers(this);
            PlayOff = PlayOff.Load(this, _dataFolder);
        }

        public int Port { get { return _port; } }

        public string DataFolder { get { return _dataFolder; } }

        /// <summary>ws://127.0.0.1:PORT/</summary>
        public string WebSocketUrl
        {
            get { return string.Format(CultureInfo.InvariantCulture, "ws://127.0.0.1:{0}/", _port); }
        }

        /// <summary>http://127.0.0.1:PORT/ (bundles and images are served under it).</summary>
        public string HttpUrl
        {
            get { return string.Format(CultureInfo.InvariantCulture, "http://127.0.0.1:{0}/", _port); }
        }

        /// <summary>While true every rpc is answered with errorCode 503 "Server maintenance".</summary>
        public bool Maintenance
        {
            get { return _maintenance; }
            set { _maintenance = value; }
        }

        public bool IsListening
        {
            get
            {
                lock (_lifeSync)
                {
                    return _http != null && _http.IsListening;
                }
            }
        }

        /// <summary>Where the one-line frame log goes; Console.WriteLine by default, null for none.</summary>
        public Action<string> Log
        {
            get { return _log; }
            set { _log = value; }
        }

        internal GameState State { get { return _state; } }

        /// <summary>The league's play-off (State/PlayOff.cs), played when the stand-in starts; null without playoff.json.</summary>
        internal PlayOff PlayOff { get; private set; }

        /// <summary>
        /// The pause (ms) between two match events; settings.json "match.stepDelayMs" by default
        /// (0 for tests that want a match at once).
        /// </summary>
        public int MatchStepDelayMs
        {
            get { lock (_state.Sync) return _state.MatchStepDelayMs; }
            set { lock (_state.Sync) _state.MatchStepDelayMs = Math.Max(0, value); }
        }

        /// <summary>
        /// The length (s) of a match's coin-side, team-role and settings timers (a choice not made
        /// in time is made by the stand-in; an over is played when both sides are ready or its
        /// settings timer ends). Reads the settings timer; sets all three.
        /// </summary>
        public int MatchTimerSeconds
        {
            get { lock (_state.Sync) return _state.SettingsTimerSeconds; }
            set
            {
                lock (_state.Sync)
                {
                    _state.TossTimerSeconds = Math.Max(1, value);
                    _state.SettingsTimerSeconds = Math.Max(1, value);
                }
            }
        }

        public void Start()
        {
            lock (_lifeSync)
            {
                if (_http != null)
                    return;

                var http = new HttpServer(IPAddress.Loopback, _port);
                http.Log.Level = LogLevel.Fatal;
                http.WaitTime = TimeSpan.FromSeconds(1);
                // A session ends when its client closes it: the periodic sweep closed live ones whose
                // answer to its ping came later than the wait time on a busy machine.
                http.KeepClean = false;
                http.OnGet += OnHttpGet;
                http.AddWebSocketService<StandInSession>(cWebSocketPath, session => session.Attach(this));
                http.Start();
                _http = http;
            }
        }

        public void Stop()
        {
            HttpServer http;
            lock (_lifeSync)
            {
                http = _http;
                _http = null;
            }

            if (http == null)
                return;

            try
            {
                http.Stop();
            }
            catch (Exception e)
            {
                WriteLog("stop: " + e.Message);
            }

            lock (_sessionsSync)
            {
                _sessions.Clear();
            }

            // Match runners waiting on the state wake up and stop.
            lock (_state.Sync)
            {
                Monitor.PulseAll(_state.Sync);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Sends an event frame to every connection of the user (given by a token or a user id)
        /// that subscribed to <paramref name="eventName"/>. Returns how many frames were sent.
        /// </summary>
        internal int PushEvent(string tokenOrUserId, string eventName, string eventType, JsonObject data)
        {
            int userId = ResolveUserId(tokenOrUserId);
            if (userId <= 0)
                return 0;

            return PushToSessions(eventName, eventType, data, userId);
        }

        /// <summary>Sends an event frame to every connection subscribed to the event name.</summary>
        internal int PushEventToAll(string eventName, string eventType, JsonObject data)
        {
            return PushToSessions(eventName, eventType, data, 0);
        }

        internal void WriteLog(string line)
        {
            Action<string> log = _log;
            if (log == null)
                return;

            try
            {
                log(line);
            }
            catch (Exception)
            {
            }
        }

        internal void AddSession(StandInSession session)
        {
            lock (_sessionsSync)
            {
                _sessions.Add(session);
            }
        }

        internal void RemoveSession(StandInSession session)
        {
            lock (_sessionsSync)
            {
                _sessions.Remove(session);
            }
        }

        private int ResolveUserId(string tokenOrUserId)
        {
            if (string.IsNullOrEmpty(tokenOrUserId))
                return 0;

            lock (_state.Sync)
            {
                UserRecord user = _state.FindUserByToken(tokenOrUserId);
                if (user != null)
                    return user.UserId;
            }

            int id;
            return int.TryParse(tokenOrUserId, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) ? id : 0;
        }

        private int PushToSessions(string eventName, string eventType, JsonObject data, int userId)
        {
            StandInSession[] sessions;
            lock (_sessionsSync)
            {
                sessions = _sessions.ToArray();
            }

            int sent = 0;
            foreach (StandInSession session in sessions)
            {
                if (userId > 0 && session.UserId != userId)
                    continue;
                if (!session.IsSubscribed(eventName))
                    continue;

                if (session.SendFrame(Frames.Event(eventName, eventType, data)))
                    sent++;
            }

            return sent;
        }
    }
}
