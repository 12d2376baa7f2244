// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>An ordinary refusal of an rpc call: becomes an error reply with this code and text.</summary>
    internal sealed class RpcException : Exception
    {
        public RpcException(int errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public RpcException(string message)
            : this(ErrorCodes.Refused, message)
        {
        }

        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// What one rpc handler gets: the url, the token and the parameters of the frame, the state
    /// and the server. Handlers run under the state lock.
    /// </summary>
    internal sealed class RpcContext
    {
        /// <summary>What the client sends as "token" while it has no user token.</summary>
        public const string PlaceholderToken = "DEFAULT_SESSION_TOKEN_PLACEHOLDER";

        private readonly StandInServer _server;
        private readonly JsonObject _params;

        public RpcContext(StandInServer server, string url, string frameToken, JsonObject parameters)
        {
            _server = server;
            Url = url;
            FrameToken = frameToken;
            _params = parameters ?? new JsonObject();
        }

        public string Url { get; private set; }

        /// <summary>The frame's top-level "token".</summary>
        public string FrameToken { get; private set; }

        public JsonObject Params { get { return _params; } }

        public StandInServer Server { get { return _server; } }

        public GameState State { get { return _server.State; } }

        /// <summary>Set by a handler that signed a user in, so the connection belongs to that user.</summary>
        public int SignedInUserId { get; set; }

        /// <summary>Set by a handler that signed the user out.</summary>
        public bool SignedOut { get; set; }

        /// <summary>
        /// The user token of the call: the "token" parameter that data requests append, else the
        /// frame's token; null when neither is a real token.
        /// </summary>
        public string Token
        {
            get
            {
                string token = Param("token");
                if (IsRealToken(token) && State.FindUserByToken(token) != null)
                    return token;
                return IsRealToken(FrameToken) ? FrameToken : (IsRealToken(token) ? token : null);
            }
        }

        public static bool IsRealToken(string token)
        {
            return !string.IsNullOrEmpty(token) && token != PlaceholderToken;
        }

        public bool HasParam(string key)
        {
            return _params.ContainsKey(key);
        }

        /// <summary>The parameter as text (the client sends values as JSON strings); null when absent.</summary>
        public string Param(string key)
        {
            JsonNode node;
            return _params.TryGetPropertyValue(key, out node) ? Json.Text(node) : null;
        }

        public int ParamInt(string key, int defaultValue)
        {
            JsonNode node;
            return _params.TryGetPropertyValue(key, out node) ? Json.Int(node, defaultValue) : defaultValue;
        }

        public bool ParamBool(string key, bool defaultValue)
        {
            JsonNode node;
            return _params.TryGetPropertyValue(key, out node) ? Json.Bool(node, defaultValue) : defaultValue;
        }

        /// <summary>A parameter that is nested JSON or JSON text inside a string; null when neither.</summary>
        public JsonNode ParamJson(string key)
        {
            JsonNode node;
            return _params.TryGetPropertyValue(key, out node) ? Json.Nested(node) : null;
        }

        /// <summary>The user of the call's token, or null.</summary>
        public UserRecord FindUser()
        {
            string token = Token;
            return token == null ? null : State.FindUserByToken(token);
        }

        /// <summary>The user of the call's token; refuses the call when there is none.</summary>
        public UserRecord RequireUser()
        {
            UserRecord user = FindUser();
            if (user == null)
                throw new RpcException("Unknown or expired token");
            return user;
        }

        /// <summary>The address of a file served by this server (relative path, e.g. "images/a.png").</summary>
        public string FileUrl(string relativePath)
        {
            return _server.HttpUrl + (relativePath ?? string.Empty).TrimStart('/');
        }
    }
}
