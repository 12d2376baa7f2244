// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>Error codes the stand-in puts in "errorCode".</summary>
    internal static class ErrorCodes
    {
        /// <summary>An ordinary refusal (wrong password, unknown token, taken name...).</summary>
        public const int Refused = 1;
        public const int NotFound = 404;
        public const int ServerError = 500;
        public const int Maintenance = 503;
    }

    /// <summary>
    /// The frames the stand-in sends. The layout is the project's choice and the client's
    /// Response class reads exactly this:
    /// rpc      {"type":"rpc","requestId":ID,"success":true,"data":{...}}
    ///          {"type":"rpc","requestId":ID,"success":false,"errorCode":CODE,"message":TEXT}
    /// (un)subscribe {"type":"subscribe","subscriptionId":ID,"event":NAME,"success":true}
    /// register {"type":"register","requestId":PUBLISHER_ID}
    /// publish  {"type":"publish","success":true}
    /// event    {"type":"event","event":NAME,"eventType":TYPE,"data":{...}}
    /// </summary>
    internal static class Frames
    {
        public static JsonObject RpcSuccess(JsonNode requestId, JsonNode data)
        {
            return new JsonObject
            {
                ["type"] = "rpc",
                ["requestId"] = Json.Clone(requestId),
                ["success"] = true,
                ["data"] = data ?? new JsonObject(),
            };
        }

        public static JsonObject RpcError(JsonNode requestId, int errorCode, string message)
        {
            return new JsonObject
            {
                ["type"] = "rpc",
                ["requestId"] = Json.Clone(requestId),
                ["success"] = false,
                ["errorCode"] = errorCode,
                ["message"] = message ?? string.Empty,
            };
        }

        /// <param name="type">"subscribe" or "unsubscribe".</param>
        public static JsonObject SubscribeAck(string type, JsonNode subscriptionId, string eventName)
        {
            return new JsonObject
            {
                ["type"] = type,
                ["subscriptionId"] = Json.Clone(subscriptionId),
                ["event"] = eventName,
                ["success"] = true,
            };
        }

        public static JsonObject RegisterAck(string publisherId)
        {
            return new JsonObject
            {
                ["type"] = "register",
                ["requestId"] = publisherId,
            };
        }

        public static JsonObject PublishAck()
        {
            return new JsonObject
            {
                ["type"] = "publish",
                ["success"] = true,
            };
        }

        /// <summary>The data is copied, so one object can be pushed to many connections.</summary>
        public static JsonObject Event(string eventName, string eventType, JsonObject data)
        {
            return new JsonObject
            {
                ["type"] = "event",
                ["event"] = eventName,
                ["eventType"] = eventType,
                ["data"] = data == null ? new JsonObject() : data.DeepClone(),
            };
        }
    }
}
