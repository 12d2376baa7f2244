// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>Client version and asset bundles.</summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>get-client-version {apiAccessToken} → ClientVersionData.</summary>
        private JsonObject GetClientVersion(RpcContext context)
        {
            return ReplyShapes.ClientVersion(context.State.SupportedClientVersion);
        }

        /// <summary>
        /// get-asset-bundle-info {deviceType, apiAccessToken} → {"files":[AssetBundleInfo...]}:
        /// every bundle once for each platform (the client keeps its own), each with a url on this
        /// server.
        /// </summary>
        private JsonObject GetAssetBundleInfo(RpcContext context)
        {
            var files = new JsonArray();
            foreach (BundleRecord bundle in context.State.Bundles)
            {
                string url = context.FileUrl("bundles/" + System.Uri.EscapeDataString(bundle.Name) + ".zip");
                foreach (string platform in BundlePlatforms.Names)
                    files.Add(ReplyShapes.AssetBundle(bundle, platform, url));
            }

            return new JsonObject { ["files"] = files };
        }
    }
}
