// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The transfer auction (lots of players, bids, the "auction.*" events) and the free agents
    /// bought and sold for coins or banknotes.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>The auction's event channel, as the client subscribes it.</summary>
        internal const string AuctionChannel = "auction.*";

        /// <summary>The user's notification channel (balance_changed, update_mark_counters).</summary>
        internal const string NotificationsChannel = "notifications.*";

        /// <summary>
        /// get-auction-lots {page, limit, token}: {"auctionLots":[AuctionItem...]}, all the open
        /// lots (the client asks for one page of 1000).
        /// </summary>
        private JsonObject GetAuctionLots(RpcContext context)
        {
            context.RequireUser();
            _server.ScheduleLots();
            var items = new JsonArray();
            foreach (LotRecord lot in _server.Market.OpenLots())
                items.Add(AuctionItem(context, lot));
            return new JsonObject { ["auctionLots"] = items };
        }

        /// <summary>
        /// create-bid {auctionLotId, bidAmount, token}: a bid of at least the lot's next price,
        /// within the user's coins, on another team's open lot; pushes lot_new_bid to all.
        /// </summary>
        private JsonObject CreateBid(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            LotRecord lot = RequireLot(context);
            int amount = context.ParamInt("bidAmount", 0);
            if (lot.Seller.UserId == user.UserId)
                throw new RpcException("You cannot bid on your own lot");
            if (amount < lot.NextPrice)
                throw new RpcException("The bid must be at least " + lot.NextPrice);
            if (amount > user.Coins)
                throw new RpcException("Not enough coins");

            _server.Market.AddBid(lot, user, amount);
            _server.PushEventToAll(AuctionChannel, "lot_new_bid", AuctionItem(context, lot));
            return new JsonObject();
        }

        /// <summary>
        /// sell-player-to-auction {playerId, token}: the team's player goes up for auction at his
        /// soft cost for auction.json's lotSeconds; pushes lot_created to all.
        /// </summary>
        private JsonObject SellPlayerToAuction(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            PlayerRecord player = RequireOwnPlayer(context, team);
            if (_server.Market.OpenLotOfPlayer(player.PlayerId) != null)
                throw new RpcException("The player is already on auction");

            LotRecord lot = _server.Market.OpenLot(team, player, player.CostSoft, _server.Market.LotSeconds);
            _server.ScheduleLots();
            _server.PushEventToAll(AuctionChannel, "lot_created", AuctionItem(context, lot));
            return new JsonObject();
        }

        /// <summary>cancel-lot {auctionLotId, token}: the user's own lot is closed unsold; pushes lot_closed to all.</summary>
        private JsonObject CancelLot(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            LotRecord lot = RequireLot(context);
            if (lot.Seller != team)
                throw new RpcException("Not your lot");

            lot.Bids.Clear();
            CloseLot(context, lot);
            return new JsonObject();
        }

        /// <summary>
        /// buy-free-agent {playerId, currencyType ("SC" coins, "HC" banknotes), token}: the free
        /// agent joins the team for his soft or hard cost; {"sharePopupInfo"}.
        /// </summary>
        private JsonObject BuyFreeAgent(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            TeamRecord team = RequireTeam(context);
            PlayerRecord player = context.State.FindPlayer(context.ParamInt("playerId", 0));
            if (player == null || player.TeamId != 0)
                throw new RpcException("The player is not a free agent");

            if (context.Param("currencyType") == "HC")
            {
                if (player.CostHard > user.Boosters)
                    throw new RpcException("Not enough banknotes");
                user.Boosters -= player.CostHard;
            }
            else
            {
                if (player.CostSoft > user.Coins)
                    throw new RpcException("Not enough coins");
                user.Coins -= player.CostSoft;
            }

            player.TeamId = team.TeamId;
            player.IsActive = true;
            PushBalance(context, user);
            return new JsonObject { ["sharePopupInfo"] = ReplyShapes.SharePopup(context, "New player", FullName(player) + " joins " + team.Name, player.Avatar) };
        }

        /// <summary>sell-free-agent {playerId, token}: the team's player leaves to the free agents for his soft cost.</summary>
        private JsonObject SellFreeAgent(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            PlayerRecord player = RequireOwnPlayer(context, RequireTeam(context));
            if (_server.Market.OpenLotOfPlayer(player.PlayerId) != null)
                throw new RpcException("The player is on auction");

            user.Coins += player.CostSoft;
            player.TeamId = 0;
            PushBalance(context, user);
            return new JsonObject();
        }

        /// <summary>
        /// Closes a lot: the highest bid, when its user can still pay, buys the player (the coins
        /// go to the seller's user), lot_won and balance_changed go to the users; lot_closed to all.
        /// </summary>
        internal static void CloseLot(RpcContext context, LotRecord lot)
        {
            lot.IsFinished = true;
            if (lot.Timer != null)
                lot.Timer.Dispose();

            BidRecord best = lot.Bids.Count > 0 ? lot.Bids[0] : null;
            TeamRecord winner = best == null ? null : context.State.FindTeamOfUser(best.User.UserId);
            if (winner != null && best.User.Coins >= best.Amount)
            {
                UserRecord seller = lot.Seller.IsBot ? null : context.State.FindUser(lot.Seller.UserId);
                best.User.Coins -= best.Amount;
                if (seller != null)
                    seller.Coins += best.Amount;
                lot.Player.TeamId = winner.TeamId;
                lot.Player.IsActive = true;

                JsonObject won = AuctionItem(context, lot);
                won["sharePopupInfo"] = ReplyShapes.SharePopup(context, "Lot won", FullName(lot.Player) + " joins " + winner.Name, lot.Player.Avatar);
                context.Server.PushEvent(best.User.UserId.ToString(), AuctionChannel, "lot_won", won);
                PushBalance(context, best.User);
                if (seller != null)
                    PushBalance(context, seller);
            }

            context.Server.PushEventToAll(AuctionChannel, "lot_closed", AuctionItem(context, lot));
        }

        /// <summary>balance_changed {coins, boosters} to the user, whose balance the client shows.</summary>
        private static void PushBalance(RpcContext context, UserRecord user)
        {
            context.Server.PushEvent(user.UserId.ToString(), NotificationsChannel, "balance_changed",
                new JsonObject { ["coins"] = user.Coins, ["boosters"] = user.Boosters });
        }

        /// <summary>
        /// AuctionItem (002): auctionId, ownerId (the seller's user), playerId, initialPrice,
        /// nextPrice, endTime, player (PlayerInfo), bets (AuctionBetInfo, the highest first),
        /// isFinished, isEmpty.
        /// </summary>
        private static JsonObject AuctionItem(RpcContext context, LotRecord lot)
        {
            var bets = new JsonArray();
            foreach (BidRecord bid in lot.Bids)
            {
                bets.Add(new JsonObject
                {
                    ["betId"] = bid.BidId,
                    ["betOwnerId"] = bid.User.UserId,
                    ["auctionId"] = lot.LotId,
                    ["currencyAmount"] = bid.Amount,
                    ["betOwner"] = bid.User.DisplayName ?? string.Empty,
                });
            }

            return new JsonObject
            {
                ["auctionId"] = lot.LotId,
                ["ownerId"] = lot.Seller.UserId,
                ["playerId"] = lot.Player.PlayerId,
                ["initialPrice"] = lot.InitialPrice,
                ["nextPrice"] = lot.NextPrice,
                ["endTime"] = Json.Date(lot.EndTime),
                ["player"] = ReplyShapes.Player(context, lot.Player),
                ["bets"] = bets,
                ["isFinished"] = lot.IsFinished,
                ["isEmpty"] = false,
            };
        }

        private static string FullName(PlayerRecord player)
        {
            return ((player.FirstName ?? string.Empty) + " " + (player.LastName ?? string.Empty)).Trim();
        }

        private LotRecord RequireLot(RpcContext context)
        {
            LotRecord lot = _server.Market.FindOpenLot(context.ParamInt("auctionLotId", 0));
            if (lot == null)
                throw new RpcException("The lot is closed");
            return lot;
        }
    }
}
