// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// The trainings on the team's training grounds: a player is put on a ground for a skill or
    /// a characteristic, started (pays the soft cost), boosted (pays the boost, ends at once),
    /// cancelled or, once finished, accepted (the player learns the skill or the value rises).
    /// A training that ends pushes training_finished. Also the timed-action helpers that the
    /// hospital and the building upgrades share.
    /// </summary>
    internal sealed partial class RpcHandlers
    {
        /// <summary>The channel of the user's own events (the client's EWebSocketEventType.Private / SubscribedData).</summary>
        private const string cNotifications = "notifications.*";

        private readonly HashSet<Timer> _timers = new HashSet<Timer>();

        #region Trainings

        /// <summary>add-skill-training {playerId, skillId, trainingGroundIndex, token}: the player waits on the ground to learn the skill; {}.</summary>
        private JsonObject AddSkillTraining(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            int groundIndex = RequireFreeGround(context, team);
            PlayerRecord player = RequireIdlePlayer(context, team);
            int skillId = context.ParamInt("skillId", 0);
            JsonObject skill = Catalog.FindById(context.State.Catalog.Skills, "skillId", skillId);
            if (skill == null || !player.AvailableSkillIds.Contains(skillId))
                throw new RpcException("The player cannot learn that skill");
            if (player.TrainedSkillIds.Contains(skillId))
                throw new RpcException("The player already has that skill");

            context.State.AddTraining(new TrainingRecord
            {
                TeamId = team.TeamId,
                PlayerId = player.PlayerId,
                GroundIndex = groundIndex,
                SkillId = skillId,
                SkillName = Json.Text(skill["name"]) ?? string.Empty,
                DurationSeconds = Json.Int(skill["trainingDuration"], 0),
                CostSoft = Json.Int(skill["costSoftCurrency"], 0),
                BoostCost = Json.Int(skill["costHardCurrency"], 0),
            });
            player.IsOnTraining = true;
            return null;
        }

        /// <summary>
        /// add-characteristic-training {playerId, characteristic (strength, agility, speed),
        /// trainingGroundIndex, token}: the player waits on the ground to raise it by one; from
        /// its value v, as the client's own estimate, buildings.json "characteristicTraining"
        /// gives (v + 1) × secondsPerPoint seconds, v × softPerPoint coins and a boost of
        /// (v + 1) × boostPerPoint boosters; {}.
        /// </summary>
        private JsonObject AddCharacteristicTraining(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            int groundIndex = RequireFreeGround(context, team);
            PlayerRecord player = RequireIdlePlayer(context, team);
            string characteristic = (context.Param("characteristic") ?? string.Empty).ToLowerInvariant();
            if (characteristic != "strength" && characteristic != "agility" && characteristic != "speed")
                throw new RpcException("Unknown characteristic");

            int value = Characteristic(player, characteristic);
            JsonObject prices = context.State.Catalog.CharacteristicTraining;
            context.State.AddTraining(new TrainingRecord
            {
                TeamId = team.TeamId,
                PlayerId = player.PlayerId,
                GroundIndex = groundIndex,
                Characteristic = char.ToUpperInvariant(characteristic[0]) + characteristic.Substring(1),
                Before = value,
                DurationSeconds = (value + 1) * Json.Int(prices["secondsPerPoint"], 1),
                CostSoft = value * Json.Int(prices["softPerPoint"], 0),
                BoostCost = (value + 1) * Json.Int(prices["boostPerPoint"], 1),
            });
            player.IsOnTraining = true;
            return null;
        }

        /// <summary>start-training {trainingId, token}: pays the soft cost; the training ends after its duration; {}.</summary>
        private JsonObject StartTraining(RpcContext context)
        {
            TrainingRecord training = RequireTraining(context);
            StartTimed(context, training, "training_finished", () => context.State.Trainings.Contains(training));
            return null;
        }

        /// <summary>boost-training {trainingId, token}: a running training pays its boost cost and ends now (training_finished); {}.</summary>
        private JsonObject BoostTraining(RpcContext context)
        {
            TrainingRecord training = RequireTraining(context);
            BoostTimed(context, training, "training_finished");
            return null;
        }

        /// <summary>cancel-training {trainingId, token}: the ground is free again and the player off training (nothing is paid back); {}.</summary>
        private JsonObject CancelTraining(RpcContext context)
        {
            TrainingRecord training = RequireTraining(context);
            context.State.Trainings.Remove(training);
            context.State.FindPlayer(training.PlayerId).IsOnTraining = false;
            return null;
        }

        /// <summary>
        /// accept-training {trainingId, token}: a finished training's player learns the skill or
        /// gets the characteristic's new value; the ground is free;
        /// {"sharePopupInfo", "playerInfo": PlayerInfo}.
        /// </summary>
        private JsonObject AcceptTraining(RpcContext context)
        {
            TrainingRecord training = RequireTraining(context);
            if (!training.IsFinished)
                throw new RpcException("The training is not finished");

            PlayerRecord player = context.State.FindPlayer(training.PlayerId);
            string learnt;
            if (training.Characteristic == null)
            {
                player.TrainedSkillIds.Add(training.SkillId);
                learnt = training.SkillName;
            }
            else
            {
                SetCharacteristic(player, training.Characteristic.ToLowerInvariant(), training.Before + 1);
                learnt = training.Characteristic + " " + (training.Before + 1);
            }

            context.State.Trainings.Remove(training);
            player.IsOnTraining = false;
            return new JsonObject
            {
                ["sharePopupInfo"] = ReplyShapes.SharePopup(context, "Training complete", player.FirstName + " " + player.LastName + " trained " + learnt, player.Avatar),
                ["playerInfo"] = ReplyShapes.Player(context, player),
            };
        }

        /// <summary>buy-premium-training {trainingGroundIndex, token}: a premium ground not yet bought, for its hard-currency cost; {}.</summary>
        private JsonObject BuyPremiumTraining(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            int index = context.ParamInt("trainingGroundIndex", 0);
            JsonObject ground = Catalog.FindById(context.State.Catalog.TrainingGrounds, "index", index);
            if (ground == null || !Json.Bool(ground["isPremium"], false))
                throw new RpcException("Not a premium training ground");
            if (team.PremiumGroundsBought.Contains(index))
                throw new RpcException("The training ground is already bought");

            Pay(context, 0, Json.Int(ground["costHardCurrency"], 0));
            team.PremiumGroundsBought.Add(index);
            return null;
        }

        /// <summary>The trainingGroundIndex param: a ground of the catalogue that is neither locked nor busy.</summary>
        private static int RequireFreeGround(RpcContext context, TeamRecord team)
        {
            int index = context.ParamInt("trainingGroundIndex", 0);
            JsonObject ground = Catalog.RequireById(context.State.Catalog.TrainingGrounds, "index", index, "Unknown training ground");

            int campLevel = context.State.Building(team, BuildingTypes.TrainingCamp).Level;
            string status = Json.Text(ReplyShapes.TrainingSlot(context, team, campLevel, ground)["status"]);
            if (status == "locked")
                throw new RpcException("The training ground is locked");
            if (status == "busy")
                throw new RpcException("The training ground is busy");
            return index;
        }

        /// <summary>The playerId param: a player of the team on no training ground.</summary>
        private static PlayerRecord RequireIdlePlayer(RpcContext context, TeamRecord team)
        {
            PlayerRecord player = RequireOwnPlayer(context, team);
            foreach (TrainingRecord training in context.State.Trainings)
            {
                if (training.PlayerId == player.PlayerId)
                    throw new RpcException("The player is already training");
            }

            return player;
        }

        private static PlayerRecord RequireOwnPlayer(RpcContext context, TeamRecord team)
        {
            PlayerRecord player = context.State.FindPlayer(context.ParamInt("playerId", 0));
            if (player == null || player.TeamId != team.TeamId)
                throw new RpcException("Unknown player");
            return player;
        }

        /// <summary>The trainingId param: a training of the caller's team.</summary>
        private static TrainingRecord RequireTraining(RpcContext context)
        {
            TeamRecord team = RequireTeam(context);
            int id = context.ParamInt("trainingId", 0);
            foreach (TrainingRecord training in context.State.Trainings)
            {
                if (training.TrainingId == id && training.TeamId == team.TeamId)
                    return training;
            }

            throw new RpcException("Unknown training");
        }

        private static int Characteristic(PlayerRecord player, string name)
        {
            return name == "strength" ? player.Power : name == "agility" ? player.Agility : player.Speed;
        }

        private static void SetCharacteristic(PlayerRecord player, string name, int value)
        {
            if (name == "strength")
                player.Power = value;
            else if (name == "agility")
                player.Agility = value;
            else
                player.Speed = value;
        }

        #endregion Trainings

        #region Timed actions

        /// <summary>Takes coins (soft) and boosters (hard) from the caller; too few is refused and takes nothing.</summary>
        private static void Pay(RpcContext context, int coins, int boosters)
        {
            UserRecord user = context.RequireUser();
            if (user.Coins < coins)
                throw new RpcException("Not enough coins");
            if (user.Boosters < boosters)
                throw new RpcException("Not enough boosters");
            user.Coins -= coins;
            user.Boosters -= boosters;
        }

        /// <summary>
        /// An added action pays its soft cost and starts now; when its end comes, if it is still
        /// there (current) and not boosted, eventType is pushed to the caller.
        /// </summary>
        private void StartTimed(RpcContext context, TimedRecord record, string eventType, Func<bool> current)
        {
            if (record.IsStarted)
                throw new RpcException("It is already started");

            Pay(context, record.CostSoft, 0);
            record.IsStarted = true;
            record.Started = DateTime.UtcNow;
            record.Ends = record.Started.AddSeconds(record.DurationSeconds);
            DateTime ends = record.Ends;
            int userId = context.RequireUser().UserId;
            At(ends, () => current() && record.Ends == ends, userId, eventType, () => new JsonObject());
        }

        /// <summary>A running action pays its boost cost and ends now; eventType is pushed to the caller.</summary>
        private void BoostTimed(RpcContext context, TimedRecord record, string eventType)
        {
            if (!record.IsStarted)
                throw new RpcException("It is not started");
            if (record.IsFinished)
                throw new RpcException("It is already finished");

            Pay(context, 0, record.BoostCost);
            record.Ends = DateTime.UtcNow;
            _server.PushEvent(context.RequireUser().UserId.ToString(), cNotifications, eventType, new JsonObject());
        }

        /// <summary>
        /// At that time (UTC), if <paramref name="due"/> still holds under the state lock, pushes
        /// the event with its data to the user.
        /// </summary>
        private void At(DateTime utc, Func<bool> due, int userId, string eventType, Func<JsonObject> data)
        {
            // Never before its time (rounded up, and a millisecond over): the state tells an ended
            // action by the wall clock, which a reply read right after the event must agree with.
            long delay = Math.Max(0L, (long)Math.Ceiling((utc - DateTime.UtcNow).TotalMilliseconds) + 1);
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (_timers)
                    _timers.Remove(timer);
                JsonObject payload = null;
                lock (_server.State.Sync)
                {
                    if (_server.IsListening && due())
                        payload = data();
                }

                if (payload != null)
                {
                    _server.WriteLog("timer: " + eventType + " for user " + userId);
                    _server.PushEvent(userId.ToString(), cNotifications, eventType, payload);
                }
            });
            lock (_timers)
                _timers.Add(timer);
            timer.Change(delay, Timeout.Infinite);
        }

        #endregion Timed actions
    }
}
