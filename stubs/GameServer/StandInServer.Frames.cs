// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The frames the client sends (rpc, subscribe, unsubscribe, publish, register, unregister)
    /// and the replies to them.
    /// </summary>
    public sealed partial class StandInServer
    {
        internal void HandleFrame(StandInSession session, string text)
        {
            JsonObject frame;
            try
            {
                frame = JsonNode.Parse(text) as JsonObject;
            }
            catch (JsonException)
            {
                frame = null;
            }

            if (frame == null)
            {
                WriteLog(session.Tag + " ignored: not a JSON object");
                return;
            }

            string action = Json.Text(frame["action"]);
            switch (action)
            {
                case "rpc":
                    session.SendFrame(HandleRpc(session, frame));
                    break;
                case "subscribe":
                    session.SendFrame(HandleSubscribe(session, frame, true));
                    break;
                case "unsubscribe":
                    session.SendFrame(HandleSubscribe(session, frame, false));
                    break;
                case "publish":
                    AttachUser(session, Json.Text(frame["token"]));
                    session.SendFrame(Frames.PublishAck());
                    break;
                case "register":
                    AttachUser(session, Json.Text(frame["token"]));
                    session.SendFrame(Frames.RegisterAck(session.RegisterPublisher(Json.Text(frame["event"]))));
                    break;
                case "unregister":
                    // The client reads no reply to this one: the publisher id is forgotten only.
                    session.UnregisterPublisher(Json.Text(frame["publisherId"]));
                    break;
                default:
                    WriteLog(session.Tag + " ignored: unknown action '" + action + "'");
                    break;
            }
        }

        /// <summary>
        /// One rpc call: the url picks the handler; params are read as sent. Maintenance, unknown
        /// urls, refusals and stand-in faults all become error replies.
        /// </summary>
        internal JsonObject HandleRpc(StandInSession session, JsonObject frame)
        {
            JsonNode requestId = frame["requestId"];
            string url = (Json.Text(frame["url"]) ?? string.Empty).Trim().Trim('/');

            if (_maintenance)
                return Frames.RpcError(requestId, ErrorCodes.Maintenance, "Server maintenance");

            RpcHandler handler = _handlers.Find(url);
            if (handler == null)
                return Frames.RpcError(requestId, ErrorCodes.NotFound, "Unknown url: " + url);

            var context = new RpcContext(this, url, Json.Text(frame["token"]), frame["params"] as JsonObject);
            try
            {
                JsonNode data;
                lock (_state.Sync)
                {
                    data = handler(context) ?? new JsonObject();
                }

                if (session != null)
                {
                    if (context.SignedOut)
                        session.UserId = 0;
                    else if (context.SignedInUserId > 0)
                        session.UserId = context.SignedInUserId;
                    else
                        AttachUser(session, context.Token);
                }

                return Frames.RpcSuccess(requestId, data);
            }
            catch (RpcException e)
            {
                return Frames.RpcError(requestId, e.ErrorCode, e.Message);
            }
            catch (Exception e)
            {
                WriteLog("rpc " + url + " failed in the stand-in: " + e);
                return Frames.RpcError(requestId, ErrorCodes.ServerError, "Stand-in server error: " + e.Message);
            }
        }

        private JsonObject HandleSubscribe(StandInSession session, JsonObject frame, bool subscribe)
        {
            string eventName = Json.Text(frame["event"]) ?? string.Empty;
            string subscriptionId = Json.Text(frame["subscriptionId"]);
            AttachUser(session, Json.Text(frame["token"]));

            if (subscribe)
                session.Subscribe(eventName, subscriptionId);
            else
                session.Unsubscribe(eventName);

            return Frames.SubscribeAck(subscribe ? "subscribe" : "unsubscribe", frame["subscriptionId"], eventName);
        }

        /// <summary>A frame that carries a known user token ties its connection to that user.</summary>
        private void AttachUser(StandInSession session, string token)
        {
            if (session == null || string.IsNullOrEmpty(token))
                return;

            lock (_state.Sync)
            {
                UserRecord user = _state.FindUserByToken(token);
                if (user != null)
                    session.UserId = user.UserId;
            }
        }
    }
}
