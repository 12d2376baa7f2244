// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// The hospital: the team's players with their fitness (health) and morale, and the beds of
    /// each type (buildings.json "hospitalBeds", locked below their hospital level). A player is
    /// put in a bed, the healing started (pays the soft cost), boosted (pays the boost, ends at
    /// once), cancelled or, once finished, accepted (the value is restored to 100). A healing
    /// that ends pushes hospital_restore_fitness_finished or hospital_restore_morale_finished.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>get-hospital-players {token}: an array (the reply's data) of the team's players (ReplyShapes.HospitalPlayer).</summary>
        private JsonNode GetHospitalPlayers(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            var players = new JsonArray();
            foreach (PlayerRecord player in context.State.PlayersOfTeam(team.TeamId))
                players.Add(ReplyShapes.HospitalPlayer(context, player));
            return players;
        }

        /// <summary>get-healing-slots {type (fitness, morale), token}: {"hospitalSlots": the beds of that type}.</summary>
        private JsonObject GetHealingSlots(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            string type = RequireHealingType(context);
            var slots = new JsonArray();
            foreach (JsonObject bed in context.State.Catalog.HospitalBeds)
                slots.Add(ReplyShapes.HealingSlot(context, team, type, bed));
            return new JsonObject { ["hospitalSlots"] = slots };
        }

        /// <summary>
        /// add-healing {playerId, type, hospitalSlotIndex, token}: the player waits in a free bed
        /// of that type to be restored to 100 (priced by ReplyShapes.HealingCost); {}.
        /// </summary>
        private JsonObject AddHealing(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            string type = RequireHealingType(context);
            int index = context.ParamInt("hospitalSlotIndex", 0);
            JsonObject bed = Catalog.RequireById(context.State.Catalog.HospitalBeds, "index", index, "Unknown bed");
            string status = Json.Text(ReplyShapes.HealingSlot(context, team, type, bed)["status"]);
            if (status != "free")
                throw new RpcException(status == "locked" ? "The bed is locked" : "The bed is busy");

            PlayerRecord player = RequireOwnPlayer(context, team);
            if (context.State.HealingOfPlayer(player.PlayerId, type) != null)
                throw new RpcException("The player is already in a bed");
            HealingRecord healing = ReplyShapes.HealingCost(context, player, type);
            if (healing.AmountToRestore == 0)
                throw new RpcException("The player needs no healing");

            healing.SlotIndex = index;
            context.State.AddHealing(healing);
            player.IsInHospital = true;
            return null;
        }

        /// <summary>start-healing {hospitalBedId, token}: pays the soft cost; the healing ends after its duration; {}.</summary>
        private JsonObject StartHealing(RpcContext context)
        {
            HealingRecord healing = RequireHealing(context);
            StartTimed(context, healing, HealingEvent(healing), () => context.State.Healings.Contains(healing));
            return null;
        }

        /// <summary>boost-healing {hospitalBedId, token}: a running healing pays its boost cost and ends now; {}.</summary>
        private JsonObject BoostHealing(RpcContext context)
        {
            HealingRecord healing = RequireHealing(context);
            BoostTimed(context, healing, HealingEvent(healing));
            return null;
        }

        /// <summary>cancel-healing {hospitalBedId, token}: the bed is free again (nothing is paid back); {"playerInfo"}.</summary>
        private JsonObject CancelHealing(RpcContext context)
        {
            HealingRecord healing = RequireHealing(context);
            return new JsonObject { ["playerInfo"] = LeaveBed(context, healing) };
        }

        /// <summary>accept-healing {hospitalBedId, token}: a finished healing restores the player's value; the bed is free; {"playerInfo"}.</summary>
        private JsonObject AcceptHealing(RpcContext context)
        {
            HealingRecord healing = RequireHealing(context);
            if (!healing.IsFinished)
                throw new RpcException("The healing is not finished");

            PlayerRecord player = context.State.FindPlayer(healing.PlayerId);
            if (healing.Type == "fitness")
                player.Health = healing.AmountStarted + healing.AmountToRestore;
            else
                player.Morale = healing.AmountStarted + healing.AmountToRestore;
            return new JsonObject { ["playerInfo"] = LeaveBed(context, healing) };
        }

        private static JsonObject LeaveBed(RpcContext context, HealingRecord healing)
        {
            context.State.Healings.Remove(healing);
            PlayerRecord player = context.State.FindPlayer(healing.PlayerId);
            player.IsInHospital = context.State.Healings.Any(h => h.PlayerId == player.PlayerId);
            return ReplyShapes.Player(context, player);
        }

        private static string RequireHealingType(RpcContext context)
        {
            string type = (context.Param("type") ?? string.Empty).ToLowerInvariant();
            if (type != "fitness" && type != "morale")
                throw new RpcException("Unknown healing type");
            return type;
        }

        /// <summary>The hospitalBedId param: a healing of the caller's team.</summary>
        private static HealingRecord RequireHealing(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            int id = context.ParamInt("hospitalBedId", 0);
            HealingRecord healing = context.State.Healings.FirstOrDefault(h => h.BedId == id && h.TeamId == team.TeamId);
            if (healing == null)
                throw new RpcException("Unknown hospital bed");
            return healing;
        }

        private static string HealingEvent(HealingRecord healing)
        {
            return "hospital_restore_" + healing.Type + "_finished";
        }
    }
}
