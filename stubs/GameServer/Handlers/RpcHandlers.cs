// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>One rpc url's answer: the reply's "data" object (null means {}), or an RpcException.</summary>
    internal delegate JsonObject RpcHandler(RpcContext context);

    /// <summary>
    /// The table of rpc handlers by url. Each handler is one small method in a partial file of
    /// this class (Handlers/*.cs), registered by its ServerApiData reply type name; the url is
    /// made from that name by the url rule (UrlNames). To answer a new url: write the method and
    /// add one Register line.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        private readonly StandInServer _server;
        private readonly Dictionary<string, RpcHandler> _table = new Dictionary<string, RpcHandler>(StringComparer.Ordinal);

        public RpcHandlers(StandInServer server)
        {
            _server = server;

            // Version and bundles (Handlers/AssetHandlers.cs)
            Register("GetClientVersion", GetClientVersion);
            Register("GetAssetBundleInfo", GetAssetBundleInfo);

            // Sign-in and registration (Handlers/AuthHandlers.cs)
            Register("AuthByDevice", AuthByDevice);
            Register("AuthByEmailData", AuthByEmailData);
            Register("RegisterByEmail", RegisterByEmail);
            Register("ResendRegistrationEmail", ResendRegistrationEmail);
            Register("RegisterTeam", RegisterTeam);
            Register("Logout", Logout);
        }

        /// <summary>The urls answered, for the log and the tests.</summary>
        public ICollection<string> Urls { get { return _table.Keys; } }

        public RpcHandler Find(string url)
        {
            RpcHandler handler;
            return url != null && _table.TryGetValue(url, out handler) ? handler : null;
        }

        /// <summary>Registers the handler under the url of a ServerApiData reply type name.</summary>
        private void Register(string replyTypeName, RpcHandler handler)
        {
            RegisterUrl(UrlNames.FromTypeName(replyTypeName), handler);
        }

        /// <summary>Registers a literal url (the websocket helpers' "match/send-invite" and the like).</summary>
        private void RegisterUrl(string url, RpcHandler handler)
        {
            _table[url] = handler;
        }
    }
}
