// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>The shapes of the training grounds, the hospital beds and the players in them.</summary>
    internal static partial class ReplyShapes
    {
        #region Camp

        /// <summary>
        /// A training ground as DeserializeDataTrainingSlots reads it: locked or free (TrainingGround),
        /// or busy with its training: playerInfo, trainingInfo, trainingCostInfo, skillInfo or
        /// characteristicInfo, progressInfo {timeToTrain, startedTime (Unix seconds)}.
        /// </summary>
        public static JsonObject TrainingSlot(RpcContext context, TeamRecord team, int campLevel, JsonObject ground)
        {
            JsonObject slot = TrainingGround(team, campLevel, ground);
            TrainingRecord training = context.State.TrainingOnGround(team.TeamId, Json.Int(ground["index"], 0));
            if (training == null)
                return slot;

            PlayerRecord player = context.State.FindPlayer(training.PlayerId);
            bool isSkill = training.Characteristic == null;
            slot["status"] = "busy";
            slot["playerInfo"] = new JsonObject { ["playerId"] = training.PlayerId, ["playerName"] = ShortName(player) };
            slot["trainingInfo"] = new JsonObject
            {
                ["trainingId"] = training.TrainingId,
                ["type"] = isSkill ? "player_skill" : "player_characteristic",
                ["status"] = training.Status,
            };
            slot["trainingCostInfo"] = new JsonObject
            {
                ["softCurrency"] = training.CostSoft,
                ["hardCurrency"] = 0,
                ["boostHardCurrency"] = training.BoostCost,
            };
            if (isSkill)
                slot["skillInfo"] = new JsonObject { ["skillId"] = training.SkillId, ["name"] = training.SkillName };
            else
                slot["characteristicInfo"] = new JsonObject
                {
                    ["name"] = training.Characteristic,
                    ["currentlyValue"] = training.Before,
                    ["afterValue"] = training.Before + 1,
                };
            slot["progressInfo"] = Progress("timeToTrain", training);
            return slot;
        }

        /// <summary>
        /// A hospital bed as DeserializeDataHealingSlots reads it: locked below its unlock level,
        /// free, or busy with its healing (playerInfo, hospitalBedInfo, progressInfo).
        /// </summary>
        public static JsonObject HealingSlot(RpcContext context, TeamRecord team, string type, JsonObject bed)
        {
            int index = Json.Int(bed["index"], 0);
            int unlockLevel = Json.Int(bed["unlockLevel"], 1);
            HealingRecord healing = context.State.HealingInSlot(team.TeamId, type, index);
            var slot = new JsonObject
            {
                ["hospitalSlotIndex"] = index,
                ["hospitalLevelUnlock"] = unlockLevel,
                ["status"] = healing != null ? "busy"
                    : context.State.Building(team, BuildingTypes.Hospital).Level < unlockLevel ? "locked" : "free",
            };
            if (healing == null)
                return slot;

            slot["playerInfo"] = new JsonObject { ["playerId"] = healing.PlayerId, ["name"] = ShortName(context.State.FindPlayer(healing.PlayerId)) };
            slot["hospitalBedInfo"] = HospitalBed(healing);
            slot["progressInfo"] = Progress("timeToRestore", healing);
            return slot;
        }

        /// <summary>
        /// One player of GetHospitalPlayers: playerInfo, and for fitness and for morale the bed he
        /// lies in (if any), its progress (once started) and the healing's cost
        /// {timeToRestore, costSoftCurrency, costHardCurrency} from his value now.
        /// </summary>
        public static JsonObject HospitalPlayer(RpcContext context, PlayerRecord player)
        {
            var item = new JsonObject { ["playerInfo"] = Player(context, player) };
            foreach (string type in new[] { "fitness", "morale" })
            {
                HealingRecord healing = context.State.HealingOfPlayer(player.PlayerId, type);
                if (healing != null)
                {
                    item[type + "HospitalBedInfo"] = HospitalBed(healing);
                    if (healing.IsStarted)
                        item[type + "ProgressInfo"] = Progress("timeToRestore", healing);
                }

                HealingRecord cost = healing ?? HealingCost(context, player, type);
                item[type + "HealingCost"] = new JsonObject
                {
                    ["timeToRestore"] = cost.DurationSeconds,
                    ["costSoftCurrency"] = cost.CostSoft,
                    ["costHardCurrency"] = cost.BoostCost,
                };
            }

            return item;
        }

        /// <summary>
        /// A healing (not yet added) of the player's fitness (health) or morale up to 100, priced
        /// by buildings.json "healing": secondsPerPoint and softPerPoint a point, boostCost.
        /// </summary>
        public static HealingRecord HealingCost(RpcContext context, PlayerRecord player, string type)
        {
            JsonObject prices = context.State.Catalog.Healing;
            int value = type == "fitness" ? player.Health : player.Morale;
            int amount = Math.Max(0, 100 - value);
            return new HealingRecord
            {
                TeamId = player.TeamId,
                PlayerId = player.PlayerId,
                Type = type,
                AmountStarted = value,
                AmountToRestore = amount,
                DurationSeconds = amount * Json.Int(prices["secondsPerPoint"], 1),
                CostSoft = amount * Json.Int(prices["softPerPoint"], 0),
                BoostCost = Json.Int(prices["boostCost"], 0),
            };
        }

        /// <summary>SharePopupInfo (003): title, description, shareImageUrl, titleForApp.</summary>
        public static JsonObject SharePopup(RpcContext context, string title, string description, string image)
        {
            return new JsonObject
            {
                ["title"] = title,
                ["description"] = description,
                ["shareImageUrl"] = ImageUrl(context, image),
                ["titleForApp"] = title,
            };
        }

        private static JsonObject HospitalBed(HealingRecord healing)
        {
            return new JsonObject
            {
                ["hospitalBedId"] = healing.BedId,
                ["amountStarted"] = healing.AmountStarted,
                ["amountRestored"] = healing.IsFinished ? healing.AmountToRestore : 0,
                ["amountToRestore"] = healing.AmountToRestore,
                ["timeToRestore"] = healing.DurationSeconds,
                ["costSoftCurrency"] = healing.CostSoft,
                ["costHardCurrency"] = healing.BoostCost,
                ["status"] = healing.Status,
            };
        }

        /// <summary>{durationKey: the duration (s), "startedTime": Unix seconds of the start, 0 before it}.</summary>
        private static JsonObject Progress(string durationKey, TimedRecord record)
        {
            long started = record.IsStarted ? new DateTimeOffset(record.Started, TimeSpan.Zero).ToUnixTimeSeconds() : 0;
            return new JsonObject { [durationKey] = record.DurationSeconds, ["startedTime"] = started };
        }

        private static string ShortName(PlayerRecord player)
        {
            if (player == null)
                return string.Empty;
            string first = player.FirstName ?? string.Empty;
            return first.Length > 0 ? first.Substring(0, 1) + ". " + player.LastName : player.LastName;
        }

        #endregion Camp
    }
}
