// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Match tactics: the fielding strategies (fielding.json), the team's default strategy,
    /// batting order and bowlers, and those of a match (a match starts with the defaults; a
    /// default order not saved is made from the squad). The match's are used as its overs are
    /// played.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>fielding-strategy {token}: {"selectedStrategy": the team's default, "strategies":[FieldingStrategyInfo]}.</summary>
        private JsonObject FieldingStrategy(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            var strategies = new JsonArray();
            foreach (JsonObject strategy in context.State.Catalog.FieldingStrategies)
                strategies.Add(ReplyShapes.FieldingStrategy(strategy));

            return new JsonObject
            {
                ["selectedStrategy"] = MatchPlay.DefaultStrategyId(context.State, team),
                ["strategies"] = strategies,
            };
        }

        /// <summary>get-default-strategy {token}: {"strategyId"}.</summary>
        private JsonObject GetDefaultStrategy(RpcContext context)
        {
            return new JsonObject { ["strategyId"] = MatchPlay.DefaultStrategyId(context.State, RequireTeam(context)) };
        }

        /// <summary>get-default-bowlers {token}: {"bowlingOrder":[TacticsItem]}.</summary>
        private JsonObject GetDefaultBowlers(RpcContext context)
        {
            return new JsonObject { ["bowlingOrder"] = ReplyShapes.Tactics(MatchPlay.DefaultBowlers(context.State, RequireTeam(context))) };
        }

        /// <summary>get-default-batsmen-order {token}: {"battingOrder":[TacticsItem]}.</summary>
        private JsonObject GetDefaultBatsmenOrder(RpcContext context)
        {
            return new JsonObject { ["battingOrder"] = ReplyShapes.Tactics(MatchPlay.DefaultBatsmenOrder(context.State, RequireTeam(context))) };
        }

        /// <summary>save-default-tactics {strategyId, token}: the team's default fielding strategy; {}.</summary>
        private JsonObject SaveDefaultTactics(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            team.DefaultStrategyId = RequireStrategyId(context);
            return new JsonObject();
        }

        /// <summary>save-default-bowlers {bowlers ([TacticsItem]), token}: the team's default bowlers; {}.</summary>
        private JsonObject SaveDefaultBowlers(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            team.DefaultBowlers = RequireTactics(context, team, "bowlers");
            return new JsonObject();
        }

        /// <summary>save-default-batsmen-order {batsmenOrder ([TacticsItem]), token}: the team's default batting order; {}.</summary>
        private JsonObject SaveDefaultBatsmenOrder(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            team.DefaultBatsmenOrder = RequireTactics(context, team, "batsmenOrder");
            return new JsonObject();
        }

        /// <summary>get-match-strategy {matchId, token}: {"strategyId"} of the caller's side.</summary>
        private JsonObject GetMatchStrategy(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            return new JsonObject { ["strategyId"] = MatchPlay.StrategyId(context.State, side) };
        }

        /// <summary>get-match-bowlers {matchId, token}: {"bowlingOrder":[TacticsItem]} of the caller's side.</summary>
        private JsonObject GetMatchBowlers(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            return new JsonObject { ["bowlingOrder"] = ReplyShapes.Tactics(MatchPlay.Bowlers(context.State, side)) };
        }

        /// <summary>get-match-batsmen-order {matchId, token}: {"battingOrder":[TacticsItem]} of the caller's side.</summary>
        private JsonObject GetMatchBatsmenOrder(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            return new JsonObject { ["battingOrder"] = ReplyShapes.Tactics(MatchPlay.BatsmenOrder(context.State, side)) };
        }

        /// <summary>save-game-tactics {matchId, strategyId, token}: the side's fielding strategy from the next over; {}.</summary>
        private JsonObject SaveGameTactics(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            side.StrategyId = RequireStrategyId(context);
            return new JsonObject();
        }

        /// <summary>save-match-bowlers {matchId, bowlers, token} (typed SaveMatchBowlers): the side's bowlers; {}.</summary>
        private JsonObject SaveMatchBowlers(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            side.Bowlers = RequireTactics(context, side.Team, "bowlers");
            return new JsonObject();
        }

        /// <summary>save-match-batsmen-order {matchId, batsmenOrder, token} (typed SaveMatchBatsmenOrder): the side's batting order; {}.</summary>
        private JsonObject SaveMatchBatsmenOrder(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            side.BatsmenOrder = RequireTactics(context, side.Team, "batsmenOrder");
            return new JsonObject();
        }

        /// <summary>change-bowler {playerId, over, matchId, token}: that player of the side bowls that over; {}.</summary>
        private JsonObject ChangeBowler(RpcContext context)
        {
            MatchRecord match;
            MatchSide side = RequireMatchSide(context, out match);
            PlayerRecord player = context.State.FindPlayer(context.ParamInt("playerId", 0));
            if (player == null || player.TeamId != side.Team.TeamId)
                throw new RpcException("Not a player of the team");

            int over = context.ParamInt("over", 0);
            if (over <= 0)
                throw new RpcException("Unknown over");
            side.BowlerForOver[over] = player.PlayerId;
            return new JsonObject();
        }

        /// <summary>The strategyId parameter, one of fielding.json's (any number when it has none).</summary>
        private static int RequireStrategyId(RpcContext context)
        {
            int id = context.ParamInt("strategyId", -1);
            List<JsonObject> strategies = context.State.Catalog.FieldingStrategies;
            if (id < 0 || (strategies.Count > 0 && Catalog.FindById(strategies, "strategyId", id) == null))
                throw new RpcException("Unknown fielding strategy");
            return id;
        }

        /// <summary>A TacticsItem list parameter (nested or JSON text) of the team's players.</summary>
        private static List<TacticsRecord> RequireTactics(RpcContext context, TeamRecord team, string key)
        {
            List<TacticsRecord> items = MatchPlay.ReadTactics(context.State, team, context.ParamJson(key));
            if (items == null || items.Count == 0)
                throw new RpcException("No players of the team in " + key);
            return items;
        }
    }
}
