// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The team's players, the market of free agents, the skills catalogue, the player forms and
    /// the transfer window.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>
        /// get-market-players {token}: {"marketPlayers": the free agents, "userPlayers": the
        /// team's players} (the client counts the active ones of the latter).
        /// </summary>
        private JsonObject GetMarketPlayers(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            return new JsonObject
            {
                ["marketPlayers"] = ReplyShapes.Players(context, context.State.FreeAgents()),
                ["userPlayers"] = ReplyShapes.Players(context, context.State.PlayersOfTeam(team.TeamId)),
            };
        }

        /// <summary>
        /// buy-market-players {jsonData ({"marketPlayers":[{"playerId"}...]}), token}: the free
        /// agents named join the team as active players; their soft cost comes off the balance.
        /// </summary>
        private JsonObject BuyMarketPlayers(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            TeamRecord team = RequireTeam(context);
            var ids = new List<int>();
            CollectIds(context.ParamJson("jsonData"), ids);
            if (ids.Count == 0)
                throw new RpcException("No players named");

            var players = new List<PlayerRecord>();
            int cost = 0;
            foreach (int id in ids)
            {
                PlayerRecord player = context.State.FindPlayer(id);
                if (player == null || player.TeamId != 0)
                    throw new RpcException("Player " + id + " is not on the market");
                players.Add(player);
                cost += player.CostSoft;
            }

            if (cost > user.Coins)
                throw new RpcException("Not enough coins");

            user.Coins -= cost;
            foreach (PlayerRecord player in players)
            {
                player.TeamId = team.TeamId;
                player.IsActive = true;
            }

            return new JsonObject();
        }

        /// <summary>
        /// user-players {teamId? | userId?, token}: {"players":[PlayerInfo...]} of that team (or
        /// of that user's team), else of the token's team.
        /// </summary>
        private JsonObject UserPlayers(RpcContext context)
        {
            TeamRecord team;
            int teamId = context.ParamInt("teamId", -1);
            int userId = context.ParamInt("userId", -1);
            if (teamId > 0)
                team = context.State.FindTeam(teamId);
            else if (userId > 0)
                team = context.State.FindTeamOfUser(userId);
            else
                team = RequireTeam(context);

            if (team == null)
                throw new RpcException("Unknown team");
            return new JsonObject { ["players"] = ReplyShapes.Players(context, context.State.PlayersOfTeam(team.TeamId)) };
        }

        /// <summary>available-skills {token}: {"skills":[PlayerSkill...]} from skills.json.</summary>
        private JsonObject AvailableSkills(RpcContext context)
        {
            context.RequireUser();
            var skills = new JsonArray();
            foreach (JsonObject skill in context.State.Catalog.Skills)
                skills.Add(ReplyShapes.Skill(context, skill));
            return new JsonObject { ["skills"] = skills };
        }

        /// <summary>
        /// get-player-forms {token}: {"elements":{"patterns":[{id,cost,url,isBought,title}],
        /// "colors":[{name,cost}]}, "constructorInfo":{"template", "patterns": the team's pattern,
        /// "colors":{"primaryColor","patternColor"}}} from forms.json and the team's form.
        /// </summary>
        private JsonObject GetPlayerForms(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            var patterns = new JsonArray();
            JsonObject chosen = null;
            foreach (JsonObject pattern in context.State.Catalog.FormPatterns)
            {
                JsonObject item = FormPattern(context, team, pattern);
                patterns.Add(item);
                if (Json.Int(pattern["id"], 0) == team.FormPatternId)
                    chosen = FormPattern(context, team, pattern);
            }

            var colors = new JsonArray();
            foreach (JsonObject color in context.State.Catalog.FormColors)
            {
                colors.Add(new JsonObject
                {
                    ["name"] = Json.Text(color["name"]) ?? string.Empty,
                    ["cost"] = Json.Int(color["cost"], 0),
                });
            }

            return new JsonObject
            {
                ["elements"] = new JsonObject { ["patterns"] = patterns, ["colors"] = colors },
                ["constructorInfo"] = new JsonObject
                {
                    ["template"] = ReplyShapes.ImageUrl(context, context.State.Catalog.FormTemplate),
                    ["patterns"] = chosen ?? new JsonObject(),
                    ["colors"] = new JsonObject
                    {
                        ["primaryColor"] = team.PrimaryColor ?? string.Empty,
                        ["patternColor"] = team.PatternColor ?? string.Empty,
                    },
                },
            };
        }

        /// <summary>
        /// get-free-agents {page, limit, token}: {"freeAgents":[{"playerInfo":PlayerInfo}...],
        /// "_meta":{totalCount, pageCount, currentPage, perPage}}, the players with no team.
        /// </summary>
        private JsonObject GetFreeAgents(RpcContext context)
        {
            context.RequireUser();
            List<PlayerRecord> agents = context.State.FreeAgents();
            int limit = Math.Max(1, context.ParamInt("limit", 20));
            int page = Math.Max(1, context.ParamInt("page", 1));
            var items = new JsonArray();
            for (int i = (page - 1) * limit; i < agents.Count && i < page * limit; i++)
                items.Add(new JsonObject { ["playerInfo"] = ReplyShapes.Player(context, agents[i]) });

            return new JsonObject
            {
                ["freeAgents"] = items,
                ["_meta"] = PageMeta(agents.Count, page, limit),
            };
        }

        /// <summary>
        /// check-transfers-availability {token}: {"isTransferWindowOpen", "startTime"} from
        /// settings.json (transferWindowOpen, transferWindowStart).
        /// </summary>
        private JsonObject CheckTransfersAvailability(RpcContext context)
        {
            context.RequireUser();
            return new JsonObject
            {
                ["isTransferWindowOpen"] = context.State.TransferWindowOpen,
                ["startTime"] = Json.Date(context.State.TransferWindowStart),
            };
        }

        private static JsonObject FormPattern(RpcContext context, TeamRecord team, JsonObject pattern)
        {
            int id = Json.Int(pattern["id"], 0);
            return new JsonObject
            {
                ["id"] = id,
                ["cost"] = Json.Int(pattern["cost"], 0),
                ["url"] = ReplyShapes.ImageUrl(context, Json.Text(pattern["image"])),
                ["isBought"] = team.BoughtPatternIds.Contains(id) || Json.Int(pattern["cost"], 0) == 0,
                ["title"] = Json.Text(pattern["title"]) ?? string.Empty,
            };
        }

        /// <summary>The team of the token's user; refuses the call when there is none.</summary>
        private static TeamRecord RequireTeam(RpcContext context)
        {
            UserRecord user = context.RequireUser();
            TeamRecord team = context.State.FindTeamOfUser(user.UserId);
            if (team == null)
                throw new RpcException("The user has no team");
            return team;
        }

        /// <summary>The numbers of a JSON value: a number, an array of them, or an object's arrays.</summary>
        private static void CollectIds(JsonNode node, List<int> ids)
        {
            if (node == null)
                return;

            var array = node as JsonArray;
            var obj = node as JsonObject;
            if (array != null)
            {
                foreach (JsonNode item in array)
                    CollectIds(item, ids);
            }
            else if (obj != null)
            {
                foreach (KeyValuePair<string, JsonNode> pair in obj)
                    CollectIds(pair.Value, ids);
            }
            else
            {
                int id = Json.Int(node, 0);
                if (id > 0)
                    ids.Add(id);
            }
        }
    }
}
