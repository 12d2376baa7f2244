// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// What the shop sells (shop.json): boosters for hard currency, currency packs for a store
    /// receipt, the commercial token and the promo gifts of the news letters. Each change of the
    /// balance pushes balance_changed {coins, boosters} on notifications.*.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>
        /// buy-booster {shopBoosterId, paymentToken, token}: takes the booster's price from the hard
        /// currency and runs the booster for its duration; refused for an unknown or running
        /// booster or too little money.
        /// </summary>
        private JsonObject BuyBooster(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            int boosterId = context.ParamInt("shopBoosterId", 0);
            JsonObject booster = Catalog.RequireById(context.State.Catalog.Boosters, "boosterId", boosterId, "Unknown booster");
            DateTime expires;
            if (user.BoosterExpiry.TryGetValue(boosterId, out expires) && expires > DateTime.UtcNow)
                throw new RpcException("The booster is already running");
            int price = Json.Int(booster["price"], 0);
            if (user.Boosters < price)
                throw new RpcException("Not enough money");

            user.Boosters -= price;
            user.BoosterExpiry[boosterId] = DateTime.UtcNow.AddSeconds(Json.Int(booster["duration"], 0));
            PushBalance(context, user);
            return new JsonObject();
        }

        /// <summary>
        /// buy-currency {shopItemId, paymentData (the store receipt), paymentToken, token}: credits
        /// the pack's amount and bonus, once per store transaction. The pack is shopItemId, or the
        /// receipt's ProductId when shopItemId is 0; a receipt without a transaction is refused.
        /// </summary>
        private JsonObject BuyCurrency(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            var receipt = Json.Nested(context.ParamJson("paymentData")) as JsonObject;
            string transaction = receipt == null ? null : Json.Text(receipt["TransactionID"]);
            if (string.IsNullOrEmpty(transaction))
                throw new RpcException("The purchase has no valid receipt");
            if (user.CreditedTransactions.Contains(transaction))
                throw new RpcException("The purchase is already credited");

            int itemId = context.ParamInt("shopItemId", 0);
            string productId = Json.Text(receipt["ProductId"]);
            Catalog catalog = context.State.Catalog;
            JsonObject soft = itemId != 0 ? Catalog.FindById(catalog.SoftCurrencyPacks, "itemId", itemId) : Catalog.Find(catalog.SoftCurrencyPacks, "productId", productId);
            JsonObject hard = itemId != 0 ? Catalog.FindById(catalog.HardCurrencyPacks, "itemId", itemId) : Catalog.Find(catalog.HardCurrencyPacks, "productId", productId);
            JsonObject pack = soft ?? hard;
            if (pack == null)
                throw new RpcException("Unknown shop item");

            int amount = Json.Int(pack["amount"], 0) + Json.Int(pack["bonus"], 0);
            if (soft != null)
                user.Coins += amount;
            else
                user.Boosters += amount;
            user.CreditedTransactions.Add(transaction);
            PushBalance(context, user);
            return new JsonObject();
        }

        /// <summary>start-commercial {token}: {"tokenId"}, a new token for the video's reward claim.</summary>
        private JsonObject StartCommercial(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            user.CommercialToken = Guid.NewGuid().ToString("N");
            return new JsonObject { ["tokenId"] = user.CommercialToken };
        }

        /// <summary>
        /// receive-gift {id, token}: the gift of the user's promo letter whose promoActionInfo has
        /// that id: its SoftCurrency and HardCurrency values go to the balance and it is taken;
        /// refused when there is no such gift, or it is taken or expired.
        /// </summary>
        private JsonObject ReceiveGift(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            int promoId = context.ParamInt("id", 0);
            JsonObject promo = null;
            foreach (LetterRecord letter in context.State.Letters)
            {
                var info = letter.UserId == user.UserId && letter.Params != null ? letter.Params["promoActionInfo"] as JsonObject : null;
                if (info != null && Json.Int(info["id"], 0) == promoId && Json.Text(info["type"]) == "Gift")
                    promo = info;
            }

            if (promo == null)
                throw new RpcException("Unknown gift");
            if (Json.Bool(promo["isTaken"], false) || Json.Bool(promo["isExpired"], false))
                throw new RpcException("The gift can no longer be taken");

            foreach (JsonNode value in promo["values"] as JsonArray ?? new JsonArray())
            {
                string type = Json.Text(value["type"]);
                int amount = Json.Int(value["value"], 0);
                if (type == "SoftCurrency" || type == "Coins")
                    user.Coins += amount;
                else if (type == "HardCurrency" || type == "Gems")
                    user.Boosters += amount;
            }

            promo["isTaken"] = true;
            PushBalance(context, user);
            return new JsonObject();
        }
    }
}
