// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>The user's balance and the shop's lists (shop.json).</summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>balance {token}: {"coins" (soft currency), "boosters" (hard currency)} of the user.</summary>
        private JsonObject Balance(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            return new JsonObject { ["coins"] = user.Coins, ["boosters"] = user.Boosters };
        }

        /// <summary>get-soft-currency-list {type=softCurrency, token}: {"items":[ShopCurrencyItem...]}.</summary>
        private JsonObject GetSoftCurrencyList(RpcContext context)
        {
            return CurrencyList(context, context.State.Catalog.SoftCurrencyPacks);
        }

        /// <summary>get-hard-currency-list {type=hardCurrency, token}: {"items":[ShopCurrencyItem...]}.</summary>
        private JsonObject GetHardCurrencyList(RpcContext context)
        {
            return CurrencyList(context, context.State.Catalog.HardCurrencyPacks);
        }

        /// <summary>get-boosters-list {type=booster, token}: {"items":[ShopBoosterItem...]}, the user's running ones bought.</summary>
        private JsonObject GetBoostersList(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            var items = new JsonArray();
            foreach (JsonObject booster in context.State.Catalog.Boosters)
                items.Add(ReplyShapes.Booster(context, user, booster));
            return new JsonObject { ["items"] = items };
        }

        private static JsonObject CurrencyList(RpcContext context, IEnumerable<JsonObject> packs)
        {
            context.RequireUser();
            var items = new JsonArray();
            foreach (JsonObject pack in packs)
                items.Add(ReplyShapes.CurrencyPack(context, pack));
            return new JsonObject { ["items"] = items };
        }
    }
}
