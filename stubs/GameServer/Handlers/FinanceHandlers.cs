// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The finance screens' writes and lists: sponsor contracts (contracts.json), the players'
    /// salaries and the stadium's ticket price.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>
        /// get-contracts {token}: data is the array of FinanceContractItem (id, name, logo,
        /// description, duration, expirationDate, isLocked below the contract's stadiumLevel,
        /// isSigned) of the contracts the user has not declined.
        /// </summary>
        private JsonNode GetContracts(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            int stadiumLevel = context.State.Building(RequireTeam(context), BuildingTypes.Stadium).Level;
            Dictionary<int, DateTime> signed = Signed(user);
            var items = new JsonArray();
            foreach (JsonObject contract in _server.Market.Contracts)
            {
                int id = Json.Int(contract["id"], 0);
                if (Declined(user).Contains(id))
                    continue;

                DateTime signedAt;
                bool isSigned = signed.TryGetValue(id, out signedAt);
                int days = Json.Int(contract["duration"], 0);
                items.Add(new JsonObject
                {
                    ["id"] = id,
                    ["name"] = Json.Text(contract["name"]) ?? string.Empty,
                    ["logo"] = ReplyShapes.ImageUrl(context, Json.Text(contract["logo"])),
                    ["description"] = Json.Text(contract["description"]) ?? string.Empty,
                    ["duration"] = days,
                    ["expirationDate"] = Json.Date((isSigned ? signedAt : DateTime.UtcNow).AddDays(days)),
                    ["isLocked"] = stadiumLevel < Json.Int(contract["stadiumLevel"], 1),
                    ["isSigned"] = isSigned,
                });
            }

            return items;
        }

        /// <summary>
        /// confirm-contract {id, token}: signs an offered contract that is not locked;
        /// {"sharePopupInfo"}; pushes update_mark_counters.
        /// </summary>
        private JsonObject ConfirmContract(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            JsonObject contract = RequireOffer(context, user);
            if (Json.Int(contract["stadiumLevel"], 1) > context.State.Building(RequireTeam(context), BuildingTypes.Stadium).Level)
                throw new RpcException("The stadium's level is too low for this contract");

            Signed(user)[Json.Int(contract["id"], 0)] = DateTime.UtcNow;
            PushMarkCounters(context, user);
            string name = Json.Text(contract["name"]) ?? string.Empty;
            return new JsonObject { ["sharePopupInfo"] = ReplyShapes.SharePopup(context, "New sponsor", name + ": " + Json.Text(contract["description"]), Json.Text(contract["logo"])) };
        }

        /// <summary>decline-contract {id, token}: an offered contract leaves the list; pushes update_mark_counters.</summary>
        private JsonObject DeclineContract(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            JsonObject contract = RequireOffer(context, user);
            Declined(user).Add(Json.Int(contract["id"], 0));
            PushMarkCounters(context, user);
            return new JsonObject();
        }

        /// <summary>get-finance-players {token}: {"players":[GeneralPlayerInfo...], "totalSalary"} of the team.</summary>
        private JsonObject GetFinancePlayers(RpcContext context)
        {
            List<PlayerRecord> players = context.State.PlayersOfTeam(RequireTeam(context).TeamId);
            int total = 0;
            foreach (PlayerRecord player in players)
                total += player.Salary;
            return new JsonObject { ["players"] = ReplyShapes.Players(context, players), ["totalSalary"] = total };
        }

        /// <summary>get-finance-player-info {playerId, token}: data is that player's PlayerInfo.</summary>
        private JsonObject GetFinancePlayerInfo(RpcContext context)
        {
            context.RequireUser();
            PlayerRecord player = context.State.FindPlayer(context.ParamInt("playerId", 0));
            if (player == null)
                throw new RpcException("Unknown player");
            return ReplyShapes.Player(context, player);
        }

        /// <summary>change-player-salary {playerId, salary, token}: the team's player's salary, above 0.</summary>
        private JsonObject ChangePlayerSalary(RpcContext context)
        {
            PlayerRecord player = RequireOwnPlayer(context, RequireTeam(context));
            int salary = context.ParamInt("salary", 0);
            if (salary <= 0)
                throw new RpcException("The salary must be above 0");
            player.Salary = salary;
            return new JsonObject();
        }

        /// <summary>change-ticket-price {cost, token}: the stadium's ticket price, within buildings.json's min and max.</summary>
        private JsonObject ChangeTicketPrice(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            int cost = context.ParamInt("cost", 0);
            int min = Json.Int(context.State.Catalog.Stadium["minTicketPrice"], 1);
            int max = Json.Int(context.State.Catalog.Stadium["maxTicketPrice"], 100);
            if (cost < min || cost > max)
                throw new RpcException("The ticket price must be between " + min + " and " + max);
            team.TicketPrice = cost;
            return new JsonObject();
        }

        /// <summary>The contracts the user can sign: not signed, not declined, not locked by the stadium's level.</summary>
        private int OfferedContracts(UserRecord user)
        {
            TeamRecord team = _server.State.FindTeamOfUser(user.UserId);
            int stadiumLevel = team == null ? 0 : _server.State.Building(team, BuildingTypes.Stadium).Level;
            int offered = 0;
            foreach (JsonObject contract in _server.Market.Contracts)
            {
                int id = Json.Int(contract["id"], 0);
                if (!Signed(user).ContainsKey(id) && !Declined(user).Contains(id) && Json.Int(contract["stadiumLevel"], 1) <= stadiumLevel)
                    offered++;
            }

            return offered;
        }

        private JsonObject RequireOffer(RpcContext context, UserRecord user)
        {
            int id = context.ParamInt("id", 0);
            JsonObject contract = _server.Market.Contracts.Find(c => Json.Int(c["id"], 0) == id);
            if (contract == null || Signed(user).ContainsKey(id) || Declined(user).Contains(id))
                throw new RpcException("The contract is not offered");
            return contract;
        }

        /// <summary>The user's badges changed: update_mark_counters with the new counters.</summary>
        private void PushMarkCounters(RpcContext context, UserRecord user)
        {
            _server.PushEvent(user.UserId.ToString(), NotificationsChannel, "update_mark_counters", UpdateMarkCounters(context));
        }

        private Dictionary<int, DateTime> Signed(UserRecord user)
        {
            Dictionary<int, DateTime> signed;
            if (!_server.Market.SignedContracts.TryGetValue(user.UserId, out signed))
                _server.Market.SignedContracts[user.UserId] = signed = new Dictionary<int, DateTime>();
            return signed;
        }

        private List<int> Declined(UserRecord user)
        {
            List<int> declined;
            if (!_server.Market.DeclinedContracts.TryGetValue(user.UserId, out declined))
                _server.Market.DeclinedContracts[user.UserId] = declined = new List<int>();
            return declined;
        }
    }
}
